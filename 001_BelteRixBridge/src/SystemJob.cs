/*
 * Handles queue jobs of the system kind by their Code. Only "RELOAD.CONFIG" is recognised; it
 * reruns the client's connection test and logs and returns the outcome. Every other code, and any
 * exception, is logged as an error and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteRix.Bridge.Core;

namespace BelteRix.Bridge
{
    public class SystemJob
    {
        LogEntries _log;
        Client _client;

        public SystemJob(LogEntries log, Client client)
        {
            _log = log;
            _client = client;
        }

        /// <summary>
        /// Returns true only when the code is exactly "RELOAD.CONFIG" (a case-sensitive comparison)
        /// and TestConnection succeeds.
        /// </summary>
        public bool Process(Queue job)
        {
            _log.AddDebug(LogEvents.ProcessSystemJob, LogEvents.EventDescription(LogEvents.ProcessSystemJob, job.ID.ToString()));

            try
            { 
                // This forces the Bridge to reload its configuration - pick up changes - recover from a failed start.
                if (job.Code == "RELOAD.CONFIG")
                {
                    _log.AddInformation(LogEvents.ReloadConfiguration, LogEvents.EventDescription(LogEvents.ReloadConfiguration));

                  // Success rests only on the connection test of the Client passed to the
                  // constructor; nothing else is checked before returning true.
                  if (_client.TestConnection())
                    {
                      _log.AddInformation(LogEvents.ReloadConfigurationSuccess, LogEvents.EventDescription(LogEvents.ReloadConfigurationSuccess));

                        return true;
                    } else
                    {
                      _log.AddError(LogEvents.ReloadConfigurationFailure, LogEvents.EventDescription(LogEvents.ReloadConfigurationFailure));

                        return false;
                    }
                  
                } else
                {   
                  _log.AddError(LogEvents.ProcessSystemJobUnknown, LogEvents.EventDescription(LogEvents.ProcessSystemJobUnknown));
                    
                    return false;
                }  
            }
            catch(Exception ex)
            {
              _log.AddError(LogEvents.ProcessSystemJobException, LogEvents.EventDescription(LogEvents.ProcessSystemJobException, ex.ToString()));
                
                return false;
            }
        }
    }
}
