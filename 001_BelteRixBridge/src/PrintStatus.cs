/*
 * Reads a Windows printer's current status bits through the winspool API. GetStatus opens the
 * printer and asks GetPrinter at level 2 for the buffer size it needs. It then fills a buffer of
 * that size, copies it into PRINTER_INFO_2 and returns the Status field as PrinterStatus flags.
 * The buffer and printer handle are released in finally blocks, even when a call throws.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BelteRix.Bridge;

public static class PrintStatus
{
  //
  // Helper to resolve printer status
  //
  [Flags]
  public enum PrinterStatus : UInt32
  {
    /// <summary>
    /// The values combine as bit flags. For example, a raw status of 0x00000082 reads as Error |
    /// Offline, and 0 means no flag is set.
    /// </summary>
    None = 0,
    Paused = 0x00000001,
    Error = 0x00000002,
    PendingDeletion = 0x00000004,
    PaperJam = 0x00000008,
    PaperOut = 0x00000010,
    ManualFeed = 0x00000020,
    PaperProblem = 0x00000040,
    Offline = 0x00000080,
    IOActive = 0x00000100,
    Busy = 0x00000200,
    Printing = 0x00000400,
    OutputBinFull = 0x00000800,
    NotAvailable = 0x00001000,
    Waiting = 0x00002000,
    Processing = 0x00004000,
    Initializing = 0x00008000,
    WarmingUp = 0x00010000,
    TonerLow = 0x00020000,
    NoToner = 0x00040000,
    PagePunt = 0x00080000,
    UserIntervention = 0x00100000,
    OutOfMemory = 0x00200000,
    DoorOpen = 0x00400000,
    ServerUnknown = 0x00800000,
    PowerSave = 0x01000000
  }

  /// <summary>
  /// These fields must keep this order and these types, because PtrToStructure copies the native
  /// PRINTER_INFO_2 layout field by field; only Status is read.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  private struct PRINTER_INFO_2
  {
    public IntPtr pServerName;
    public IntPtr pPrinterName;
    public IntPtr pShareName;
    public IntPtr pPortName;
    public IntPtr pDriverName;
    public IntPtr pComment;
    public IntPtr pLocation;
    public IntPtr pDevMode;
    public IntPtr pSepFile;
    public IntPtr pPrintProcessor;
    public IntPtr pDatatype;
    public IntPtr pParameters;
    public IntPtr pSecurityDescriptor;
    public uint Attributes;
    public uint Priority;
    public uint DefaultPriority;
    public uint StartTime;
    public uint UntilTime;
    public uint Status;
    public uint cJobs;
    public uint AveragePPM;
  }

  [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
  private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

  [DllImport("winspool.drv", SetLastError = true)]
  private static extern bool ClosePrinter(IntPtr hPrinter);

  [DllImport("winspool.drv", SetLastError = true)]
  private static extern bool GetPrinter(IntPtr hPrinter, uint level, IntPtr pPrinter, uint cbBuf, out uint pcbNeeded);

  public static PrinterStatus GetStatus(string printerName)
  {
    IntPtr hPrinter;
    // If the printer name cannot be opened, this throws Win32Exception with the last Win32 error
    // code, and no handle needs closing.
    if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
      throw new Win32Exception(Marshal.GetLastWin32Error());

    try
    {
      uint needed;
      // This sizing call passes no buffer, so its return value is ignored and only needed is used.
      GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out needed);

      IntPtr buffer = Marshal.AllocHGlobal((int)needed);
      try
      {
        uint cb;
        // If the second call fails, it also throws Win32Exception, and both finally blocks still
        // free the buffer and close the printer.
        if (!GetPrinter(hPrinter, 2, buffer, needed, out cb))
          throw new Win32Exception(Marshal.GetLastWin32Error());

        PRINTER_INFO_2 info = Marshal.PtrToStructure<PRINTER_INFO_2>(buffer);
        return (PrinterStatus)info.Status;
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
      }
    }
    finally
    {
      ClosePrinter(hPrinter);
    }
  }
}
