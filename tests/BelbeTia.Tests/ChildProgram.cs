using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace BelbeTia.Tests
{
	/// <summary>
	/// A small program built from source beside a copy of Core and started under Mono, for what only
	/// a process of its own shows: its command line, or whether it keeps running. The test host keeps
	/// running past a thread's unhandled exception; a program of its own does not.
	/// </summary>
	static class ChildProgram
	{
		public static string Run(string dir, string source, string arguments, out int exitCode)
		{
			string core = typeof(BelbeTia.Core.Information).Assembly.Location;
			string copy = Path.Combine(dir, Path.GetFileName(core));
			if (!File.Exists(copy))
				File.Copy(core, copy);
			var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "child.exe") };
			parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", core });
			CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
			Assert.Empty(built.Errors);

			var start = new ProcessStartInfo("mono", "\"" + parameters.OutputAssembly + "\" " + arguments)
			{ UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
			using (Process p = Process.Start(start))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				exitCode = p.ExitCode;
				return output;
			}
		}
	}
}
