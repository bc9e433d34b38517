/*
 * Maps attack and map directions to Unity vectors, rotations, UI scales and anchor sides by using
 * each enum's byte value as an index into small lookup tables, with the map direction's rotation
 * applied on top of the attack direction's value.
 */
using UnityEngine;

static class DirectionUtil
{
	private static Vector3[] uiscale = new Vector3[]
	{
		Vector3.one,
		new Vector3(-1, -1, 1),
	};

	/// <summary>
	/// Two entries, like uiscale and sides, so the AttackDirection lookups below need a byte value
	/// of 0 or 1.
	/// </summary>
	private static Vector3[] vectors = new Vector3[]
	{
		Vector3.forward,
		Vector3.back
	};

	/// <summary>
	/// Indexed by MapDirection bytes 0 to 3, and GetRotation also reuses entries 0 and 1 for an
	/// attack direction.
	/// </summary>
	private static Quaternion[] rotations = new Quaternion[]
	{
		Quaternion.identity,
		Quaternion.AngleAxis(180, Vector3.up),
		Quaternion.AngleAxis(90, Vector3.up),
		Quaternion.AngleAxis(270, Vector3.up)
	};

	private static UIAnchor.Side[] sides = new UIAnchor.Side[]
	{
		UIAnchor.Side.Bottom,
		UIAnchor.Side.Top
	};

    public static Vector3 GetVector(this AttackDirection dir, MapDirection mapdir)
	{
		// Example: attack byte 1 with map byte 2 turns Vector3.back by 90 degrees about up, giving
		// (-1, 0, 0).
		return rotations[(byte)mapdir] * vectors[(byte)dir];
	}

	public static Quaternion GetRotation(this AttackDirection dir, MapDirection mapdir)
	{
		return rotations[(byte)mapdir] * rotations[(byte)dir];
	}

	public static Quaternion GetRotation(this MapDirection dir)
	{
		return rotations[(byte)dir];
	}
	
	public static Vector3 WorldToMap(this MapDirection dir, Vector3 vector)
	{
		Quaternion rotation = Quaternion.Inverse(rotations[(byte)dir]);
		return rotation * vector;
	}
	
	public static Vector3 GetUIScale(this AttackDirection dir)
	{
		return uiscale[(byte)dir];
	}
	
	public static UIAnchor.Side GetSide(this AttackDirection dir)
	{
		return sides[(byte)dir];
	}

	public static AttackDirection GetOpposite(this AttackDirection dir)
	{
		switch(dir)
		{
		case AttackDirection.North:
			return AttackDirection.South;
		
		case AttackDirection.South:
		default:
			return AttackDirection.North;
		}
	}
}
