// Stand-in for the host program's console and folder, not the host itself (see README).
using System;

namespace InnerSpaceAPI
{
	public static class InnerSpace
	{
		public static void Echo(string Text) { Console.WriteLine(Text); }

		/// <summary>
		/// The host's folder: that of the running program.
		/// </summary>
		public static string Path { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }
	}
}
