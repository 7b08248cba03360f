using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace BelteRix.Tests;

/// <summary>
/// Starts the private CUPS instance through stubs/winspool/cups.sh before any test runs, so every
/// thread of the test process that reaches CUPS (Mono's printing, the spooler stand-in) finds its
/// queues; each queue prints into &lt;folder&gt;/out/&lt;queue&gt;.prn.
/// </summary>
internal static class PrintersSetup
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "belterix-cups-tests");

    public static string Output(string queue) => Path.Combine(Folder, "out", queue + ".prn");

    [ModuleInitializer]
    internal static void StartCups()
    {
        string script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "stubs", "winspool", "cups.sh"));
        Environment.SetEnvironmentVariable("CUPS_SERVER", Run(script, "start").Trim());
        // The spooler stand-in waits for each job to finish, so its output file is complete.
        Environment.SetEnvironmentVariable("WINSPOOL_WAIT_MS", "5000");
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Run(script, "stop");
    }

    private static string Run(string script, string command)
    {
        var psi = new ProcessStartInfo("sh", $"\"{script}\" {command} \"{Folder}\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using Process process = Process.Start(psi);
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
