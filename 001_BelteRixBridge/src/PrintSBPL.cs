using BelteRix.Bridge.Core;
using System;
using System.Threading;

namespace BelteRix.Bridge;

/// <summary>
/// Sends SBPL text straight to a printer queue as raw data.
/// </summary>
public class PrintSBPL
{
  private LogEntries _log;

  public PrintSBPL(LogEntries log)
  {
    _log = log;
  }

  //-----------------------------------------------------------------------------
  /// <summary>
  /// SBPL print
  /// </summary>
  /// <param name="prnt">printer to use</param>
  /// <param name="documentName">document name</param>
  /// <param name="sbpl">document data</param>
  /// <returns>true for success</returns>
  //-----------------------------------------------------------------------------
  public bool Print(Printer prnt, string documentName, string sbpl)
  {
    //
    // Convert the tags collected so far to real ESC
    //
    sbpl = sbpl.Replace("<ESC>", Convert.ToChar(27).ToString());
    _log.AddDebug(305, LogEvents.EventDescription(305, prnt.Name));

    try
    {
      //
      // If we're doing a printer test then bail out here
      //
      if (prnt.TestPrinter)
      {
        Thread.Sleep(1000);
        _log.AddInformation(307, LogEvents.EventDescription(307, prnt.Name));
        return true;
      }

      //
      // Print the job
      //
      int errorCode;
      // On failure the spooler error code is logged.
      if (!PrintToQueue.SendStringToPrinter(prnt.Name, documentName, sbpl, out errorCode))
      { 
        _log.AddError(318, LogEvents.EventDescription(318, prnt.Name, errorCode.ToString()));
        return false;
      }

      _log.AddInformation(319, LogEvents.EventDescription(319, prnt.Name));
      return true;
    }
    catch (Exception e)
    {
      _log.AddError(318, LogEvents.EventDescription(318, prnt.Name, e.ToString()));
      return false;
    }
  }
}
