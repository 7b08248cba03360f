/*
 * Builds a job list from the installed plug-ins whose direction matches this service, then sends
 * the list to the server through the client. It then fetches the server's jobs again and copies
 * each remote job's Enabled flag onto the matching local job.
 */
using Microsoft.Extensions.Hosting;
using BelteRix.Bridge.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelteRix.Bridge;

internal class SynchroniseJobs
{
  public async Task<List<Job>> Execute(Client client)
  {
    //
    // To dynamically load assemblies we need the path we executed from
    //
    PlugInManager plugInManager = new PlugInManager();
    plugInManager.Initialise(string.Empty, false);

    List<Job> jobs = new List<Job>();
    foreach (var plugIn in plugInManager.PlugIns)
    {
      if (plugIn.Direction == Configuration.Service.Direction)
      {
        jobs.Add(new Job { Code = plugIn.JobCode, ServiceCode = Configuration.Settings.ServiceCode, Direction = plugIn.Direction, Name = plugIn.Name, AssemblyName = plugIn.AssemblyName, ClassName = plugIn.ClassName, FileName = plugIn.FileName });
      }
    }

    //
    // Synchronise the jobs and get any updates
    //
    client.SynchroniseJobs(jobs);
    client.GetJobs(true);

    //
    // Align local jobs to remote settings
    //
    foreach (Job job in jobs)
    {
      // Jobs are matched by name and service code, both ignoring case, and not by job code.
      Job remoteJob = client.Jobs.FirstOrDefault(x => string.Equals(x.Name, job.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(x.ServiceCode, job.ServiceCode, StringComparison.OrdinalIgnoreCase));

      if (remoteJob != null)
      {
        job.Enabled = remoteJob.Enabled;
      }
      else
      {
        // A job the server does not return is disabled, so only jobs the server knows about can
        // come back enabled.
        job.Enabled = false;
      }
    }

    return jobs;
  }
}
