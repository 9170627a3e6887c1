using System;

namespace LavishNavAPI.Regions
{
	/// <summary>
	/// Values are single bits so they can be combined, e.g. Unique | AllPointsValid is 5.
	/// </summary>
	[Flags]
	public enum RegionFlags
	{
		/// <summary>
		/// Signifies that this region's name must be unique in the world, that the parent cannot 
		/// have another subregion with this region's name.
		/// </summary>
		Unique = 1 << 0,
		/// <summary>
		/// Signifies that this region uses a special point-checking routine against its parent OR
		/// that this region is a layered region.
		/// </summary>
		CoordinateSystem = 1 << 1,
		/// <summary>
		/// Signifies that all points within this coordinate system region are valid if their X,Y,Z coordinates
		/// are within range.
		/// </summary>
		AllPointsValid = 1 << 2,
	}
}
