/*
 * Binds the native SelectPath on first use: the stub resolves the function pointer, then replaces
 * the shared delegate so later calls go straight to native code.
 */
using System;
using AlleZo;
using LavishNavAPI.Pathfinders.Delegates;
using System.Runtime.InteropServices;

namespace LavishNavAPI.Pathfinders
{
	internal static class Bootstrapped
	{
		public static SelectPath SelectPath = new SelectPath(Stubs.SelectPath);
	}

	internal static class Stubs
	{
		public static bool SelectPath([In]string strPathfinder, [In]uint FromID, [In]uint ToID, [In]string strPath, [In]LNavCostCallback Callback, [In]int pData)
		{
			IntPtr ptr = LavishVM.GetAPI("LavishNav", "SelectPath", 1u);
			// A zero pointer returns false and leaves the stub installed, so the next call looks
			// it up again.
			if (ptr == IntPtr.Zero)
				return false;
			Bootstrapped.SelectPath = (SelectPath)Marshal.GetDelegateForFunctionPointer(ptr, typeof(SelectPath));
			return Bootstrapped.SelectPath(strPathfinder, FromID, ToID, strPath, Callback, pData);
		}
	}
}
