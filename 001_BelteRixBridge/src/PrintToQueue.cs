using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BelteRix.Bridge;

/// <summary>
/// Writes raw bytes to a Windows printer queue, bypassing the printer driver.
/// </summary>
public class PrintToQueue
{
  /// <summary>
  /// The ANSI entry points are used, so these strings marshal as single-byte text.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public class DOCINFOA
  {
    [MarshalAs(UnmanagedType.LPStr)]
    public string pDocName;
    [MarshalAs(UnmanagedType.LPStr)]
    public string pOutputFile;
    [MarshalAs(UnmanagedType.LPStr)]
    public string pDataType;
  }

  #region DllImport.DLL Functions

  [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool OpenPrinter([MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, nint pd);

  [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool ClosePrinter(nint hPrinter);

  [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool StartDocPrinter(nint hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

  [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool EndDocPrinter(nint hPrinter);

  [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool StartPagePrinter(nint hPrinter);

  [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool EndPagePrinter(nint hPrinter);

  [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
  public static extern bool WritePrinter(nint hPrinter, nint pBytes, Int32 dwCount, out Int32 dwWritten);
  #endregion

  // SendBytesToPrinter()
  // When the function is given a printer name and a pointer to a buffer containing printer-significant
  // characters, it sends the bytes to the printer queue.
  // Returns true on success, false on failure.
  public static bool SendBytesToPrinter(string printerName, string documentName, nint bytes, Int32 count, out int errorCode)
  {
    try
    {
      Int32 dwWritten = 0;
      nint hPrinter = IntPtr.Zero;
      DOCINFOA di = new DOCINFOA();
      bool success = false; // Assume failure unless you specifically succeed.
      di.pDocName = documentName;
      // The RAW data type stops the spooler from processing the bytes.
      di.pDataType = "RAW";

      errorCode = 0;

      // Open the printer.
      if (OpenPrinter(printerName.Normalize(), out hPrinter, IntPtr.Zero))
      {
        // Start a document.
        if (StartDocPrinter(hPrinter, 1, di))
        {
          // Start a page.
          if (StartPagePrinter(hPrinter))
          {
            // Write your bytes.
            success = WritePrinter(hPrinter, bytes, count, out dwWritten);
            // Each started page and document is ended, and an opened printer is closed, even when
            // the write fails.
            EndPagePrinter(hPrinter);
          }

          EndDocPrinter(hPrinter);
        }

        ClosePrinter(hPrinter);
      }

      // If you did not succeed, GetLastError may give you a clue as to
      // why not.
      if (!success)
      {
        // The error is read only on failure and reflects the last spooler call made, which may not
        // be the one that failed.
        errorCode = Marshal.GetLastWin32Error();
      }

      return success;
    }
    catch
    {
      errorCode = 0;
      return false;
    }
  }


  // SendFileToPrinter()
  // When the function is given a file name, it opens the file, reads it then
  // sends the bytes to the printer queue.
  // Returns true on success, false on failure.
  public static bool SendFileToPrinter(string printerName, string fileName, string documentName, out int errorCode)
  {
    try
    {
      // Open the file.
      using FileStream fs = new(fileName, FileMode.Open, FileAccess.Read);

      // Create a BinaryReader on the file.
      using BinaryReader br = new(fs);
      byte[] bytes;
      nint ptrUnmanagedBytes = new IntPtr(0);

      // Convert.ToInt32 throws for files over Int32.MaxValue bytes, and that is reported as
      // failure with code 0.
      Int32 nLength = Convert.ToInt32(fs.Length);
      bytes = br.ReadBytes(nLength);
      ptrUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
      Marshal.Copy(bytes, 0, ptrUnmanagedBytes, nLength);
      bool success = SendBytesToPrinter(printerName, documentName, ptrUnmanagedBytes, nLength, out errorCode);
      // The unmanaged copy is freed after the send returns, since the send only reads it.
      Marshal.FreeCoTaskMem(ptrUnmanagedBytes);
      return success;
    }
    catch
    {
      errorCode = 0;
      return false;
    }
  }

  // When the function is given a string and a printer name,
  // the function sends the string to the printer as raw bytes.
  public static bool SendStringToPrinter(string printerName, string documentName, string data, out int errorCode)
  {
    try
    {
      nint pBytes;
      // The length is the byte count of the converted string, so exactly the data goes to the
      // printer, without the terminator or anything past it.
      Int32 nLength = System.Text.Encoding.Default.GetByteCount(data);
      // The string is converted to the system ANSI code page, so characters outside it do not pass
      // through unchanged.
      pBytes = Marshal.StringToCoTaskMemAnsi(data);
      bool success = SendBytesToPrinter(printerName, documentName, pBytes, nLength, out errorCode);
      Marshal.FreeCoTaskMem(pBytes);
      return success;
    }
    catch
    {
      errorCode = 0;
      return false;
    }
  }
}
