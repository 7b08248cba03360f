// Stands in for Microsoft.ApplicationInsights.WorkerService (it does not restore for net48 here).
// Telemetry is a cloud service and is not rebuilt: the options are registered and nothing is sent.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.ApplicationInsights.WorkerService
{
    public class ApplicationInsightsServiceOptions
    {
        public bool EnableQuickPulseMetricStream { get; set; } = true;
    }
}

namespace Microsoft.ApplicationInsights.Extensibility
{
    using Microsoft.ApplicationInsights.WorkerService;

    public static class ApplicationInsightsExtensions
    {
        public static IServiceCollection AddApplicationInsightsTelemetryWorkerService(this IServiceCollection services, ApplicationInsightsServiceOptions options)
        {
            return services.AddSingleton(options);
        }
    }
}
