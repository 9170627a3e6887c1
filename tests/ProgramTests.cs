/*
 * Drives the built script runner end to end. Each test writes a description, and sometimes sources
 * and a referenced library, into a fresh folder, starts the runner under mono on it, and asserts
 * on what it prints. Source must be called before Run, so the files it names exist when the runner
 * reads the description.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The host stand-in keeps one navigation tree for the whole run, so tests don't run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs IS_DotNetScript.exe, as its users do, on descriptions and sources written to a temporary folder.
	/// </summary>
	public class ProgramTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
		/// and the script.xml files never collide.
		/// </summary>
		readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		string Run(string Description, params string[] Args)
		{
			File.WriteAllText(Path.Combine(Folder, "script.xml"), "<DotNetScript>" + Description + "</DotNetScript>");
			// Arguments are joined with spaces and not quoted here, so a caller that wants one
			// argument containing a space, such as "b c", passes the quotes itself.
			ProcessStartInfo Start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IS_DotNetScript.exe") + "\" \"" + Path.Combine(Folder, "script.xml") + "\" " + string.Join(" ", Args));
			Start.UseShellExecute = false;
			Start.RedirectStandardOutput = true;
			// Mono's IOMAP setting lets the backslash in a reference such as lib\LavishNavAPI.dll
			// resolve on a Unix file system.
			Start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process Program = Process.Start(Start))
			{
				// Output is read to the end before WaitForExit, because waiting first could block
				// for good once the child fills the pipe.
				string Output = Program.StandardOutput.ReadToEnd();
				Program.WaitForExit();
				return Output;
			}
		}

		string Source(string Name, string Text)
		{
			File.WriteAllText(Path.Combine(Folder, Name), Text);
			return "<SourceFiles><string>" + Name + "</string></SourceFiles>";
		}

		[Fact]
		public void RunsAScriptOfTwoSourcesWithAReferenceBesideTheDescription()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "lib"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LavishNavAPI.dll"), Path.Combine(Folder, "lib", "LavishNavAPI.dll"));
			File.WriteAllText(Path.Combine(Folder, "Helper.cs"), "static class Helper { public static string Join(string[] Args) { return string.Join(\"|\", Args); } }");
			File.WriteAllText(Path.Combine(Folder, "Main.cs"), "class Script { static void Main(string[] Args) { " +
				"InnerSpaceAPI.InnerSpace.Echo(Args.Length + \" args: \" + Helper.Join(Args) + \" on \" + new LavishNavAPI.LavishNav().Tree.Type); } }");
			string Output = Run("<SourceFiles><string>Main.cs</string><string>Helper.cs</string></SourceFiles>" +
				"<References><string>lib\\LavishNavAPI.dll</string><string>HostStandIn.dll</string></References>", "a", "\"b c\"");
			Assert.Equal("2 args: a|b c on universe", Output.Trim());
		}

		[Fact]
		public void ReportsWhatKeepsAScriptFromRunning()
		{
			string Output = Run("<Language>Klingon</Language>");
			Assert.Contains("The language 'Klingon' is not available", Output);
			Assert.Contains("c#", Output);

			Output = Run("<SourceFiles><string>Missing.cs</string></SourceFiles>");
			Assert.Contains("Missing.cs' not found.", Output);

			// CS0103 is the compiler's unknown-name error, and when compiling fails the script
			// must not run at all, so "ran" never appears.
			Output = Run(Source("Broken.cs", "class Script { static void Main() { System.Console.WriteLine(\"ran\"); undefined(); } }"));
			Assert.Contains("error CS0103", Output);
			Assert.DoesNotContain("ran", Output);

			Output = Run(Source("Throws.cs", "class Script { static void Main() { throw new System.InvalidOperationException(\"thrown by script\"); } }"));
			Assert.Contains("Unhandled exception in script " + Path.Combine(Folder, "script.xml"), Output);
			Assert.Contains("thrown by script", Output);
		}
	}
}
