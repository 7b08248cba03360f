/*
 * Runs as a hosted background service that sets itself up once in the constructor and then polls a
 * queue until the host stops it. The constructor chooses the service definition, sets direction
 * and type flags, and creates the print, inbound or outbound handler that matches. ExecuteAsync
 * first checks versions and may hand over to an updater and exit. After that, each pass clears
 * both logs, runs inbound processing, refreshes printers on timers, and sends each fetched queue
 * entry to the system, print or outbound handler. The static Configuration.Service and the two
 * LogEntries objects are state that every handler shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BelteRix.Bridge.Core;

namespace BelteRix.Bridge
{
    public class Worker : BackgroundService
    {
        private Print _print;
        private InboundJob _inboundJob;
        private OutboundJob _outboundJob;
        private SystemJob _systemJob;
        private Client _client;
        private SynchronisePrinters _synchronisePrinters;
        private SynchroniseJobs _synchroniseJobs;
        /// <summary>
        /// Both log objects wrap the same logger. This one is sent with SendSystemLogs, while _log
        /// collects per-entry output that SendJobLogs sends against a queue entry ID.
        /// </summary>
        private LogEntries _systemLog;
        private LogEntries _log;
        /// <summary>
        /// These four flags are set only in the constructor, from Configuration.Service.Type and
        /// Direction, and they decide which branches the loop takes.
        /// </summary>
        private Boolean _isPrintService = false;
        private Boolean _isJobService = false;
        private Boolean _isInbound = false;
        private Boolean _isOutbound = false;
        /// <summary>
        /// Each of these holds the next time its check is due. They start at the construction time,
        /// so the first pass runs every check.
        /// </summary>
        private DateTime _checkInboundSystemJobs;
        private DateTime _checkPrinters;
        private DateTime _checkPrinterStatuses;

        public Worker(ILogger<Worker> logger)
        {
            // The client is created before everything else because the system job handler and
            // every later step use it.
            _client = new Client(Configuration.Settings);
            _systemLog = new LogEntries(logger);
            _log = new LogEntries(logger);
            _systemJob = new SystemJob(_log, _client);
            _client.TestConnection();
            _synchronisePrinters = new SynchronisePrinters();
            _synchroniseJobs = new SynchroniseJobs();

            if (_client.EnhancedMode)
            {
                Configuration.EnhancedMode = true;
                // The first service whose key matches the configured service code wins. If none
                // matches, Configuration.Service keeps whatever value it already had, and the Type
                // check below still reads it.
                foreach (var service in _client.ServiceObjects)
                {
                    if (service.Key == Configuration.Settings.ServiceCode)
                    {
                        Configuration.Service = service.Value;
                        break;
                    }
                }
                if (Configuration.Service.Type == QueueType.Job)
                {
                    // Wait blocks the constructor until the sync finishes, because the next line
                    // reads _client.Jobs. The next line keeps only jobs whose ServiceCode equals
                    // this service's Code and appends them to the existing list rather than
                    // replacing it.
                    _synchroniseJobs.Execute(_client).Wait();
                    Configuration.Service.Jobs.AddRange(_client.Jobs.Where(x => x.ServiceCode.Equals(Configuration.Service.Code)));
                }
            }
            else
            {
                // Without enhanced mode, the service is always an outbound print service built
                // from the settings' code and name.
                Configuration.Service = new Service
                {
                    Code = Configuration.Settings.ServiceCode,
                    Description = Configuration.Settings.ServiceName,
                    Type = QueueType.Print,
                    MaxDataSize = 1024,
                    ProcessingInterval = 0,
                    Held = false,
                    Direction = JobDirection.Outbound
                };
            }

            _checkInboundSystemJobs = DateTime.Now;
            _checkPrinters = DateTime.Now;
            _checkPrinterStatuses = DateTime.Now;

            // The two checks are independent. A direction that is neither Inbound nor Outbound
            // leaves both flags false.
            if (Configuration.Service.Direction == JobDirection.Inbound)
            {
                _isInbound = true;
            }
            if (Configuration.Service.Direction == JobDirection.Outbound)
            {
                _isOutbound = true;
            }

            _systemLog.AddInformation(LogEvents.ServiceStarting, LogEvents.EventDescription(LogEvents.ServiceStarting));

            // A type other than Print or Job matches no case, which leaves both service flags
            // false and no print or job handler created.
            switch (Configuration.Service.Type)
            {
                case QueueType.Print:
                    _print = new Print(_log, _systemLog);
                    _isPrintService = true;
                    _client.SendSystemLogs(_systemLog, true);
                    break;
                case QueueType.Job:
                    _isJobService = true;
                    if (_isInbound)
                    {
                        _inboundJob = new InboundJob(_log, _systemLog, _client);
                        // LoadJobs is called again from the loop when a RELOAD.CONFIG system entry
                        // succeeds.
                        _inboundJob.LoadJobs();

                        // Any interval outside 1 to 20 is reset to 5. For example, 0 becomes 5 and
                        // 25 becomes 5, while 20 is kept.
                        if (Configuration.Service.ProcessingInterval <= 0 | Configuration.Service.ProcessingInterval > 20)
                        {
                            Configuration.Service.ProcessingInterval = 5;
                        }
                    }
                    if (_isOutbound)
                    {
                        _outboundJob = new OutboundJob(_log, _systemLog, _client);
                        _outboundJob.LoadJobs();
                    }
                    _client.SendSystemLogs(_systemLog, true);
                    break;
            }
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var upgradeCheck = new UpgradeCheck();

            var currentVersion = upgradeCheck.CurrentVersion();
            var masterVersion = upgradeCheck.MasterVersion();

            // This comparison only chooses which version message is logged. Whether to upgrade is
            // decided separately by IsUpgradeAvailable.
            if (currentVersion >= masterVersion)
            {
                _systemLog.AddInformation(LogEvents.SDVersionMatched, LogEvents.EventDescription(LogEvents.SDVersionMatched, currentVersion.ToString()));
            }
            else
            {
                _systemLog.AddInformation(LogEvents.SDVersionNotMatched, LogEvents.EventDescription(LogEvents.SDVersionNotMatched, currentVersion.ToString(), masterVersion.ToString()));
            }

            // abortReason is filled through the out argument even when no upgrade is offered, and
            // is logged below when not empty.
            if (upgradeCheck.IsUpgradeAvailable(out string abortReason))
            {
                _systemLog.AddInformation(LogEvents.SDUpgradeLaunched, LogEvents.EventDescription(LogEvents.SDUpgradeLaunched, masterVersion.ToString()));
                // The Thread.Sleep calls block the thread instead of yielding. Environment.Exit
                // then ends the process, so the polling loop never starts on this path.
                Thread.Sleep(1000);
                _client.SendSystemLogs(_systemLog, true);
                Thread.Sleep(1000);
                upgradeCheck.LaunchUpdater();
                Thread.Sleep(5000);
                Environment.Exit(0);
            }
            else
            {
                if (abortReason.Length > 0) 
                { 
                    _systemLog.AddInformation(LogEvents.SDUpgradeAborted, LogEvents.EventDescription(LogEvents.SDUpgradeAborted, abortReason));
                }
                _client.SendSystemLogs(_systemLog, true);
                Thread.Sleep(1000);
            }

            // The loop ends only when the host cancels stoppingToken.
            while (!stoppingToken.IsCancellationRequested)
            {
                // Clearing both logs at the start of a pass keeps entries from earlier passes out
                // of this pass's sends.
                _systemLog.Clear();
                _log.Clear();
                _systemLog.AddDebug(LogEvents.ServiceExecuting, LogEvents.EventDescription(LogEvents.ServiceExecuting));
                _client.SendSystemLogs(_systemLog, true);

                try
                {
                    if (_isJobService & _isInbound)
                    {
                        _inboundJob.Process();
                    }

                    // Outbound job services and print services enter this block on every pass. An
                    // inbound-only job service enters it only once _checkInboundSystemJobs has
                    // passed, so it fetches the queue at most about every 15 seconds. For example,
                    // if the timer is set to now plus 15 seconds, the passes in the next 15
                    // seconds skip the fetch.
                    if ((_isJobService & _isOutbound) | _isPrintService | _checkInboundSystemJobs < DateTime.Now)
                    {
                        if (_isPrintService & _checkPrinters < DateTime.Now)
                        {
                            _systemLog.AddInformation(LogEvents.CheckPrintersWithBelteRix, LogEvents.EventDescription(LogEvents.CheckPrintersWithBelteRix));
                            // The next due time is set before the sync runs, so if Execute throws,
                            // the next attempt still waits 15 minutes.
                            _checkPrinters = DateTime.Now.AddMinutes(15);
                            _synchronisePrinters.Execute(_client).Wait();
                            // Synced printers replace the service's printer list on every sync.
                            Configuration.Service.Printers.Clear();
                            Configuration.Service.Printers.AddRange(_client.Printers);

                        }

                        if (_isPrintService & _checkPrinterStatuses < DateTime.Now)
                        {
                            _systemLog.AddDebug(LogEvents.CheckPrinterStatusesWithBelteRix, LogEvents.EventDescription(LogEvents.CheckPrinterStatusesWithBelteRix));
                            // The status check is likewise rescheduled before it runs, every 15
                            // seconds.
                            _checkPrinterStatuses = DateTime.Now.AddSeconds(15);
                            _synchronisePrinters.UpdateStatuses(_client);
                        }

                        // The timer moves forward for every service type, but it only gates the
                        // block above for inbound-only job services.
                        if (_checkInboundSystemJobs < DateTime.Now)
                        {
                            _checkInboundSystemJobs = DateTime.Now.AddSeconds(15);
                        }

                        // If the result is null or empty, no entries are dispatched in this pass.
                        List<Queue> queueEntries = _client.GetQueueEntries();

                        if (queueEntries != null && queueEntries.Count > 0)
                        {
                            foreach (Queue queueEntry in queueEntries)
                            {
                                // System entries go to the system job handler whatever the service
                                // type is. The handler's result is passed to SendJobLogs as the
                                // success flag.
                                if (queueEntry.Type == QueueType.System)
                                {
                                    if (_systemJob.Process(queueEntry))
                                    {
                                        _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, true, true);

                                        // After a successful RELOAD.CONFIG, job services reload
                                        // their job definitions. A print service reloads nothing
                                        // here.
                                        if (queueEntry.Code == "RELOAD.CONFIG")
                                        {
                                            if (_isJobService & _isInbound)
                                            {
                                                _inboundJob.LoadJobs();
                                            }
                                            if (_isJobService & _isOutbound)
                                            {
                                                _outboundJob.LoadJobs();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, false, true);
                                    }
                                }
                                else
                                {
                                    // Non-system entries go to the print handler for print
                                    // services and to the outbound handler for job services.
                                    if (_isPrintService)
                                    {
                                        if (_print.Process(queueEntry))
                                        {
                                            _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, true, true);
                                        }
                                        else
                                        {
                                            _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, false, true);
                                        }
                                    }
                                    if (_isJobService)
                                    {
                                        if (_outboundJob.Process(queueEntry))
                                        {
                                            _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, true, true);
                                        }
                                        else
                                        {
                                            _client.SendJobLogs(_log, queueEntry.ID, queueEntry.Type, false, true);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The system log is sent once per pass, after every entry has been handled.
                    _client.SendSystemLogs(_systemLog, true);

                    // When the host cancels during this delay, Task.Delay throws
                    // OperationCanceledException. The empty catch below swallows it, and the loop
                    // condition then exits.
                    await Task.Delay(1000, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and sent, and the loop carries on, so one
                    // failing pass does not stop the service.
                    _systemLog.AddError(LogEvents.ServiceError, LogEvents.EventDescription(LogEvents.ServiceError, ex.ToString()));
                    // This path skips the one-second delay, so the next pass starts straight away.
                    _client.SendSystemLogs(_systemLog, true);
                }
            }

            // _systemLog is not cleared first, so this final send also carries any entries left
            // from the last pass.
            _systemLog.AddInformation(LogEvents.ServiceStopping, LogEvents.EventDescription(LogEvents.ServiceStopping));
            _client.SendSystemLogs(_systemLog, true);
        }
    }
}
