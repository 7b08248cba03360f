// Stand-in for the Microsoft.Win32.TaskScheduler package (the Windows Task Scheduler, driven over
// COM). Only the members the Manager calls: a registered task lives in this process's memory, and
// running it starts its ExecAction program as a child process (an .exe under Mono); the task is
// Running until that process exits, then Ready. It runs as the current user, whatever the
// principal says.

using System.Diagnostics;

namespace Microsoft.Win32.TaskScheduler;

public enum TaskLogonType
{
    ServiceAccount = 5,
}

public enum TaskRunLevel
{
    Highest = 1,
}

public enum TaskState
{
    Queued = 2,
    Ready = 3,
    Running = 4,
}

public class TaskService : IDisposable
{
    internal static readonly Dictionary<string, Task> Tasks = new(StringComparer.OrdinalIgnoreCase);

    public TaskFolder RootFolder { get; } = new TaskFolder();

    public TaskDefinition NewTask() => new TaskDefinition();

    public Task GetTask(string taskPath)
    {
        lock (Tasks)
            return Tasks.TryGetValue(taskPath, out var task) ? task : null;
    }

    public void Dispose()
    {
    }
}

public class TaskFolder
{
    public Task RegisterTaskDefinition(string path, TaskDefinition definition)
    {
        var task = new Task(definition);
        lock (TaskService.Tasks)
            TaskService.Tasks[path] = task;
        return task;
    }

    public void DeleteTask(string name, bool exceptionOnNotExists)
    {
        lock (TaskService.Tasks)
            if (!TaskService.Tasks.Remove(name) && exceptionOnNotExists)
                throw new FileNotFoundException("The task does not exist.", name);
    }
}

public class TaskDefinition
{
    public TaskPrincipal Principal { get; } = new TaskPrincipal();

    public List<ExecAction> Actions { get; } = new List<ExecAction>();
}

public class TaskPrincipal
{
    public string UserId { get; set; }

    public TaskLogonType LogonType { get; set; }

    public TaskRunLevel RunLevel { get; set; }
}

public class ExecAction(string path, string arguments, string workingDirectory)
{
    public string Path { get; } = path;

    public string Arguments { get; } = arguments;

    public string WorkingDirectory { get; } = workingDirectory;
}

public class Task
{
    private readonly TaskDefinition _definition;
    private readonly List<Process> _processes = new List<Process>();

    internal Task(TaskDefinition definition) => _definition = definition;

    public TaskState State
    {
        get
        {
            lock (_processes)
                return _processes.Any(x => !x.HasExited) ? TaskState.Running : TaskState.Ready;
        }
    }

    // Starts every action's program and returns at once.
    public void Run()
    {
        foreach (var action in _definition.Actions)
        {
            var path = action.Path.Replace('\\', '/');
            var psi = path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                ? new ProcessStartInfo("mono", $"\"{path}\" {action.Arguments}")
                : new ProcessStartInfo(path, action.Arguments ?? "");
            psi.UseShellExecute = false;
            if (!string.IsNullOrEmpty(action.WorkingDirectory))
                psi.WorkingDirectory = action.WorkingDirectory.Replace('\\', '/');
            lock (_processes)
                _processes.Add(Process.Start(psi));
        }
    }
}
