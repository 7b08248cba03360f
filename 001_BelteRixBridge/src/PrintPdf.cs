/*
 * Prints a base64-encoded PDF to a named Windows printer through a DynamicPDF PrintJob, and logs
 * the job's progress through four event handlers. A printer flagged for testing skips printing
 * entirely.
 */
using ceTe.DynamicPDF.Printing;
using BelteRix.Bridge.Core;
using System;
using System.Threading;

namespace BelteRix.Bridge;

public class PrintPdf
{
  private LogEntries _log;

  public PrintPdf(LogEntries log)
  {
    _log = log;
  }

  //-----------------------------------------------------------------------------
  /// <summary>
  /// PDF print
  /// </summary>
  /// <param name="prnt">printer to use</param>
  /// <param name="documentName">document name</param>
  /// <param name="data">document data</param>
  /// <returns>true for success</returns>
  //-----------------------------------------------------------------------------
  public bool Print(BelteRix.Bridge.Core.Printer prnt, string documentName, string data)
  {
    // Any exception, including invalid base64 data or an error thrown while printing, is logged as
    // 317 and returns false.
    try
    {
      //
      // If we're doing a printer test then bail out here
      //
      if (prnt.TestPrinter)
      {
        // A test printer waits one second and logs 307, but nothing is sent to the printer.
        Thread.Sleep(1000);
        _log.AddInformation(307, LogEvents.EventDescription(307, prnt.Name));
        return true;
      }

      //
      // Print the job
      //
      InputPdf inputPdf = new InputPdf(Convert.FromBase64String(data));
      PrintJob printJob = new PrintJob(prnt.Name, inputPdf);
      printJob.DocumentName = documentName;

      // Hook up event handlers.
      printJob.Starting += new PrintJobStartingEventHandler(PrintJobStarting);
      printJob.Updated += new PrintJobEventHandler(PrintJobUpdated);
      printJob.Succeeded += new PrintJobEventHandler(PrintJobSucceeded);
      // The Failed handler only logs 318. It does not change the result, because Print returns
      // true whenever printJob.Print() returns without throwing.
      printJob.Failed += new PrintJobFailedEventHandler(PrintJobFailed);

      // Print job; it is disposed even when the print throws.
      try
      {
        printJob.Print();
      }
      finally
      {
        // Disposing in finally releases the job whether printing succeeds or throws, and any
        // exception still reaches the outer catch.
        printJob.Dispose();
      }
      return true;
    }
    catch (Exception e)
    {
      _log.AddError(317, LogEvents.EventDescription(317, e.ToString()));
      return false;
    }
  }

  public void PrintJobStarting(object sender, PrintJobStartingEventArgs e)
  {
    _log.AddDebug(308, LogEvents.EventDescription(308, e.PrintJob.Printer.Name));
  }

  public void PrintJobUpdated(object sender, PrintJobEventArgs e)
  {
    // Written at debug level on each update, with the job status and the number of pages printed
    // so far.
    _log.AddDebug(315, LogEvents.EventDescription(315, e.PrintJob.Status.ToString(), e.PrintJob.PagesPrinted.ToString()));
  }

  public void PrintJobSucceeded(object sender, PrintJobEventArgs e)
  {
    _log.AddInformation(319, LogEvents.EventDescription(319, e.PrintJob.Printer.Name));
  }

  public void PrintJobFailed(object sender, PrintJobFailedEventArgs e)
  {
    _log.AddError(318, LogEvents.EventDescription(318, e.PrintJob.Printer.Name, e.Exception.Message));
  }
}
