/// <summary>
/// Byte enums for the four map directions and the two attack directions.
/// </summary>
public enum MapDirection : byte { North, South, East, West }
public enum AttackDirection : byte { North, South }
