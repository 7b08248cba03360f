// Stands in for ceTe.DynamicPDF.Printing (commercial, not served): the spooler calls behind
// PrintJob.Print(), the same Windows print spooler API (winspool.drv) that PrintToQueue uses.
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ceTe.DynamicPDF.Printing;

internal static class Spooler
{
    [StructLayout(LayoutKind.Sequential)]
    private class DocInfo
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
        [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
        [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
    private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string printerName, out IntPtr printer, IntPtr defaults);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
    private static extern int StartDocPrinter(IntPtr printer, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DocInfo docInfo);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool EndDocPrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool ClosePrinter(IntPtr printer);

    /// <summary>Sends the bytes as one raw document; throws Win32Exception with the spooler's error.</summary>
    internal static void SendRaw(string printerName, string documentName, byte[] data)
    {
        if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero))
            throw Error("OpenPrinter", printerName);
        try
        {
            // The RAW data type hands the PDF bytes to the printer unchanged, so only a printer
            // that reads PDF itself prints it; the DynamicPDF library renders the pages for the
            // printer instead.
            if (StartDocPrinter(printer, 1, new DocInfo { pDocName = documentName, pDataType = "RAW" }) == 0)
                throw Error("StartDocPrinter", printerName);
            if (!WritePrinter(printer, data, data.Length, out int written) || written != data.Length)
            {
                Win32Exception error = Error("WritePrinter", printerName);
                EndDocPrinter(printer);
                throw error;
            }
            if (!EndDocPrinter(printer))
                throw Error("EndDocPrinter", printerName);
        }
        finally
        {
            ClosePrinter(printer);
        }
    }

    private static Win32Exception Error(string call, string printerName)
    {
        int code = Marshal.GetLastWin32Error();
        return new Win32Exception(code, $"{call} failed for printer '{printerName}' (error {code}).");
    }
}
