using BelteRix.Bridge.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelteRix.Bridge;

/// <summary>
/// Holds the loaded inbound plug-ins and runs each configured inbound job whose next run time has
/// passed.
/// </summary>
public class InboundJob
{
  private List<IPlugIn> _plugIns;
  private Client _client;
  private LogEntries _systemLog;
  private LogEntries _log;

  public InboundJob(LogEntries log, LogEntries systemLog, Client client) 
  {
    _plugIns = new List<IPlugIn>();
    _client = client;
    _log = log;
    _systemLog = systemLog;
  }

  /// <summary>
  /// Any plug-ins from an earlier load are terminated and dropped before reloading, so calling this
  /// again replaces the set rather than adding to it.
  /// </summary>
  public void LoadJobs()
  {
    //
    // To dynamically load assemblies we need the path we executed from
    //
    if (_plugIns.Count > 0)
    {
      foreach (var p in _plugIns)
      {
        p.Terminate();
      }
    }

    _plugIns.Clear();

    string path = AppContext.BaseDirectory;
    path = path.TrimEnd('\\');
    // The trailing separator is trimmed then re-added so the path always ends in exactly one
    // backslash.
    path += "\\";

    foreach (var job in Configuration.Service.Jobs)
    {
      try
      {
        //
        // Is the job defined and is it for inbound jobs
        //
        if (job.AssemblyName.Length > 0 & job.ClassName.Length > 0 & job.FileName.Length > 0 && job.Direction == JobDirection.Inbound)
        {
          // The type name is built as "Assembly.Class,FileWithoutExtension"; for example
          // "Acme.Jobs", "Import" and "Acme.Jobs.dll" give "Acme.Jobs.Import,Acme.Jobs".
          IPlugIn plugIn = (IPlugIn)ObjectFactory.Create(job.AssemblyName + "." + job.ClassName + "," + job.FileName.Substring(0, job.FileName.LastIndexOf(".")), path);
          if (plugIn != null)
          {
            _plugIns.Add(plugIn);
            _systemLog.AddInformation(400, LogEvents.EventDescription(400, job.Code));
          }
          else
          {
            _systemLog.AddError(401, LogEvents.EventDescription(401, job.Code));
          }
        }
      }
      catch (Exception e)
      {
        _systemLog.AddError(402, LogEvents.EventDescription(402, job.Code, e.ToString()));
      }
    }
  }

  /// <summary>
  /// Always returns true; failures are reported through the logs, not the result.
  /// </summary>
  public bool Process()
  {
    //
    // Process all defined jobs that are ready to run
    //
    foreach (var job in Configuration.Service.Jobs)
    {
      // A held service skips every job, and a job is due only once its next run time is strictly
      // in the past; MinValue means no further run.
      if (!Configuration.Service.Held && job.NextRunDateTime != DateTime.MinValue && job.NextRunDateTime < DateTime.Now)
      {
        _systemLog.AddDebug(403, LogEvents.EventDescription(403, job.Code));

        int logged = _log.Logs().Count();
        int rc = Process(job);

        if (rc > 0)
        {
          // The success entry is written only when this job's plug-in logged nothing, so it never
          // adds to entries the plug-in already logged.
          if (_log.Logs().Count() == logged)
          {
            _log.AddInformation(404, LogEvents.EventDescription(404, job.Code));
          }
        }
        else if (rc < 0)
        { 
          _systemLog.AddError(405, LogEvents.EventDescription(405, job.Code));
        }
      }
    }

    return true;
  }

  /// <summary>
  /// Returns the plug-in's result, or 0 when no plug-in matches the job code or an exception is
  /// caught, so those cases never reach the negative-result error in the caller.
  /// </summary>
  protected int Process(Job job)
  {
    try
    {
      var plugIn = _plugIns.Where(x => x.JobCode.Equals(job.Code)).FirstOrDefault();
      //
      // Run the process for the job
      //
      if (job != null & plugIn != null)
      {
        int rc = plugIn.Process(job, _log, _systemLog, _client);
        // The next run time is advanced even when the plug-in reports failure; a MinValue result
        // is logged as no further run.
        job.SetNextRunDateTime(false);
        _systemLog.AddInformation(406, LogEvents.EventDescription(406, job.Code));

        if (job.NextRunDateTime == DateTime.MinValue)
        {
          _systemLog.AddDebug(407, LogEvents.EventDescription(407, job.Code));
        }
        else
        {
          _systemLog.AddInformation(408, LogEvents.EventDescription(408, job.Code, job.NextRunDateTime.ToString()));
        }

        return rc;
      }
      else
      {
        _systemLog.AddError(409, LogEvents.EventDescription(409, job.Code));
      }

      return 0;
    }
    catch (Exception e)
    {
      _systemLog.AddError(410, LogEvents.EventDescription(410, job.Code, e.ToString()));
      return 0;
    }
  }
}
