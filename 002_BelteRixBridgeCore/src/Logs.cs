using Microsoft.Extensions.Logging;
using System.Text.Json.Serialization;

namespace BelteRix.Bridge.Core;

/// <summary>
/// Represents a collection of log entries and provides methods to add, retrieve, and manage log entries.
/// </summary>
public class LogEntries(ILogger log)
{
    /// <summary>
    /// Each entry goes two ways: the plain text to this ILogger, and a Base64 copy into _logs.
    /// </summary>
    private ILogger _log = log;
    private List<LogEntry> _logs = new List<LogEntry>();

    /// <summary>
    /// Retrieves the collection of log entries.
    /// </summary>
    /// <returns>A list of <see cref="LogEntry"/> objects representing the log entries.</returns>
    public List<LogEntry> Logs()
    {
        // This returns the live list, not a copy, so callers that change it change this
        // collection.
        return _logs;
    }

    /// <summary>
    /// Adds a log entry to the collection of logs.
    /// </summary>
    /// <param name="entry">The <see cref="LogEntry"/> to be added to the log collection.</param>
    public void Add(LogEntry entry)
    {
        _logs.Add(entry);
    }

    /// <summary>
    /// Adds a debug-level log entry to the collection of logs and emits the debug message using the <see cref="ILogger"/> instance.
    /// </summary>
    /// <param name="eventID">The unique identifier for the log event.</param>
    /// <param name="message">The message content to be logged at the debug level.</param>
    public void AddDebug(EventId eventID, string message)
    {
        _log.LogDebug(eventID, message);
        // The ILogger gets the plain message, and the stored entry keeps it Base64 encoded with
        // IsBase64 set, so DecodedMessage can turn it back.
        _logs.Add(new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Debug, CreatedDateTime = DateTime.UtcNow });
    }

    /// <summary>
    /// Adds an informational log entry to the collection of logs and records the event using the configured logger.
    /// </summary>
    /// <param name="eventID">The unique identifier for the event.</param>
    /// <param name="message">The message to be logged as an informational entry.</param>
    public void AddInformation(EventId eventID, string message)
    {
        _log.LogInformation(eventID, message);
        _logs.Add(new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Information, CreatedDateTime = DateTime.UtcNow });
    }

    /// <summary>
    /// Adds a warning log entry with the specified event ID and message.
    /// </summary>
    /// <param name="eventID">The unique identifier for the warning event.</param>
    /// <param name="message">The message describing the warning condition.</param>
    public void AddWarning(EventId eventID, string message)
    {
        _log.LogWarning(eventID, message);
        _logs.Add(new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Warning, CreatedDateTime = DateTime.UtcNow });
    }

    /// <summary>
    /// Adds an error log entry to the collection of log entries.
    /// </summary>
    /// <param name="eventID">The event identifier associated with the log entry.</param>
    /// <param name="message">The message describing the error.</param>
    public void AddError(EventId eventID, string message)
    {
        _log.LogError(eventID, message);
        _logs.Add(new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Error, CreatedDateTime = DateTime.UtcNow });
    }

    /// <summary>
    /// Creates a debug log entry and emits the debug message to the associated logger.
    /// </summary>
    /// <remarks>The debug message is encoded in Base64 in the returned entry.</remarks>
    /// <param name="eventID">The unique identifier for the event associated with the entry.</param>
    /// <param name="message">The debug message to be logged.</param>
    /// <returns>A new <see cref="LogEntry"/> instance representing the debug log entry.</returns>
    public LogEntry CreateDebug(EventId eventID, string message)
    {
        _log.LogDebug(eventID, message);
        // The Create* methods write to the ILogger but do not add to _logs. The caller decides
        // whether to pass the entry to Add().
        return new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Debug, CreatedDateTime = DateTime.UtcNow };
    }

    /// <summary>
    /// Creates an informational log entry with the specified event ID and message.
    /// </summary>
    /// <param name="eventID">The identifier for the event associated with the log entry.</param>
    /// <param name="message">The informational message to be logged.</param>
    /// <returns>A <see cref="LogEntry"/> instance representing the created log entry.</returns>
    public LogEntry CreateInformation(EventId eventID, string message)
    {
        _log.LogInformation(eventID, message);
        return new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Information, CreatedDateTime = DateTime.UtcNow };
    }

    /// <summary>
    /// Creates a warning log entry with the specified event ID and message.
    /// </summary>
    /// <param name="eventID">The unique identifier for the warning event.</param>
    /// <param name="message">The warning message to be logged.</param>
    /// <returns>A <see cref="LogEntry"/> instance representing the warning log entry.</returns>
    public LogEntry CreateWarning(EventId eventID, string message)
    {
        _log.LogWarning(eventID, message);
        return new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Warning, CreatedDateTime = DateTime.UtcNow };
    }

    /// <summary>
    /// Creates and returns an error log entry containing the specified event ID and message.
    /// </summary>
    /// <param name="eventID">The identifier for the event associated with the error log entry.</param>
    /// <param name="message">The error message to be included in the log entry.</param>
    /// <returns>A <see cref="LogEntry"/> instance representing the error log entry.</returns>
    public LogEntry CreateError(EventId eventID, string message)
    {
        _log.LogError(eventID, message);
        return new LogEntry() { EventId = eventID.Id, Message = Support.ConvertToBase64(message), IsBase64 = true, Type = LogEntryType.Error, CreatedDateTime = DateTime.UtcNow };
    }

    /// <summary>
    /// Clears all log entries from the collection.
    /// </summary>
    public void Clear()
    {
        // This empties only the in-memory list; whatever has already gone to the ILogger is not
        // affected.
        _logs.Clear();
    }

    /// <summary>
    /// Retrieves the decoded message of the last log entry in the collection.
    /// </summary>
    /// <returns>The decoded message of the last log entry, or an empty string if no log entries are available.</returns>
    public string LastDecodedMessage()
    {
        // This gives the plain text of the last entry, whereas LastMessage() below gives the
        // stored form, which may still be Base64.
        return _logs.LastOrDefault()?.DecodedMessage ?? string.Empty;
    }

    /// <summary>
    /// Retrieves the message of the last entry in the log collection.
    /// </summary>
    /// <returns>The message of the last log entry, or an empty string if the log collection is empty.</returns>
    public string LastMessage()
    {
        return _logs.LastOrDefault()?.Message ?? string.Empty;
    }

    /// <summary>
    /// Retrieves the last log entry from the collection of logs.
    /// </summary>
    /// <returns>The last <see cref="LogEntry"/> in the collection. If the collection is empty, returns a new <see cref="LogEntry"/> instance.</returns>
    public LogEntry Last()
    {
        // On an empty list this returns a new default entry instead of null, so callers can read
        // its fields without a null check.
        return _logs.LastOrDefault() ?? new LogEntry();
    }

    /// <summary>
    /// Prepares the logs by filtering out debug logs if the configuration does not enable debug logging.
    /// </summary>
    /// <returns>A list of <see cref="LogEntry"/> objects representing the prepared logs.</returns>
    public List<LogEntry> PrepareLogs()
    {
        // if debug logging is not enabled
        if (!Configuration.Settings.LogDebug)
        {
            // Debug entries are always added to _logs and are filtered out only here, when
            // LogDebug is off. Both paths return a new list.
            return _logs.Where(x => x.Type != LogEntryType.Debug).ToList(); // leave out debug logs
        }

        // otherwise return all logs
        return _logs.ToList();
    }
}

