/*
 * Acts as a command-line host whose first argument is a script XML file and whose remaining
 * arguments go to the script. It reads and compiles the script through DotNetScript and echoes any
 * errors through InnerSpace.Echo. If compiling succeeds it prints the warnings and invokes the
 * compiled assembly's entry point, passing it the remaining arguments.
 */
using InnerSpaceAPI;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml.Serialization;

namespace IS_DotNetScript
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;

            DotNetScript scriptobj;
            CompilerResults compileresults;
            try
            {
                // Any exception from reading the file, parsing the XML or compiling is echoed here
                // and ends the run.
                String scriptxml = File.ReadAllText(args[0]);
                scriptobj = DotNetScript.Deserialize(scriptxml);
                compileresults = scriptobj.Compile(args[0]);
            }
            catch (Exception ex)
            {
                InnerSpace.Echo(ex.ToString());
                return;
            }

            // A null result means Compile has already echoed the reason.
            if (compileresults == null)
            {
                InnerSpace.Echo("");
                return;
            }

            // Warnings are printed only when there are no errors; when there are errors, every
            // entry is printed, warnings included.
            if (compileresults.Errors.HasErrors)
            {
                foreach (CompilerError err in compileresults.Errors)
                {
                    InnerSpace.Echo(err.ToString());
                }
                return;
            }
            else
            {
                foreach (CompilerError err in compileresults.Errors)
                {
                    if (err.IsWarning)
                    {
                        InnerSpace.Echo(err.ToString());
                    }
                }
            }

            //Build Command line parameters for the script
            String[] scriptparams;
            try
            {
                // For example, args {"a.xml","x","y"} gives scriptparams {"x","y"}, and args
                // {"a.xml"} gives an empty array.
                if (args.Length > 1)
                {
                    scriptparams = new string[args.Length - 1];
                    for (int i = 1; i < args.Length; i++)
                    {
                        scriptparams[i - 1] = args[i];
                    }
                }
                else
                {
                    scriptparams = new String[0];
                }
            }
            catch(Exception ex)
            {
                InnerSpace.Echo(ex.ToString());
                return;
            }

            //run the script's entry point
            try
            {
                // A parameterless Main is invoked with null. Otherwise the string array is wrapped
                // in an object array so that it arrives as the single argument instead of being
                // spread out. Exceptions thrown by the script arrive wrapped in a
                // TargetInvocationException.
                System.Reflection.ParameterInfo[] appparams = compileresults.CompiledAssembly.EntryPoint.GetParameters();
                if (appparams.Length == 0)
                {
                    compileresults.CompiledAssembly.EntryPoint.Invoke(null, null);
                }
                else
                {
                    compileresults.CompiledAssembly.EntryPoint.Invoke(null, new object[]{scriptparams});
                }
            }
            catch (Exception ex)
            {
                InnerSpace.Echo("Unhandled exception in script " + args[0]);
                InnerSpace.Echo(ex.ToString());
            }
        }
    }
}
