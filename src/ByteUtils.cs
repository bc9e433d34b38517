using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Utility methods for working with byte arrays.
/// </summary>
public class ByteUtils {

	/// <summary>
	/// Reads data from the byte array based on the given TYPE. If the type is a String,
	/// then the string length must be specified in the count parameter. Otherwise, the
	/// number of bytes to increment the index by is returned in count.
	/// </summary>
	/// <param name="bytes">The byte array.</param>
	/// <param name="byteIndex">The byteIndex index.</param>
	/// <typeparam name="T">Any primitive type</typeparam>
	/// <returns>The data reached from the String</returns>
	public static T Read<T>(byte[] bytes, ref int byteIndex) {
		return Read<T>(bytes, ref byteIndex, -1);
	}

	/// <summary>
	/// Reads data from the byte array based on the given TYPE. If the type is a String,
	/// then the string length must be specified in the count parameter. Otherwise, the
	/// number of bytes to increment the index by is returned in count.
	/// </summary>
	/// <param name="bytes">The byte array.</param>
	/// <param name="byteIndex">The byteIndex index.</param>
	/// <param name="count">The length of a string, number of bytes to read for byte arrays.</param>
	/// <typeparam name="T">Any primitive type</typeparam>
	/// <returns>The data reached from the String</returns>
	public static T Read<T>(byte[] bytes, ref int byteIndex, int count) {
		Type type = typeof(T);

		// If we have no amount, assume that we're looking at marshalled data.
		if (count == -1) {
			// If we're dealing with strings, let's always assume that
			// we're reading a ushort count, since this is how we serialize.
			if (type == typeof(string)) {
				// This reads the length prefix and advances byteIndex past its two bytes, so the
				// string text starts right after it.
				count = Read<ushort>(bytes, ref byteIndex);
			} else if (type == typeof(bool)) {
				count = 1;
			} else {
				count = Marshal.SizeOf(type);
			}
		}

		object result = null;
		if (type == typeof(string)) {
			// Read string
			byte[] stringBytes = new byte[count];
			Array.ConstrainedCopy(bytes, byteIndex, stringBytes, 0, count);
			// Every byte becomes one character in ASCII, so count is both the byte length and the
			// character length.
			result = Encoding.ASCII.GetString(stringBytes);
		} else if (type == typeof(byte[])) {
			byte[] newBytes = new byte[count];
			Array.ConstrainedCopy(bytes, byteIndex, newBytes, 0, count);
			result = newBytes;
		} else if (type == typeof(byte)) {
			// Read an individual byte
			result = bytes[byteIndex];
		} else if (type == typeof(int)) {
			// BitConverter reads in the machine's byte order, so both sides must share that order.
			result = BitConverter.ToInt32(bytes, byteIndex);
		} else if (type == typeof(uint)) {
			result = BitConverter.ToUInt32(bytes, byteIndex);
		} else if (type == typeof(short)) {
			result = BitConverter.ToInt16(bytes, byteIndex);
		} else if (type == typeof(ushort)) {
			result = BitConverter.ToUInt16(bytes, byteIndex);
		} else if (type == typeof(long)) {
			result = BitConverter.ToInt64(bytes, byteIndex);
		} else if (type == typeof(ulong)) {
			result = BitConverter.ToUInt64(bytes, byteIndex);
		} else if (type == typeof(float)) {
			result = BitConverter.ToSingle(bytes, byteIndex);
		} else if (type == typeof(double)) {
			result = BitConverter.ToDouble(bytes, byteIndex);
		} else if (type == typeof(bool)) {
			result = bytes[byteIndex] > 0;
		} else {
			throw new ArgumentException("Unsupported datatype");
		}

		// When we're done, add to the index
		byteIndex += count;

		return (T)result;
	}

	/// <summary>
	/// Converts a given struct to a byte array according to marshalling rules.
	/// </summary>
	/// <returns>The byte array.</returns>
	/// <param name="obj">The struct object.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static byte[] StructToBytes<T>(T obj)
		where T : struct {

		// Calculate data size
		int size = Marshal.SizeOf(obj);

		// Allocate some memory
		IntPtr unmanagedData = Marshal.AllocHGlobal(size);

		// Copy it to unamanaged data
		Marshal.StructureToPtr(obj, unmanagedData, false);

		// Convert the unamanged data to a byte array
		byte[] bytes = new byte[size];
		// The size comes from Marshal.SizeOf, so padding added by the struct's layout is included
		// in the output.
		Marshal.Copy(unmanagedData, bytes, 0, size);

		// Free the unmanaged data
		Marshal.FreeHGlobal(unmanagedData);

		// Return the byte array
		return bytes;
	}

	/// <summary>
	/// Converts the given byte array to a struct according to marshalled rules.
	/// </summary>
	/// <returns>The to structure.</returns>
	/// <param name="bytes">The byte array.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T ByteArrayToStructure<T>(byte[] bytes)
		where T : struct {
		// The array is pinned so the GC cannot move it while PtrToStructure reads through the raw
		// address.
		GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		T stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
		handle.Free();
		return stuff;
	}

}
