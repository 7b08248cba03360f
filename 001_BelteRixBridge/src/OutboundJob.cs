/*
 * Loads one plug-in for each configured outbound job and passes each queued entry to the plug-in
 * whose job code matches the entry's code. LoadJobs must run before Process, because Process only
 * searches the list that LoadJobs fills. Calling LoadJobs again terminates and drops the plug-ins
 * already loaded, then reloads them from configuration. Plug-ins write to the job log and system
 * log given to the constructor, and a success entry is added here only when the plug-in logged
 * nothing itself.
 */
using BelteRix.Bridge.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteRix.Bridge;

public class OutboundJob
{
  /// <summary>
  /// Only LoadJobs fills this list. Process picks a plug-in by matching its JobCode, so if two
  /// plug-ins share a code, the first one loaded is used.
  /// </summary>
  private List<IPlugIn> _plugIns;
  private Client _client;
  private LogEntries _systemLog;
  private LogEntries _log;

  public OutboundJob(LogEntries log, LogEntries systemLog, Client client)
  {
    _plugIns = new List<IPlugIn>();
    _client = client;
    _log = log;
    _systemLog = systemLog;
  }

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
    path += "\\";

    foreach (var job in Configuration.Service.Jobs)
    {
      try
      {
        //
        // Is the job defined and is it for outbound jobs
        //
        if (job.AssemblyName.Length > 0 & job.ClassName.Length > 0 & job.FileName.Length > 0 && job.Direction == JobDirection.Outbound)
        {
          // The type name is the assembly name, a dot and the class name, then the file name with
          // its last extension removed. A file name with no dot makes Substring throw, and the
          // catch below logs that as 502.
          IPlugIn plugIn = (IPlugIn)ObjectFactory.Create(job.AssemblyName + "." + job.ClassName + "," + job.FileName.Substring(0, job.FileName.LastIndexOf(".")), path);
          if (plugIn != null)
          {
            _plugIns.Add(plugIn);
            _systemLog.AddInformation(500, LogEvents.EventDescription(500, job.Code));
          }
          else
          {
            _systemLog.AddError(501, LogEvents.EventDescription(501, job.Code));
          }
        }
      }
      catch (Exception e)
      {
        _systemLog.AddError(502, LogEvents.EventDescription(502, job.Code, e.ToString()));
      }
    }
  }

  public bool Process(Queue queueEntry)
  {
    _log.AddDebug(503, LogEvents.EventDescription(503, queueEntry.Code, queueEntry.ID.ToString()));

    try
    {
      // Counts the job log entries before the plug-in runs; if the count has not changed
      // afterwards, the 504 success entry is added.
      int cnt = _log.Logs().Count();

      var job = Configuration.Service.Jobs.Where(x => x.Code.Equals(queueEntry.Code)).FirstOrDefault();
      var plugIn = _plugIns.Where(x => x.JobCode.Equals(queueEntry.Code)).FirstOrDefault();

      // An entry whose code has no configured job or no loaded plug-in is logged as 506 and
      // returns false without calling any plug-in.
      if (job != null & plugIn != null)
      {
        if (plugIn.Process(job, queueEntry, _log, _systemLog, _client))
        {
          if (_log.Logs().Count() == cnt)
          {
            _log.AddInformation(504, LogEvents.EventDescription(504, job.Code, queueEntry.ID.ToString()));
          }

          return true;
        }
        else
        {
          _systemLog.AddError(505, LogEvents.EventDescription(505, job.Code, queueEntry.ID.ToString()));
          return false;
        }
      }
      else
      {
        _log.AddError(506, LogEvents.EventDescription(506, queueEntry.Code, queueEntry.ID.ToString()));
        return false;
      }
    }
    catch (Exception e)
    {
      _log.AddError(507, LogEvents.EventDescription(507, queueEntry.Code, queueEntry.ID.ToString(), e.ToString()));
      return false;
    }
  }
}
