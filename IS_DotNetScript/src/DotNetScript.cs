/*
 * Describes a script project loaded from XML and compiles it into an in-memory executable
 * assembly. Deserialize fills the public fields, which are the language, source files, referenced
 * assemblies, embedded resources and an optional main class. Compile then takes the path of the
 * XML file, whose directory anchors relative paths. References and resources are resolved through
 * a fixed search order by AdjustFilePath, while source files are resolved only against that
 * directory. Compile echoes a message and returns null when the language is unknown or a source
 * file is missing; otherwise it returns the compiler's results, including any errors.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using InnerSpaceAPI;

namespace IS_DotNetScript
{
    [Serializable]
    public class DotNetScript
    {
        /// <summary>
        /// XmlSerializer builds the object with the default constructor, so any field missing from
        /// the XML keeps the initial value shown below.
        /// </summary>
        public static DotNetScript Deserialize(String XML)
        {
            using(StringReader thereader = new StringReader(XML))
            {
                XmlSerializer thedeserializer = new XmlSerializer(typeof(DotNetScript));
                return (DotNetScript)thedeserializer.Deserialize(thereader);
            }
        }

        /// <summary>
        /// This name is passed to CodeDomProvider.IsDefinedLanguage and CreateProvider, so it must
        /// be a language name known to the installed CodeDom compilers.
        /// </summary>
        public String Language = "C#";
        public List<String> SourceFiles = new List<String>();
        public List<String> References = new List<String>();
        public List<String> EmbeddedResources = new List<String>();
        public String MainClass = String.Empty;

        /// <summary>
        /// Replaces filename with the full path of the first candidate that exists; if none exists
        /// the name is left exactly as given and passed on unchanged. For example, "lib\Foo.dll"
        /// with the script at C:\S\a.xml tries C:\S\lib\Foo.dll, then InnerSpace.Path\lib\Foo.dll,
        /// then InnerSpace.Path\.NET Programs\lib\Foo.dll. An absolute path that does not exist is
        /// not retried anywhere else.
        /// </summary>
        private void AdjustFilePath(FileInfo basefi, ref String filename)
        {
            //0. Check if the path is absolute (starts with slash or backslash, or contains a colon)
            //1. Try absolute path
            //2. Try relative to .NET script location
            //3. Try relative to InnerSpace path
            //4. Try relative to InnerSpace path plus .NET Programs
            if (IsPathAbsolute(filename))
            {
                FileInfo fi = new FileInfo(filename);
                if(fi.Exists)
                {
                    filename = fi.FullName;
                    return;
                }
            }
            else
            {
                FileInfo fi = new FileInfo(basefi.DirectoryName + "\\" + filename);
                if (fi.Exists)
                {
                    filename = fi.FullName;
                    return;
                }
                else
                {
                    fi = new FileInfo(InnerSpace.Path + "\\" + filename);
                    if (fi.Exists)
                    {
                        filename = fi.FullName;
                        return;
                    }
                    else
                    {
                        fi = new FileInfo(InnerSpace.Path + "\\.NET Programs\\" + filename);
                        if(fi.Exists)
                        {
                            filename = fi.FullName;
                            return;
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// GenerateInMemory loads the result instead of writing a file, and GenerateExecutable
        /// requires an entry point, which Program invokes after compiling.
        /// </summary>
        private CompilerParameters GetCompilerParameters(FileInfo basefi)
        {
            CompilerParameters parms = new CompilerParameters();

            parms.GenerateInMemory = true;
            parms.GenerateExecutable = true;

            foreach (String Asm in this.References)
            {
                String AsmFileName = Asm;
                AdjustFilePath(basefi, ref AsmFileName);
                parms.ReferencedAssemblies.Add(AsmFileName);
            }
            {
                // Resources go through the same search as references, so a missing resource keeps
                // its original name.
                List<String> resources = new List<string>();
                foreach (String resource in this.EmbeddedResources)
                {
                    String resourceFileName = resource;
                    AdjustFilePath(basefi, ref resourceFileName);
                    resources.Add(resourceFileName);
                }
                parms.EmbeddedResources.AddRange(resources.ToArray());
            }

            // When MainClass is empty it is left unset, and the compiler has to find a single Main
            // method by itself.
            if (!String.IsNullOrEmpty(this.MainClass))
            {
                parms.MainClass = this.MainClass;
            }

            return parms;
        }

        /// <summary>
        /// A name beginning with a slash or containing a colon, such as "C:\x.cs", counts as
        /// absolute. An empty name throws IndexOutOfRangeException at filename[0].
        /// </summary>
        private bool IsPathAbsolute(string filename)
        {
            if (filename[0] == '\\' || filename[0] == '/')
                return true;
            if (filename.Contains(":"))
                return true;
            return false;
        }

        /// <summary>
        /// BaseFileName is the path of the script XML file, not a source file. Its directory is the
        /// first base for relative paths.
        /// </summary>
        public CompilerResults Compile(String BaseFileName)
        {
            FileInfo basefi = new FileInfo(BaseFileName);

            if (!CodeDomProvider.IsDefinedLanguage(this.Language))
            {
                InnerSpace.Echo("The language '" + this.Language + "' is not available on this computer. Cannot execute " + BaseFileName);
                InnerSpace.Echo("Available languages:\n-----------------------");
                // Prints one line for each installed compiler, listing its language names
                // separated by commas, for example "c#,cs,csharp".
                foreach (var compilerInfo in CodeDomProvider.GetAllCompilerInfo())
                {
                    var languages = compilerInfo.GetLanguages();
                    String languagestoprint = String.Empty;
                    foreach (var language in languages)
                    {
                        if (String.IsNullOrEmpty(languagestoprint))
                            languagestoprint = language;
                        else
                            languagestoprint += "," + language;
                    }
                    InnerSpace.Echo(languagestoprint);
                }
                return null;
            }

            CodeDomProvider provider = CodeDomProvider.CreateProvider(this.Language);
            CompilerParameters parms = GetCompilerParameters(basefi);

            {
                List<String> sourcefiles = new List<string>();
                // Unlike references, a source file is not searched for under InnerSpace.Path. The
                // first missing file stops the build before anything is compiled.
                foreach (String file in this.SourceFiles)
                {
                    FileInfo sourcefileinfo;
                    if (IsPathAbsolute(file))
                    {
                        sourcefileinfo = new FileInfo(file);
                    }
                    else
                    {
                        sourcefileinfo = new FileInfo(basefi.DirectoryName + "\\" + file);
                    }
                    if (sourcefileinfo.Exists)
                    {
                        sourcefiles.Add(sourcefileinfo.FullName);
                    }
                    else
                    {
                        InnerSpace.Echo("Source file '" + sourcefileinfo.FullName + "' not found.");
                        return null;
                    }
                }

                // Compiler errors do not throw here; they are returned in CompilerResults.Errors
                // for the caller to check.
                return (provider.CompileAssemblyFromFile(parms, sourcefiles.ToArray()));
            }

        }
    }
}
