/*
 * Starts the bridge as a Windows service. Main loads secure settings, builds a logger from them,
 * and checks that the settings loaded and that a client connection test passes. Only then does it
 * publish the settings, start time and service definition through the static Configuration and
 * build and run the host. A failed check logs an error and returns from Main, so the host is never
 * started. In enhanced mode the service is picked from the client's service objects by service
 * code; otherwise a fixed outbound print service is built from the settings.
 */
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Logging.EventLog;
using BelteRix.Bridge.Core;

namespace BelteRix.Bridge
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Initial load of secure settings
            Security security = new Security();

            // Settings are loaded before logging is set up because the event log source name comes
            // from them.
            Core.Settings secureSettings = security.LoadSecureSettings();

            // Prepare logging
            var factory = LoggerFactory.Create(config =>
            {
                config.AddConsole();
                config.AddEventLog(e => e.SourceName = secureSettings.LogName);
            });

            ILogger logger = factory.CreateLogger("Program");

            LogEntries log = new(logger);

            // This is checked only after the logger exists, so the load failure and the settings
            // file path can still be written to the console and event log.
            if (!secureSettings.LoadedOkay)
            {
                log.AddError(LogEvents.ServiceExecutionFailureLoadSettings, string.Format(LogEvents.EventTemplate(LogEvents.ServiceExecutionFailureLoadSettings), secureSettings.ServiceName, secureSettings.FullPath));
                
                return;
            }

            // Test connection to ensure config is valid
            Client testClient = new(secureSettings);

            // On failure, testClient.Result.Message supplies the detail for the error entry.
            if (!testClient.TestConnection())
            {
                log.AddError(LogEvents.ServiceExecutionFailureTestConnection, string.Format(LogEvents.EventTemplate(LogEvents.ServiceExecutionFailureTestConnection), secureSettings.ServiceName, testClient.Result.Message));

                return;
            }

            // Global settings
            Configuration.Settings = secureSettings;

            // Global run start time
            Configuration.StartedDateTime = DateTime.Now;

            if (testClient.EnhancedMode)
            {
                Configuration.EnhancedMode = true;
                // The first service object whose key equals the configured service code wins. If
                // none matches, Configuration.Service stays unset and the null check below ends
                // startup.
                foreach (var item in testClient.ServiceObjects)
                {
                    if (item.Key == secureSettings.ServiceCode)
                    {
                        Configuration.Service = item.Value;
                        
                        break;
                    }
                }

                if (Configuration.Service == null)
                {
                    log.AddError(LogEvents.ServiceExecutionFailureMatchServiceCode, string.Format(LogEvents.EventTemplate(LogEvents.ServiceExecutionFailureMatchServiceCode), secureSettings.ServiceName, secureSettings.ServiceCode));

                    return;
                }

                // Print services receive every printer the client returned. Job services receive
                // only jobs whose ServiceCode equals the chosen service's code. Any other queue
                // type gets neither.
                switch (Configuration.Service.Type)
                {
                    case QueueType.Print:
                        Configuration.Service.Printers.AddRange(testClient.Printers);
                        break;
                    case QueueType.Job:
                        Configuration.Service.Jobs.AddRange(testClient.Jobs.Where(x => x.ServiceCode.Equals(Configuration.Service.Code)));
                        break;
                }

            } else
            {
                // We still need a service to run GetJobs().
                Configuration.Service = new Service()
                {
                    Code = secureSettings.ServiceCode,
                    Description = secureSettings.ServiceName,
                    Type = QueueType.Print,
                    MaxDataSize = 1024,
                    ProcessingInterval = 0,
                    Held = false,
                    Direction = JobDirection.Outbound
                };

                // Without enhanced mode, all printers returned by the client are attached to the
                // built-in service.
                Configuration.Service.Printers.AddRange(testClient.Printers);
            }

            var aiOptions = new Microsoft.ApplicationInsights.WorkerService.ApplicationInsightsServiceOptions();
            // Turns off the Application Insights live metrics stream for the worker service.
            aiOptions.EnableQuickPulseMetricStream = false;

            IHost host = Host.CreateDefaultBuilder(args)
                 .UseWindowsService()
                 .ConfigureServices(services =>
                {
                    services.AddHostedService<Worker>();
                    services.AddApplicationInsightsTelemetryWorkerService(aiOptions);
                })
                 .ConfigureLogging(logging =>
                 {
                     // Removes the default providers so host logging goes only to the console and
                     // to the event log, under the same source name as the startup logger.
                     logging.ClearProviders();

                     logging.AddConsole();

                    // Windows Event Log
                    logging.AddEventLog(config =>
                     {
                         config.SourceName = secureSettings.LogName;
                     });
                 })
                 .Build();

            // Log starting service
            log.AddInformation(LogEvents.ServiceStarting, LogEvents.EventDescription(LogEvents.ServiceStarting));

            // Runs after the starting entry is logged and before host.Run, which blocks until the
            // host shuts down.
            testClient.SendSystemLogs(log, true);

            // Start processing
            host.Run();
        }
    }
}
