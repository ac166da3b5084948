using System;

public static class MapDirection
{
	public enum Id
	{
		NORTH,
		EAST,
		SOUTH,
		WEST
	}

	// one bit per Id, so directions combine (GameCamera.InBounds2D reports every side a point is beyond)
	[Flags]
	public enum Bits
	{
		NONE = 0,
		NORTH = 1 << (int)Id.NORTH,
		EAST = 1 << (int)Id.EAST,
		SOUTH = 1 << (int)Id.SOUTH,
		WEST = 1 << (int)Id.WEST
	}
}
