// Stands in for ceTe.DynamicPDF.Printing (commercial, not served): only the members the Bridge's
// PrintPdf calls. A print job hands the PDF, unchanged, to the named printer as one raw document
// through the Windows print spooler (Spooler.cs), and reports it through its events.
using System.Text;
using System.Text.RegularExpressions;

namespace ceTe.DynamicPDF.Printing;

public delegate void PrintJobStartingEventHandler(object sender, PrintJobStartingEventArgs e);
public delegate void PrintJobEventHandler(object sender, PrintJobEventArgs e);
public delegate void PrintJobFailedEventHandler(object sender, PrintJobFailedEventArgs e);

public enum PrintJobStatus { Pending, Spooling, Spooled, Failed }

public class InputPdf
{
    public InputPdf(byte[] pdf) => Data = pdf ?? throw new ArgumentNullException(nameof(pdf));

    internal byte[] Data { get; }

    // Page objects ("/Type /Page", not "/Type /Pages"); pages inside compressed object streams are not seen.
    internal int PageCount => Regex.Matches(Encoding.GetEncoding(28591).GetString(Data), @"/Type\s*/Page(?!s)").Count;
}

public class Printer
{
    internal Printer(string name) => Name = name;

    public string Name { get; }
}

public class PrintJobEventArgs : EventArgs
{
    internal PrintJobEventArgs(PrintJob printJob) => PrintJob = printJob;

    public PrintJob PrintJob { get; }
}

public class PrintJobStartingEventArgs : PrintJobEventArgs
{
    internal PrintJobStartingEventArgs(PrintJob printJob) : base(printJob) { }
}

public class PrintJobFailedEventArgs : PrintJobEventArgs
{
    internal PrintJobFailedEventArgs(PrintJob printJob, Exception exception) : base(printJob) => Exception = exception;

    public Exception Exception { get; }
}

public class PrintJob : IDisposable
{
    private readonly InputPdf _pdf;

    public PrintJob(string printerName, InputPdf inputPdf)
    {
        Printer = new Printer(printerName);
        _pdf = inputPdf ?? throw new ArgumentNullException(nameof(inputPdf));
    }

    public Printer Printer { get; }

    public string DocumentName { get; set; }

    public PrintJobStatus Status { get; private set; }

    public int PagesPrinted { get; private set; }

    public event PrintJobStartingEventHandler Starting;
    public event PrintJobEventHandler Updated;
    public event PrintJobEventHandler Succeeded;
    public event PrintJobFailedEventHandler Failed;

    /// <summary>Spools the PDF; a spooler failure is reported through Failed, not thrown.</summary>
    public void Print()
    {
        Starting?.Invoke(this, new PrintJobStartingEventArgs(this));
        Status = PrintJobStatus.Spooling;
        try
        {
            Spooler.SendRaw(Printer.Name, DocumentName ?? "PDF Document", _pdf.Data);
        }
        catch (Exception e)
        {
            Status = PrintJobStatus.Failed;
            Failed?.Invoke(this, new PrintJobFailedEventArgs(this, e));
            return;
        }

        Status = PrintJobStatus.Spooled;
        PagesPrinted = _pdf.PageCount;
        Updated?.Invoke(this, new PrintJobEventArgs(this));
        Succeeded?.Invoke(this, new PrintJobEventArgs(this));
    }

    public void Dispose() { }
}
