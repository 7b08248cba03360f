/*
 * Sends a raw ZPL string to a named Windows print queue and reports the outcome as a bool. It logs
 * a debug entry on entry, then an information or error entry for each result. Printers flagged as
 * test printers never reach the queue.
 */
using BelteRix.Bridge.Core;

namespace BelteRix.Bridge
{
    public class PrintZPL
    {
        LogEntries _log;

        public PrintZPL(LogEntries log)
        {
            _log = log;
        }

        /// <summary>
        /// Returns true for a test printer or a successful spool. It returns false when
        /// SendStringToPrinter reports failure, logging its error code, or when anything throws,
        /// logging the full exception text.
        /// </summary>
        public bool Print(Printer prnt, string documentName, string zpl)
        {
            _log.AddDebug(LogEvents.PrintZPL, LogEvents.EventDescription(LogEvents.PrintZPL, prnt.Name));

            try
            {
                if (prnt.TestPrinter)
                {
                    // Waits one second, then reports success without contacting any queue.
                    Thread.Sleep(1000);

                    _log.AddInformation(LogEvents.PrintZPLTest, LogEvents.EventDescription(LogEvents.PrintZPLTest, prnt.Name));

                    return true;
                }

                int errorCode;

                if (!PrintToQueue.SendStringToPrinter(prnt.Name, documentName, zpl, out errorCode))
                {
                    _log.AddError(LogEvents.PrintZPLException, LogEvents.EventDescription(LogEvents.PrintZPLException, prnt.Name, errorCode.ToString()));

                    return false;
                }
                else
                {       
                    _log.AddInformation(LogEvents.PrintZPLCompleted, LogEvents.EventDescription(LogEvents.PrintZPLCompleted, prnt.Name));
                    
                    return true;
                }
            }
            catch(Exception ex)
            {
                _log.AddError(LogEvents.PrintZPLException, LogEvents.EventDescription(LogEvents.PrintZPLException, prnt.Name, ex.ToString()));

                return false;
            }
        }
    }
}
