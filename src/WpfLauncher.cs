/*
 * Starts the application by running a PowerShell script located beside the executable inside a
 * single-threaded-apartment runspace. It first checks that the script exists, then sets the
 * taskbar identity, working directory and an environment variable, and reports the first error
 * record or any thrown exception in a message box.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

internal static class WpfLauncher
{
    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int SetCurrentProcessExplicitAppUserModelID(string appId);

    [STAThread]
    private static void Main()
    {
        // The base directory is the executable's folder, so the script is found whichever
        // directory the launcher was started from.
        string root = AppDomain.CurrentDomain.BaseDirectory;
        string scriptPath = Path.Combine(root, "Studio_WPF_CN.ps1");

        if (!File.Exists(scriptPath))
        {
            MessageBox.Show(
                "Cannot find startup script:\r\n" + scriptPath,
                "Startup failed",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            return;
        }

        try
        {
            SetCurrentProcessExplicitAppUserModelID("Mineto.SunoStudio.2");
            Directory.SetCurrentDirectory(root);
            // This is a process-level variable, so the in-process runspace sees it.
            Environment.SetEnvironmentVariable("SUNO_APP_ROOT", root);

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                // These options must be set before Open; STA with thread reuse keeps every
                // invocation on one STA thread, which UI objects need.
                runspace.ApartmentState = ApartmentState.STA;
                runspace.ThreadOptions = PSThreadOptions.ReuseThread;
                runspace.Open();

                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;

                    string script = File.ReadAllText(scriptPath);
                    ps.AddScript(script);
                    // Invoke blocks until the script returns; non-terminating script errors go to
                    // the Error stream instead of throwing.
                    ps.Invoke();

                    if (ps.Streams.Error.Count > 0)
                    {
                        // Only the first error record is shown, even when several were written.
                        string errorText = ps.Streams.Error[0].ToString();
                        MessageBox.Show(
                            errorText,
                            "Startup failed",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // This also covers failures while reading the file, setting up the runspace, or
            // terminating errors from the script.
            MessageBox.Show(
                ex.Message,
                "Startup failed",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }
    }
}
