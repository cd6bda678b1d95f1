using System;
using System.Diagnostics;
using System.IO;

namespace APP_JOB_TESTS
{
    /// <summary>
    /// Starts a program as its users do, "mono EXE ARGS", in a new temporary folder; the parser is
    /// a singleton, so every run is its own process.
    /// </summary>
    public class ProgramRunner : IDisposable
    {
        public readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramRunner()
        {
            Directory.CreateDirectory(dir);
        }

        public string run(string exe, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args);
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;

            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }
}
