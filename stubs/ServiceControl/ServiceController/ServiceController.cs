// Stand-in for System.ServiceProcess.ServiceController (the Windows Service Control Manager as
// seen from .NET; Mono's GetServices() is not implemented). Only the members the Manager calls:
// the services and their state come from the state folder the sc.exe stand-in keeps.

using ServiceControl;

namespace System.ServiceProcess;

public enum ServiceControllerStatus
{
    Stopped = 1,
    StartPending = 2,
    Running = 4,
}

public class ServiceController
{
    private ServiceController(string serviceName, ServiceControllerStatus status)
    {
        ServiceName = serviceName;
        Status = status;
    }

    public string ServiceName { get; }

    // The state when the list was taken, as the real class holds it until Refresh().
    public ServiceControllerStatus Status { get; }

    public static ServiceController[] GetServices() =>
        ServiceStore.ReadAll()
            .Select(x => new ServiceController(x["name"], ServiceStore.RunningPid(x) != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped))
            .ToArray();
}
