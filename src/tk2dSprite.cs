using System;
using UnityEngine;

/// <summary>
/// Utility flags used when building tk2dTileMap
/// </summary>
[Flags]
public enum tk2dTileFlags {
	None = 0,
	/// <summary>
	/// The flags use bits 24 to 26, so FlipX|Rot90 equals 0x05000000.
	/// </summary>
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26
}

internal struct ABCDStruct {
	public uint A, B, C, D;
}