/// <summary>
/// Represents a log entry with details about an event that occurred.
/// </summary>
public class LogEntry
{
    /// <summary>
    /// CodeUnit ID that generated the log entry
    /// </summary>
    public int EventId { get; set; }

    /// <summary>
    /// actual message
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// type of log entry - error / warning / info
    /// </summary>
    public LogEntryType Type { get; set; }

    /// <summary>
    /// Get the name of the log entry type.
    /// </summary>
    [JsonIgnore]
    public string TypeName
    {
        get
        {
            switch (Type)
            {
                case LogEntryType.Debug: { return "Debug"; }
                case LogEntryType.Information: { return "Information"; }
                case LogEntryType.Warning: { return "Warning"; }
                case LogEntryType.Error: { return "Error"; }
                // Any Type value outside the four known ones is shown as "Error".
                default: { return "Error"; }
            }
        }
    }

    /// <summary>
    /// date and time log entry was created
    /// </summary>
    public DateTime CreatedDateTime { get; set; }

    /// <summary>
    /// boolean to say if message is base64 encoded
    /// </summary>
    public bool IsBase64 { get; set; }

    /// <summary>
    /// This is the decoded version of the message field.
    /// </summary>
    [JsonIgnore]
    public string DecodedMessage
    {
        get
        {
            if (IsBase64)
            {
                // Entries added without IsBase64 are returned unchanged, so plain and encoded
                // entries can sit in the same list.
                return Support.ConvertFromBase64(this.Message);
            }
            else
            {
                return this.Message;
            }
        }
    }
}

