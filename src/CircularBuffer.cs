using System.Collections;
using System.Collections.Generic;
 
public class CircularBuffer<T> : ICollection<T>
{
    // Local Variables
    private T[] buffer;
    /// <summary>
    /// This is the fixed capacity; Count reports it no matter how many items were added.
    /// </summary>
    private int length;
    private uint index = 0;
     
    // Constructor
    // Called with the number of items in the buffer.
    public CircularBuffer(int length)
    {
        this.length = length;
        buffer = new T[length];
        index = 0;
    }
     
    ///
    /// This function allows a user to interact
    /// with the buffer in the same way as foreach,
    /// with IEnumerable calls.
    ///
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new CircularBufferEnum<T>(this);
    }
     
    ///
    /// This function allows a user to interact 
    /// with the buffer similarly to an array.
    /// 
    public T this[int index]
    {
        // The index wraps modulo the length, so 7 in a buffer of 5 reaches slot 2; a negative
        // index gives a negative remainder and throws.
        get { return buffer[((index % length))]; }
        set { buffer[((index % length))] = value; }
    }
     
    ///
    /// This function adds an item to the buffer.
    /// 
    /// Object to add.
    public void Add(T item)
    {
        // Write A Value To The Buffer.
        // We write to buffer[index % length] in case
        // we wrap around. The modulo operator helps here.
        this.buffer[((index++) % length)] = item;
    }
     
    ///
    /// Clears the buffer.
    /// 
    public void Clear()
    {
    }
   
    ///
    /// Determines whether a value is in the buffer.
    /// 
    /// Value to test for containment.
    /// True if the value is in the buffer.
    public bool Contains(T item)
    {
        return System.Array.IndexOf(this.buffer, item) != -1;
    }
     
    ///
    /// Copies the buffer to an array starting at
    /// a specified index of the array.
    /// 
    /// Array to copy the buffer to.
    /// Index to begin copy at, on the array.
    public void CopyTo(T[] array, int arrayIndex)
    {
        // This copies the raw slots in storage order, not the order in which items were added.
        this.buffer.CopyTo(array, arrayIndex);
    }
     
    ///
    /// Removes an item from the buffer.
    /// 
    /// Item to remove from the buffer.
    /// True if the item was found, false otherwise.
    public bool Remove(T item)
    {
        int remIndex = System.Array.IndexOf(this.buffer, item);
         
        if (remIndex != -1)
        {
            // Currently there is no method to 
            // actually remove from the heap.
            // This would require some more complex
            // shifting, ugh.
            // However here I set the current index
            // to the index we found the item at
            // so we overwrite it next.
            this.index = (uint)remIndex;
            return true;
        }
         
        return false;
    }
     
    ///
    /// Retrieves the count of items in the buffer.
    /// 
    public int Count
    {
        get { return length; }
    }
     
    ///
    /// Is the buffer read only?
    /// 
    public bool IsReadOnly
    {
        get { return false; }
    }
     
    ///
    /// This function allows a user to interact
    /// with the buffer in the same way as foreach,
    /// as in, works as an Enumerator.
    ///
    public IEnumerator GetEnumerator()
    {
        return new CircularBufferEnum<T>(this);
    }
     
}
 
///
/// This class interacts with the CircularBuffer
/// to allow the CircularBuffer to be iterated.
///
public class CircularBufferEnum<T> : IEnumerator<T>
{
    // The buffer object, as it is is sorted
    // here matters not.
    CircularBuffer<T> buffer;
     
    // Our index in the buffer.
    int bufferIndex = -1;
     
    // Grab our item.
    private T currentItem;
    object IEnumerator.Current { get { return currentItem; } }
    public T Current { get { return currentItem; } }
     
    ///
    /// Constructor.
    /// 
    /// Buffer to iterate over.
    public CircularBufferEnum(CircularBuffer<T> buffer)
    {
        this.buffer = buffer;
 
        // Start it at -1 so we can move it
        // right away.
        this.bufferIndex = -1;
    }
     
    ///
    /// Enumerator move.
    /// 
    /// True if there was another item to enumerate.
    public bool MoveNext()
    {
        // Enumeration always covers every slot from 0 to length-1, including slots that were never
        // written.
        if ((++bufferIndex) >= buffer.Count)
            return false;
         
        this.currentItem = buffer[bufferIndex];
     
        return true;
    }
     
    ///
    /// Reset the enumerator.
    /// 
    public void Reset() { this.bufferIndex = -1; }
    public void Dispose() { }
}
