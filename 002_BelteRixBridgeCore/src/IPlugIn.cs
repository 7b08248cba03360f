namespace BelteRix.Bridge.Core;

/// <summary>A job type plug in</summary>
public interface IPlugIn
{
    /// <summary>Gets the name of the plug in</summary>
    string Name { get; }

    /// <summary>The job code of the inbound job that triggers this plug in</summary>
    string JobCode { get; }

    /// <summary>The .NET Assembly Name of this plug in</summary>
    string AssemblyName { get; set; }

    /// <summary>The .NET Class Name of this plug in</summary>
    string ClassName { get; set; }

    /// <summary>The .NET Assembly File Name (dll) of this plug in</summary>
    string FileName { get; set; }

    /// <summary>Gets the direction of the integration</summary>
    JobDirection Direction { get; }

    /// <summary>Process this job and return true if job completed sucessfully (for inbound only)</summary>
    bool Process(Job job, Queue queueEntry, LogEntries log, LogEntries systemLog, Client client);

    /// <summary>Run this job for polled outbounds, return job code to run next if applicable (for outbound only)</summary>
    int Process(Job job, LogEntries log, LogEntries systemLog, Client client);

    /// <summary>Terminate this operation</summary>
    void Terminate();
}
