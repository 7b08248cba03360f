// Stand-in for Windows' sc.exe (the Service Control Manager's command line), as run by
// WindowsServiceHelper: create, description, start, stop, delete and query, with sc's output and
// error numbers. Services are kept in the state folder of ServiceStore; "start" runs the
// service's exe under Mono on a pseudo-terminal of util-linux "script", detached, and records the
// mono process; "stop" waits for the host to log that it started, then sends the mono process
// SIGINT, which Mono raises as Console.CancelKeyPress only on a terminal, so the host runs the
// service's own stop path; it ends the process by force only when it has not stopped in 20
// seconds. Exit code: 0 on success, 1 on failure (the error number is in the message).

using System.Diagnostics;
using System.Runtime.InteropServices;
using ServiceControl;

internal static class Program
{
    [DllImport("libc")]
    private static extern int kill(int pid, int signal);

    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("USAGE: sc <create|description|start|stop|delete|query> <service name> [options]");
            return 1;
        }
        var command = args[0].ToLowerInvariant();
        var name = args[1];
        var service = ServiceStore.Read(name);

        if (command == "create")
        {
            if (service != null)
                return Fail("CreateService", 1073, "The specified service already exists.");
            service = new Dictionary<string, string> { ["name"] = name, ["displayName"] = name, ["start"] = "demand", ["description"] = "" };
            // Options are "key= value" pairs, the value being the next argument.
            for (var i = 2; i + 1 < args.Length; i += 2)
            {
                var key = args[i].ToLowerInvariant().TrimEnd('=');
                service[key == "binpath" ? "binPath" : key == "displayname" ? "displayName" : key] = args[i + 1];
            }
            if (!service.ContainsKey("binPath"))
                return Fail("CreateService", 87, "The parameter is incorrect.");
            ServiceStore.Write(service);
            Console.WriteLine("[SC] CreateService SUCCESS");
            return 0;
        }

        if (service == null)
            return Fail(command == "query" ? "EnumQueryServicesStatus:OpenService" : "OpenService", 1060, "The specified service does not exist as an installed service.");
        var pid = ServiceStore.RunningPid(service);

        switch (command)
        {
            case "description":
                service["description"] = args.Length > 2 ? args[2] : "";
                ServiceStore.Write(service);
                Console.WriteLine("[SC] ChangeServiceConfig2 SUCCESS");
                return 0;
            case "start":
                if (pid != 0)
                    return Fail("StartService", 1056, "An instance of the service is already running.");
                var exe = ServiceStore.ExePath(service["binPath"]);
                if (!File.Exists(exe))
                    return Fail("StartService", 2, "The system cannot find the file specified.");
                var log = LogOf(name);
                service["logStart"] = File.Exists(log) ? new FileInfo(log).Length.ToString() : "0";
                pid = Launch(exe, log);
                if (pid == 0)
                    return Fail("StartService", 1053, "The service did not respond to the start or control request in a timely fashion.");
                service["pid"] = pid.ToString();
                ServiceStore.Write(service);
                PrintStatus(service, pid);
                return 0;
            case "stop":
                if (pid == 0)
                    return Fail("ControlService", 1062, "The service has not been started.");
                // The Service Control Manager takes a stop once the service reports running: here,
                // once the host has logged that it started (an interrupt during its start ends it
                // before the service has run).
                bool Ended() => ServiceStore.RunningPid(service) == 0;
                WaitFor(() => Started(service) || Ended(), 20000);
                kill(pid, 2);
                if (!WaitFor(Ended, 20000))
                {
                    kill(pid, 9);
                    WaitFor(Ended, 5000);
                }
                service.Remove("pid");
                ServiceStore.Write(service);
                PrintStatus(service, 0);
                return 0;
            case "delete":
                ServiceStore.Delete(name);
                File.Delete(LogOf(name));
                Console.WriteLine("[SC] DeleteService SUCCESS");
                return 0;
            case "query":
                PrintStatus(service, pid);
                return 0;
            default:
                Console.WriteLine($"[SC] Unknown command: {args[0]}");
                return 1;
        }
    }

    private static int Fail(string call, int error, string message)
    {
        Console.WriteLine($"[SC] {call} FAILED {error}:");
        Console.WriteLine();
        Console.WriteLine(message);
        Console.WriteLine();
        return 1;
    }

    private static void PrintStatus(Dictionary<string, string> service, int pid)
    {
        Console.WriteLine();
        Console.WriteLine($"SERVICE_NAME: {service["name"]}");
        Console.WriteLine("        TYPE               : 10  WIN32_OWN_PROCESS");
        Console.WriteLine(pid != 0 ? "        STATE              : 4  RUNNING" : "        STATE              : 1  STOPPED");
        Console.WriteLine(pid != 0 ? "                                (STOPPABLE, NOT_PAUSABLE, ACCEPTS_SHUTDOWN)" : "                                (NOT_STOPPABLE, NOT_PAUSABLE, IGNORES_SHUTDOWN)");
        Console.WriteLine("        WIN32_EXIT_CODE    : 0  (0x0)");
        Console.WriteLine("        SERVICE_EXIT_CODE  : 0  (0x0)");
        Console.WriteLine("        CHECKPOINT         : 0x0");
        Console.WriteLine("        WAIT_HINT          : 0x0");
        if (pid != 0)
            Console.WriteLine($"        PID                : {pid}");
    }

    // Runs "mono <exe>" in the exe's folder with this process's environment, under "script" in a
    // session of its own, its output appended to the log; returns the id of the mono process, which
    // the shell that becomes it writes beside the log (0 when none came within five seconds).
    // SIGHUP is ignored, so a program the service starts (the upgrader) outlives its terminal.
    private static int Launch(string exe, string log)
    {
        var pidFile = Path.ChangeExtension(log, "pid");
        File.Delete(pidFile);
        var command = "trap \"\" HUP; echo $$ >" + Quote(pidFile) + "; exec mono " + Quote(exe);
        var psi = new ProcessStartInfo("/bin/sh",
            "-c 'setsid script -qfec \"$0\" /dev/null </dev/null >>\"$1\" 2>&1 &' " + Quote(command) + " " + Quote(log))
        {
            WorkingDirectory = Path.GetDirectoryName(exe),
            UseShellExecute = false,
        };
        using (var shell = Process.Start(psi))
            shell.WaitForExit();
        WaitFor(() => File.Exists(pidFile) && File.ReadAllText(pidFile).EndsWith("\n"), 5000);
        var pid = File.Exists(pidFile) && int.TryParse(File.ReadAllText(pidFile).Trim(), out var id) ? id : 0;
        File.Delete(pidFile);
        return pid;
    }

    // The service's console output, beside its state file.
    private static string LogOf(string name) => Path.Combine(ServiceStore.Folder, name.ToLowerInvariant() + ".log");

    private static string Quote(string value) => "'" + value.Replace("'", "'\\''") + "'";

    private static bool WaitFor(Func<bool> condition, int milliseconds)
    {
        for (var waited = 0; waited < milliseconds; waited += 100)
        {
            if (condition())
                return true;
            Thread.Sleep(100);
        }
        return condition();
    }

    // Whether the host's "Application started." line is in the log since this start.
    private static bool Started(Dictionary<string, string> service)
    {
        using var log = new FileStream(LogOf(service["name"]), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        log.Seek(long.Parse(service["logStart"]), SeekOrigin.Begin);
        return new StreamReader(log).ReadToEnd().Contains("Application started.");
    }
}
