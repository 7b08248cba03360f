// Stand-in for the Windows Service Control Manager's service database, shared by the sc.exe
// stand-in (sc/) and the System.ServiceProcess.ServiceController stand-in (ServiceController/).
// Each service is one small "key=value" file in the state folder; a service is running while
// the process id recorded by "sc start" is alive and still runs the service's exe.

namespace ServiceControl;

internal static class ServiceStore
{
    // Tests point this at a folder of their own.
    public const string FolderVariable = "BELTERIX_SERVICE_STATE_DIR";

    public static string Folder
    {
        get
        {
            var folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ServiceControl");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    // Service names are case-insensitive, as on Windows.
    private static string FileOf(string name) => Path.Combine(Folder, name.ToLowerInvariant() + ".service");

    public static Dictionary<string, string> Read(string name)
    {
        var file = FileOf(name);
        return File.Exists(file) ? Parse(file) : null;
    }

    public static IEnumerable<Dictionary<string, string>> ReadAll() =>
        Directory.GetFiles(Folder, "*.service").Select(Parse);

    public static void Write(Dictionary<string, string> service) =>
        File.WriteAllLines(FileOf(service["name"]),
            service.Select(x => x.Key + "=" + (x.Value ?? "").Replace('\r', ' ').Replace('\n', ' ')));

    public static void Delete(string name) => File.Delete(FileOf(name));

    private static Dictionary<string, string> Parse(string file) =>
        File.ReadAllLines(file).Where(x => x.Contains('='))
            .ToDictionary(x => x.Substring(0, x.IndexOf('=')), x => x.Substring(x.IndexOf('=') + 1));

    // The running process id, or 0 when the service is stopped (never started, ended, or the id
    // now belongs to another program).
    public static int RunningPid(Dictionary<string, string> service)
    {
        if (!service.TryGetValue("pid", out var text) || !int.TryParse(text, out var pid) || pid <= 0)
            return 0;
        try
        {
            var commandLine = File.ReadAllText($"/proc/{pid}/cmdline");
            return commandLine.Contains(ExePath(service["binPath"])) ? pid : 0;
        }
        catch (IOException)
        {
            return 0;
        }
    }

    // The exe of a binPath: Windows backslashes turned into slashes, surrounding quotes removed and
    // anything after a quoted path dropped.
    public static string ExePath(string binPath)
    {
        var path = binPath.Trim();
        if (path.StartsWith("\""))
        {
            var end = path.IndexOf('"', 1);
            path = end > 0 ? path.Substring(1, end - 1) : path.Substring(1);
        }
        return path.Replace('\\', '/');
    }
}
