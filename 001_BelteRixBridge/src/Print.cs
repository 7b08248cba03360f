/*
 * Prints a queued job by looking up its configured printer and handing the data to the ZPL, PDF or
 * SBPL printer class chosen by the job's codebase. Process logs the outcome and turns any
 * exception into false. PrintDocument does the printer lookup and rejects data that begins with
 * "Error:". It then puts the data in the form each class takes: decoded text for ZPL and SBPL, and
 * base64 for PDF.
 */
using BelteRix.Bridge.Core;
using System;
using System.Linq;

namespace BelteRix.Bridge;

public class Print
{
  private LogEntries _log;
  private LogEntries _systemLog;

  public Print(LogEntries log, LogEntries systemLog)
	{
    _log = log;
    _systemLog = systemLog;
  }

  //--------------------------------------------------------------------------------------
  /// <summary>
  /// Entry point
  /// </summary>
  /// <param name="printJob">queued print job</param>
  /// <returns>true for success</returns>
  //--------------------------------------------------------------------------------------
  public bool Process(Queue printJob)
  {
    _log.AddDebug(300, LogEvents.EventDescription(300, printJob.ID.ToString()));

    try
    {
      if (PrintDocument(printJob.Service, printJob.Printer, printJob.Codebase, printJob.Filename, printJob.UserId, printJob.Data, printJob.DataIsBase64))
      {
        _log.AddInformation(301, LogEvents.EventDescription(301, printJob.Printer, printJob.ID.ToString()));
        return true;
      }
      else
      {
        // No entry is written here, because PrintDocument or the printer class has already logged
        // the reason.
        return false;
      }
    }
    catch (Exception e)
    {
      _log.AddError(302, LogEvents.EventDescription(302, printJob.ID.ToString(), e.ToString()));
      return false;
    }
  }

  private bool PrintDocument(string serviceCode, string printerId, string codebase, string filename, string userId, string data, bool isBase64)
  {
    try
    {
      //
      // Check the printer first
      //
      BelteRix.Bridge.Core.Printer prnt = Configuration.Service.Printers.Where(x => x.ID.Equals(printerId)).FirstOrDefault();
      // A printer ID that is not in Configuration.Service.Printers fails with 303 before the data
      // is checked.
      if (prnt == null)
      {
        _log.AddError(303, LogEvents.EventDescription(303, printerId));
        return false;
      }

      //
      // Check an error hasn't been passed back
      //
      if (data.StartsWith("Error:"))
      {
        _log.AddError(312, LogEvents.EventDescription(312, data));
        return false;
      }

      // For example, file "label.zpl" from user "u1" gives the spooler document name "label.zpl
      // (u1)".
      string documentName = $"{filename} ({userId})";
      bool rc = false;

      // Matching is case-insensitive, so "ZPL", "Zpl" and "zpl" all take the first branch.
      switch (codebase.ToLower())
      {
        case "zpl":
          var zpl = new PrintZPL(_log);
          if (isBase64)
          {
            // Base64 data is decoded to bytes and read as UTF-8 text, because the ZPL class takes
            // a string. Invalid base64 throws, and the catch logs that as 304.
            byte[] documentData = Convert.FromBase64String(data);
            string document = System.Text.Encoding.UTF8.GetString(documentData);
            rc = zpl.Print(prnt, documentName, document);
          }
          else
            rc = zpl.Print(prnt, documentName, data);
          break;
        case "pdf":
          var pdf = new PrintPdf(_log);
          if (isBase64)
          {
            // PrintPdf decodes base64 itself, so base64 data is passed on unchanged and plain data
            // is encoded first.
            rc = pdf.Print(prnt, documentName, data);
          }
          else
            rc = pdf.Print(prnt, documentName, Support.ConvertToBase64(data));
          break;
        case "sbpl":
          var sbpl = new PrintSBPL(_log);
          if (isBase64)
          {
            byte[] documentData = Convert.FromBase64String(data);
            string document = System.Text.Encoding.UTF8.GetString(documentData);
            rc = sbpl.Print(prnt, documentName, document);
          }
          else
            rc = sbpl.Print(prnt, documentName, data);
          break;
        default:
          // An unrecognised codebase prints nothing and is still reported as success, and Process
          // then logs 301.
          return true;
      }

      return rc;
    }
    catch (Exception e)
    {
      _log.AddError(304, LogEvents.EventDescription(304, e.ToString()));
      return false;
    }
  }
}
