using UnityEngine;

/// <summary>
/// Stored as a byte.
/// </summary>
public enum TargetType : byte { Soft, Hard }
