// Stand-in for Windows PowerShell's hosting API, with only the members the launcher calls:
// Invoke hands the script on to pwsh, a child process.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace System.Management.Automation
{
    public enum PSThreadOptions { ReuseThread }

    public class PSDataStreams
    {
        public List<string> Error = new List<string>();
    }

    public sealed class PowerShell : IDisposable
    {
        private string script;
        public Runspaces.Runspace Runspace { get; set; }
        public PSDataStreams Streams = new PSDataStreams();

        public static PowerShell Create() { return new PowerShell(); }

        public void AddScript(string script) { this.script = script; }

        // Each error the script records is a line of pwsh's standard error; a terminating one ends pwsh with 1.
        public void Invoke()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
            File.WriteAllText(file, "try { & {\n" + script + "\n} 2>&1 | % { if ($_ -is [Management.Automation.ErrorRecord]) { [Console]::Error.WriteLine($_) } else { $_ } } } catch { [Console]::Error.WriteLine($_); exit 1 }");
            try
            {
                using (Process pwsh = Process.Start(new ProcessStartInfo("pwsh", "-NoProfile -NonInteractive -File \"" + file + "\"")
                    { UseShellExecute = false, RedirectStandardError = true, StandardErrorEncoding = Encoding.UTF8 }))
                {
                    string line;
                    while ((line = pwsh.StandardError.ReadLine()) != null) Streams.Error.Add(line);
                    pwsh.WaitForExit();
                    if (pwsh.ExitCode != 0 && Streams.Error.Count > 0) throw new Exception(Streams.Error[Streams.Error.Count - 1]);
                }
            }
            finally { File.Delete(file); }
        }

        public void Dispose() { }
    }
}

namespace System.Management.Automation.Runspaces
{
    // A child process has no apartment or thread to set: both are kept as set.
    public sealed class Runspace : IDisposable
    {
        public ApartmentState ApartmentState { get; set; }
        public PSThreadOptions ThreadOptions { get; set; }
        public void Open() { }
        public void Dispose() { }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() { return new Runspace(); }
    }
}