/// <summary>
/// This static class contains definitions for Event IDs and their corresponding descriptions.
/// </summary>
public static class LogEvents
{
    public const int ServiceExecutionFailureLoadSettings = 100;
    public const int ServiceExecutionFailureTestConnection = 101;
    public const int ServiceExecutionFailureMatchServiceCode = 102;
    public const int ServiceStarting = 103;
    public const int ServiceExecuting = 203;
    public const int ServiceError = 204;
    public const int ServiceStopping = 205;
    public const int SDVersionNotMatched = 206;
    public const int SDUpgradeLaunched = 207;
    public const int CheckPrintersWithBelteRix = 208;
    public const int CheckPrinterStatusesWithBelteRix = 209;
    public const int SDUpgradeAborted = 210;
    public const int SDVersionMatched = 211;
    public const int PrintZPL = 305;
    public const int PrintZPLTest = 307;
    public const int PrintZPLException = 318;
    public const int PrintZPLCompleted = 319;
    public const int ProcessSystemJob = 600;
    public const int ReloadConfiguration = 601;
    public const int ReloadConfigurationSuccess = 602;
    public const int ReloadConfigurationFailure = 603;
    public const int ProcessSystemJobUnknown = 604;
    public const int ProcessSystemJobException = 605;

    #region " Event Descriptions"
    /// <summary>
    /// This method returns an event description.
    /// </summary>
    /// <param name="eventID"></param>
    public static string EventDescription(int eventID)
    {
        // Placeholder {0} is always the service code, so the caller's values start at {1}. With a
        // service code of "X", template 103 gives "Bridge 'X' has started and is running.".
        return CorrectServiceDescription(string.Format(EventTemplate(eventID), Configuration.Service.Code));
    }

    /// <summary>
    /// This method returns an event description.
    /// </summary>
    /// <param name="eventID"></param>
    public static string EventDescription(int eventID, string data)
    {
        // If the template has more placeholders than the values passed, string.Format throws a
        // FormatException.
        return CorrectServiceDescription(string.Format(EventTemplate(eventID), Configuration.Service.Code, data));
    }

    /// <summary>
    /// This method returns an event description.
    /// </summary>
    /// <param name="eventID"></param>
    public static string EventDescription(int eventID, string data, string data2)
    {
        return CorrectServiceDescription(string.Format(EventTemplate(eventID), Configuration.Service.Code, data, data2));
    }

    /// <summary>
    /// This method returns an event description.
    /// </summary>
    /// <param name="eventID"></param>
    public static string EventDescription(int eventID, string data, string data2, string data3)
    {
        return CorrectServiceDescription(string.Format(EventTemplate(eventID), Configuration.Service.Code, data, data2, data3));
    }

    /// <summary>
    /// This method returns an event description.
    /// </summary>
    /// <param name="eventID"></param>
    public static string EventDescription(int eventID, string data, string data2, string data3, string data4)
    {
        return CorrectServiceDescription(string.Format(EventTemplate(eventID), Configuration.Service.Code, data, data2, data3, data4));
    }
    #endregion

    /// <summary>
    /// This method corrects the description if the service code is blank
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string CorrectServiceDescription(string data)
    {
        // With an empty service code, "Bridge '' has started" is turned into "Bridge has started".
        // Only a " '' " with spaces on both sides is removed.
        if (Configuration.Service.Code.Length == 0)
        {
            return data.Replace(" '' ", " ");
        }

        return data;
    }

