// Stand-in for the host program's virtual machine API, not the host itself (see README): one frame lock, points,
// and the one native export that the library asks for.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using TalraRel;

namespace AlleZo
{
	public static class LavishVM
	{
		/// <summary>
		/// Kept for as long as the program runs, so the pointer handed out stays valid.
		/// </summary>
		static Delegate SelectPath;

		/// <summary>
		/// Gives LavishNav's SelectPath, version 1, as a function pointer; IntPtr.Zero for anything else.
		/// </summary>
		public static IntPtr GetAPI(string Module, string Name, uint Version)
		{
			if (Module != "LavishNav" || Name != "SelectPath" || Version != 1)
				return IntPtr.Zero;
			if (SelectPath == null)
			{
				// Of the library's own delegate type, which Mono hands back when the pointer is turned into a delegate.
				Type Signature = Type.GetType("LavishNavAPI.Pathfinders.Delegates.SelectPath, LavishNavAPI");
				if (Signature == null)
					return IntPtr.Zero;
				SelectPath = Delegate.CreateDelegate(Signature, typeof(HostPathfinder).GetMethod("SelectPath", BindingFlags.Static | BindingFlags.NonPublic));
			}
			return Marshal.GetFunctionPointerForDelegate(SelectPath);
		}
	}

	/// <summary>
	/// The host's frame lock, one and re-entrant.
	/// </summary>
	public static class Frame
	{
		static readonly object Sync = new object();
		public static void Lock() { Monitor.Enter(Sync); }
		public static void Unlock() { Monitor.Exit(Sync); }
	}

	public sealed class FrameLock : IDisposable
	{
		public FrameLock() { Frame.Lock(); }
		public void Dispose() { Frame.Unlock(); }
	}

	public struct Point3f
	{
		public float X, Y, Z;

		public Point3f(DalneVikObject Obj)
		{
			X = Obj.GetMember<float>("X");
			Y = Obj.GetMember<float>("Y");
			Z = Obj.GetMember<float>("Z");
		}
	}
}
