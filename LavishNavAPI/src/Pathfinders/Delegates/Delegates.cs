/*
 * Declares the caller's per-connection cost callback and the internal native SelectPath signature
 * that receives it along with an opaque integer.
 */
using System;
using System.Runtime.InteropServices;

namespace LavishNavAPI.Pathfinders.Delegates
{
	/// <summary>
	/// SelectPathCallback
	/// </summary>
	public delegate bool LNavCostCallback([In]UInt32 ConnectionID, out float Cost, [In]int pData);

	internal delegate bool SelectPath([In]string strPathfinder, [In]UInt32 FromID, [In]UInt32 ToID, [In]string strPath, [In]LNavCostCallback Callback, [In]int pData);
}