    /// <summary>
    /// This method returns the template string for the corresponding event ID.
    /// </summary>
    /// <param name="eventID"></param>
    /// <returns></returns>
    public static string EventTemplate(int eventID)
    {
        // These numbers are grouped by area: 1xx start up, 2xx worker, 3xx printing, 4xx inbound,
        // 5xx outbound, 6xx system jobs, 7xx SQL client.
        switch (eventID)
        {
            // start up
            case 100: { return "Bridge '{0}' failed to load settings from '{1}'."; }
            case 101: { return "Bridge '{0}' failed to connect to Business Central. {1}."; }
            case 102: { return "Bridge '{0}' failed to find service with code '{1}'."; }
            case 103: { return "Bridge '{0}' has started and is running."; }

            // worker
            case 200: { return "Bridge '{0}' Worker has started"; }
            case 201: { return "Bridge '{0}' system log update failed. Caught Exception: {1}"; }
            case 202: { return "Bridge '{0}' log update failed. Caught Exception: {1}"; }
            case 203: { return "Bridge '{0}' is executing."; }
            case 204: { return "Bridge '{0}' has encountered an error: {1}"; }
            case 205: { return "Bridge '{0}' is shutting down."; }
            case 206: { return "Bridge '{0}' has determined that the service version '{1}' is behind the available version '{2}'."; }
            case 207: { return "Bridge '{0}' will attempt to upgrade to version '{1}'."; }
            case 208: { return "Bridge '{0}' is Synchronising the available printers."; }
            case 209: { return "Bridge '{0}' is updating the available printer statuses."; }
            case 210: { return "Bridge '{0}' is aborting an upgrade as {1}"; }
            case 211: { return "Bridge '{0}' is checking service version. Current Version '{1}' is the latest available"; }

            // printing
            case 300: { return "Bridge '{0}' is processing a Print Job Request for Queue ID: {1}"; }
            case 301: { return "Bridge '{0}' has processed a request to print to: {1} for Queue ID: {2} and completed successfully"; }
            case 302: { return "Bridge '{0}' has failed while processing a Print Job Request for Queue ID: {1} with the Exception: {2}"; }
            case 303: { return "Bridge '{0}' has failed to find a Printer with the ID: {1}"; }
            case 304: { return "Bridge '{0}' has failed with the Exception: {1}"; }
            case 305: { return "Bridge '{0}' is attempting to print to: {1}"; }
            case 306: { return "Bridge '{0}' could not find the Temporary PDF File at: {1}"; }
            case 307: { return "Bridge '{0}' has printed the job to: {1} (SIMULATION)"; }
            case 308: { return "Bridge '{0}' is sending the PDF file to: {1}"; }
            case 309: { return "Bridge '{0}' failed to print the PDF file to: {1}. Caught Exception: {2}"; }
            case 310: { return "Bridge '{0}' Print Job failed with the exception: {1}"; }
            case 311: { return "Bridge '{0}' printed the PDF file"; }
            case 312: { return "Bridge '{0}' Print Job has failed when converting to PDF. {1}"; }
            case 315: { return "Bridge '{0}' Print Job has been updated with status: {1}, pages printed: {2}"; }
            case 316: { return "Bridge '{0}' Print Job is starting the print to printer: {1}"; }
            case 317: { return "Bridge '{0}' General Exception Raised whilst processing the PDF file. Caught Exception: {1}"; }
            case 318: { return "Bridge '{0}' has failed while printing to: {1}. Error Data: {2}"; }
            case 319: { return "Bridge '{0}' has completed printing to: {1}"; }

            // inbound
            case 400: { return "Bridge '{0}' Inbound has loaded Job: {1}"; }
            case 401: { return "Bridge '{0}' Inbound has failed to load Job: {1}"; }
            case 402: { return "Bridge '{0}' Inbound has failed to load Job: {1} with the Exception: {2}"; }
            case 403: { return "Bridge '{0}' Inbound is processing Job: {1}"; }
            case 404: { return "Bridge '{0}' Inbound has completed the processing of Job: {1}"; }
            case 405: { return "Bridge '{0}' Inbound has failed to process Job: {1}"; }
            case 406: { return "Bridge '{0}' Inbound has completed the processing of Job: {1}"; }
            case 407: { return "Bridge '{0}' Inbound has not re-scheduled Job: {1} as it is not a recurring job"; }
            case 408: { return "Bridge '{0}' Inbound has rescheduled Job: {1} and will run again after: {2}"; }
            case 409: { return "Bridge '{0}' Inbound has failed to process Job: {1} as it could not find the correct PlugIn"; }
            case 410: { return "Bridge '{0}' Inbound has failed while attempting to process Job: {1} with the Exception: {2}"; }
            case 411: { return "Bridge '{0}' Inbound Job Queue Entry Insertion has failed. Return Data: {1}"; }
            case 412: { return "Bridge '{0}' Inbound Job Queue Entry Insertion has failed. Caught Exception: {1}"; }

            // outbound
            case 500: { return "Bridge '{0}' Outbound has loaded Job: {1}"; }
            case 501: { return "Bridge '{0}' Outbound has failed to load Job: {1}"; }
            case 502: { return "Bridge '{0}' Outbound has failed to load Job: {1} with the Exception: {2}"; }
            case 503: { return "Bridge '{0}' Outbound is processing Job: {1} with Queue ID: {2}"; }
            case 504: { return "Bridge '{0}' Outbound has completed the processing of Job: {1} with Queue ID: {2}"; }
            case 505: { return "Bridge '{0}' Outbound has failed to process Job: {1} with Queue ID: {2}"; }
            case 506: { return "Bridge '{0}' Outbound has failed to process Job: {1} with Queue ID: {2} as it could not find the correct PlugIn"; }
            case 507: { return "Bridge '{0}' has failed while attempting to process Job: {1} with Queue ID: {2} the with the Exception: {3}"; }

            // system jobs
            case 600: { return "Bridge '{0}' is processing a System Job Request for Job: {1}"; }
            case 601: { return "Bridge '{0}' is processing a System Job to Re-Load all Configuration"; }
            case 602: { return "Bridge '{0}' has reloaded all Configuration"; }
            case 603: { return "Bridge '{0}' has failed while reloading all Configuration"; }
            case 604: { return "Bridge '{0}' has failed to process the system job as the job code was not found"; }
            case 605: { return "Bridge '{0}' has failed with the Exception: {1}"; }

            // sql client
            case 700: { return "Bridge '{0}' Sql Client has created and opened a connection to Database: {1} on SQL Server: {2}"; }
            case 701: { return "Bridge '{0}' Sql Client has failed to open a connection to Database: {1} on SQL Server: {2} with the Exception: {3}"; }
            case 702: { return "Bridge '{0}' Sql Client has closed the connection to the Sql Server: {1}"; }
            case 703: { return "Bridge '{0}' Sql Client has not closed the connection to the Sql Server: {1} as it is not open"; }
            case 704: { return "Bridge '{0}' Sql Client has created an SQL Command with the Command Text: {1} connecting to Database: {2} on SQL Server: {3}"; }
            case 705: { return "Bridge '{0}' Sql Client has failed while creating the Sql Command: {1} connecting to Database: {2} on SQL Server: {3} with the error: {4}"; }
            case 706: { return "Bridge '{0}' Sql Client has created an input SQL Parameter with the name: {1} and value: {2}"; }
            case 707: { return "Bridge '{0}' Sql Client has created an output SQL Parameter with the name: {1}"; }
            case 708: { return "Bridge '{0}' Sql Client has completed executing Procedure: {1} against Database: {2} on SQL Server: {3} and has a return value of: {4}"; }
            case 709: { return "Bridge '{0}' Sql Client has encountered an exception while executing Procedure: {1} against Database: {2} on SQL Server: {3} with the error: {4}"; }
            case 710: { return "Bridge '{0}' Sql Client has completed executing Procedure: {1} against Database: {2} on SQL Server: {3}"; }

            // An unknown ID still returns a template that uses {0}, so formatting works and the
            // extra values are ignored.
            default: { return "Bridge '{0}' - Unknown Error"; }
        }
    }
}
