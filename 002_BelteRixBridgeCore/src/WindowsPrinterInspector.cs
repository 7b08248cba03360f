/*
 * Gathers a Windows printer's driver, port, status, capabilities, trays and paper sizes into a
 * WindowsPrinterInfo. GetPrinterInfo first reads the printer's level-2 record through the spooler,
 * then passes the printer name and the port found there into repeated DeviceCapabilities calls for
 * flags, counts and the tray and paper lists. Each list read makes two calls: one with no buffer
 * to get the entry count, then one into an unmanaged buffer that is freed in a finally block.
 * Spooler failures give empty values instead of exceptions, and a last step adds default paper
 * settings from System.Drawing's PrintDocument when it can.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelteRix.Bridge.Core;

public static class WindowsPrinterInspector
{
    /// <summary>
    /// Blank or whitespace names are rejected before any native call. If the spooler lookup fails,
    /// PortName is null and Status is 0, so StatusText reads "Ready" and IsOnline is true, while
    /// the capability calls still run with a null port and negative results become 0 or empty
    /// lists.
    /// </summary>
    public static WindowsPrinterInfo GetPrinterInfo(string printerName)
    {
        if (string.IsNullOrWhiteSpace(printerName)) {
            throw new ArgumentException("Printer name is required.", nameof(printerName));
        }

        var systemInfo = TryGetPrinterSystemInfo(printerName);
        var info = new WindowsPrinterInfo
        {
            PrinterName = printerName,
            DriverName = systemInfo.DriverName,
            PortName = systemInfo.PortName,
            SupportsDuplex = DeviceCapabilityBool(printerName, systemInfo.PortName, DeviceCapability.DC_DUPLEX),
            SupportsColor = DeviceCapabilityBool(printerName, systemInfo.PortName, DeviceCapability.DC_COLORDEVICE),
            MaxCopies = DeviceCapabilityInt(printerName, systemInfo.PortName, DeviceCapability.DC_COPIES),
            Trays = GetPaperTrays(printerName, systemInfo.PortName),
            PaperSizes = GetPaperSizes(printerName, systemInfo.PortName),
            QueueStatus = (int)systemInfo.Status,
            StatusText = GetPrinterStatusText(systemInfo.Status),
            IsOnline = IsPrinterOnline(systemInfo.Status)
        };

        // This runs last. If the .NET lookup fails, the four default paper properties stay null.
        ApplyDotNetDefaults(info);
        return info;
    }

    /// <summary>
    /// Pairs bin numbers with bin names by index, with the longer list setting the count. A missing
    /// number becomes 0, and a missing or blank name becomes "Tray n" with n counted from 1.
    /// </summary>
    private static IReadOnlyList<WindowsPaperTrayInfo> GetPaperTrays(string printerName, string portName)
    {
        var bins = ReadWordArray(printerName, portName, DeviceCapability.DC_BINS);
        // Each bin name sits in a fixed slot of 24 characters in the returned buffer.
        var binNames = ReadFixedStringArray(printerName, portName, DeviceCapability.DC_BINNAMES, 24);
        var count = Math.Max(bins.Length, binNames.Length);
        var result = new List<WindowsPaperTrayInfo>();

        for (var index = 0; index < count; index++) {
            var rawKind = index < bins.Length ? bins[index] : 0;
            var name = index < binNames.Length && !string.IsNullOrWhiteSpace(binNames[index])
                ? binNames[index]
                : $"Tray {index + 1}";

            var businessCentralPaperSourceKind = MapPaperSourceKind(rawKind);
            // Only the first tray for each mapped kind is kept. For example, bins with raw kinds 0
            // and 257 both map to "Custom", so they give one entry named after the earlier bin.
            if (!result.Any(x => x.BusinessCentralPaperSourceKind.Equals(businessCentralPaperSourceKind))) {
                result.Add(new WindowsPaperTrayInfo
                {
                    Name = name,
                    RawKind = rawKind,
                    BusinessCentralPaperSourceKind = businessCentralPaperSourceKind
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Lines up three parallel lists by index: paper numbers, 64-character names, and sizes in
    /// tenths of a millimetre. A missing entry gives raw kind 0, a name from MapPaperKind, or null
    /// dimensions.
    /// </summary>
    private static IReadOnlyList<WindowsPaperSizeInfo> GetPaperSizes(string printerName, string portName)
    {
        var papers = ReadWordArray(printerName, portName, DeviceCapability.DC_PAPERS);
        var paperNames = ReadFixedStringArray(printerName, portName, DeviceCapability.DC_PAPERNAMES, 64);
        var paperSizes = ReadPointArray(printerName, portName, DeviceCapability.DC_PAPERSIZE);
        var count = Math.Max(papers.Length, Math.Max(paperNames.Length, paperSizes.Length));
        var result = new List<WindowsPaperSizeInfo>();

        for (var index = 0; index < count; index++) {
            var rawKind = index < papers.Length ? papers[index] : 0;
            var name = index < paperNames.Length && !string.IsNullOrWhiteSpace(paperNames[index])
                ? paperNames[index]
                : MapPaperKind(rawKind);

            int? widthTenthsOfMillimeter = index < paperSizes.Length ? paperSizes[index].X : null;
            int? heightTenthsOfMillimeter = index < paperSizes.Length ? paperSizes[index].Y : null;

            var businessCentralPaperKind = MapPaperKind(rawKind);
            // The list is deduplicated on the mapped kind. All unknown or undefined kinds fold
            // into one "Custom" entry, which keeps the first such paper's name and size.
            if (!result.Any(x => x.BusinessCentralPaperKind.Equals(businessCentralPaperKind))) {
                result.Add(new WindowsPaperSizeInfo
                {
                    Name = name,
                    RawKind = rawKind,
                    BusinessCentralPaperKind = businessCentralPaperKind,
                    WidthTenthsOfMillimeter = widthTenthsOfMillimeter,
                    HeightTenthsOfMillimeter = heightTenthsOfMillimeter
                });
            }
        }

        return result;
    }

    /// <summary>
    /// If .NET cannot validate the printer name, the method returns early and none of the defaults
    /// are set.
    /// </summary>
    private static void ApplyDotNetDefaults(WindowsPrinterInfo printer)
    {
        try {
            using var document = new PrintDocument();
            document.PrinterSettings.PrinterName = printer.PrinterName;
            if (!document.PrinterSettings.IsValid) {
                return;
            }

            var paperSize = document.PrinterSettings.DefaultPageSettings.PaperSize;
            var paperSource = document.PrinterSettings.DefaultPageSettings.PaperSource;

            printer.DefaultPaperSizeName = paperSize.PaperName;
            printer.DefaultPaperSizeRawKind = paperSize.RawKind;
            printer.DefaultPaperSourceName = paperSource.SourceName;
            printer.DefaultPaperSourceRawKind = paperSource.RawKind;
        } catch {
            // Best-effort only; fall back to the device capability metadata if defaults are unavailable.
        }
    }

    /// <summary>
    /// Only an exact result of 1 counts as true. Zero, clamped errors and any other count read as
    /// false.
    /// </summary>
    private static bool DeviceCapabilityBool(string printerName, string portName, DeviceCapability capability)
    {
        var value = DeviceCapabilityInt(printerName, portName, capability);
        return value == 1;
    }

    /// <summary>
    /// With no output buffer, the call returns the capability value itself. Negative error results
    /// are clamped to 0, so MaxCopies is never below zero.
    /// </summary>
    private static int DeviceCapabilityInt(string printerName, string portName, DeviceCapability capability)
    {
        var result = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, IntPtr.Zero, IntPtr.Zero);
        return result >= 0 ? result : 0;
    }

    /// <summary>
    /// The first call's count sizes the buffer at two bytes per entry, so 3 bins need 6 bytes. The
    /// array is sized by the second call's count. Each 16-bit value is read as unsigned, so 0xFFFF
    /// becomes 65535 rather than -1.
    /// </summary>
    private static ushort[] ReadWordArray(string printerName, string portName, DeviceCapability capability)
    {
        var count = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, IntPtr.Zero, IntPtr.Zero);
        if (count <= 0) {
            return Array.Empty<ushort>();
        }

        var buffer = Marshal.AllocHGlobal(count * sizeof(ushort));
        try {
            var actual = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, buffer, IntPtr.Zero);
            if (actual <= 0) {
                return Array.Empty<ushort>();
            }

            var values = new ushort[actual];
            for (var index = 0; index < actual; index++) {
                values[index] = unchecked((ushort)Marshal.ReadInt16(buffer, index * sizeof(short)));
            }

            return values;
        } finally {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Each entry fills a fixed slot of charsPerEntry characters. The buffer is count ×
    /// charsPerEntry × character size, so 5 names of 64 two-byte characters need 640 bytes.
    /// </summary>
    private static string[] ReadFixedStringArray(string printerName, string portName, DeviceCapability capability, int charsPerEntry)
    {
        var count = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, IntPtr.Zero, IntPtr.Zero);
        if (count <= 0) {
            return Array.Empty<string>();
        }

        var charSize = Marshal.SystemDefaultCharSize;
        var bytesPerEntry = charsPerEntry * charSize;
        var buffer = Marshal.AllocHGlobal(count * bytesPerEntry);
        try {
            var actual = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, buffer, IntPtr.Zero);
            if (actual <= 0) {
                return Array.Empty<string>();
            }

            var values = new string[actual];
            for (var index = 0; index < actual; index++) {
                var pointer = IntPtr.Add(buffer, index * bytesPerEntry);
                // The character width follows the platform default, matching the CharSet.Auto
                // marshaling of the native call. Slots are read as Unicode when that width is 2
                // bytes and as ANSI otherwise.
                var name = charSize == 2
                    ? Marshal.PtrToStringUni(pointer, charsPerEntry)
                    : Marshal.PtrToStringAnsi(pointer, charsPerEntry);
                // A full slot is read at its full length, so TrimNulls removes the null padding
                // after shorter names.
                values[index] = TrimNulls(name);
            }

            return values;
        } finally {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Uses the same count-then-fill pattern with one 8-byte X/Y pair per paper. Each pair is
    /// copied out of the buffer by its offset.
    /// </summary>
    private static NativePoint[] ReadPointArray(string printerName, string portName, DeviceCapability capability)
    {
        var count = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, IntPtr.Zero, IntPtr.Zero);
        if (count <= 0) {
            return Array.Empty<NativePoint>();
        }

        var pointSize = Marshal.SizeOf<NativePoint>();
        var buffer = Marshal.AllocHGlobal(count * pointSize);
        try {
            var actual = NativeMethods.DeviceCapabilities(printerName, portName, (short)capability, buffer, IntPtr.Zero);
            if (actual <= 0) {
                return Array.Empty<NativePoint>();
            }

            var values = new NativePoint[actual];
            for (var index = 0; index < actual; index++) {
                var pointer = IntPtr.Add(buffer, index * pointSize);
                values[index] = Marshal.PtrToStructure<NativePoint>(pointer);
            }

            return values;
        } finally {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Status 0 is reported as "Ready". Otherwise each set bit adds its label in ascending bit
    /// order, joined by commas, so 0x00000081 gives "Paused, Offline". A status with only bits
    /// above 0x01000000 set returns null.
    /// </summary>
    private static string? GetPrinterStatusText(uint status)
    {
        if (status == 0) {
            return "Ready";
        }

        var items = new List<string>();
        if ((status & 0x00000001) != 0) items.Add("Paused");
        if ((status & 0x00000002) != 0) items.Add("Error");
        if ((status & 0x00000004) != 0) items.Add("Pending Deletion");
        if ((status & 0x00000008) != 0) items.Add("Paper Jam");
        if ((status & 0x00000010) != 0) items.Add("Paper Out");
        if ((status & 0x00000020) != 0) items.Add("Manual Feed");
        if ((status & 0x00000040) != 0) items.Add("Paper Problem");
        if ((status & 0x00000080) != 0) items.Add("Offline");
        if ((status & 0x00000100) != 0) items.Add("IO Active");
        if ((status & 0x00000200) != 0) items.Add("Busy");
        if ((status & 0x00000400) != 0) items.Add("Printing");
        if ((status & 0x00000800) != 0) items.Add("Output Bin Full");
        if ((status & 0x00001000) != 0) items.Add("Not Available");
        if ((status & 0x00002000) != 0) items.Add("Waiting");
        if ((status & 0x00004000) != 0) items.Add("Processing");
        if ((status & 0x00008000) != 0) items.Add("Initializing");
        if ((status & 0x00010000) != 0) items.Add("Warming Up");
        if ((status & 0x00020000) != 0) items.Add("Toner Low");
        if ((status & 0x00040000) != 0) items.Add("No Toner");
        if ((status & 0x00080000) != 0) items.Add("Page Punt");
        if ((status & 0x00100000) != 0) items.Add("User Intervention");
        if ((status & 0x00200000) != 0) items.Add("Out of Memory");
        if ((status & 0x00400000) != 0) items.Add("Door Open");
        if ((status & 0x00800000) != 0) items.Add("Server Unknown");
        if ((status & 0x01000000) != 0) items.Add("Power Save");

        return items.Count <= 0 ? null : string.Join(", ", items);
    }

    /// <summary>
    /// Only the Offline and Not Available bits count against being online. A printer with only the
    /// Paused or Error bit set still reports online.
    /// </summary>
    private static bool IsPrinterOnline(uint status)
    {
        const uint offlineLike = 0x00000080 | // OFFLINE
                                 0x00001000;  // NOT AVAILABLE

        return (status & offlineLike) == 0;
    }

    /// <summary>
    /// Asks for the level-2 record in two calls: the first, with no buffer, reports the byte size
    /// needed, and the second fills a buffer of that size. The string fields point into that
    /// buffer, so PtrToStructure copies them to managed strings before the buffer is freed. Every
    /// failure returns an empty PrinterSystemInfo, and the handle is closed whenever OpenPrinter
    /// produced one.
    /// </summary>
    private static PrinterSystemInfo TryGetPrinterSystemInfo(string printerName)
    {
        var printer = IntPtr.Zero;
        try {
            if (!NativeMethods.OpenPrinter(printerName, out printer, IntPtr.Zero)) {
                return new PrinterSystemInfo();
            }

            var needed = 0;
            // The return value is ignored because the sizing call reports failure even when it
            // sets needed.
            NativeMethods.GetPrinter(printer, 2, IntPtr.Zero, 0, out needed);
            if (needed <= 0) {
                return new PrinterSystemInfo();
            }

            var buffer = Marshal.AllocHGlobal(needed);
            try {
                if (!NativeMethods.GetPrinter(printer, 2, buffer, needed, out needed)) {
                    return new PrinterSystemInfo();
                }

                var info = Marshal.PtrToStructure<PrinterInfo2>(buffer);
                return new PrinterSystemInfo
                {
                    PortName = info.pPortName,
                    DriverName = info.pDriverName,
                    Status = info.Status
                };
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
        } finally {
            if (printer != IntPtr.Zero) {
                NativeMethods.ClosePrinter(printer);
            }
        }
    }

    /// <summary>
    /// Null or empty input gives an empty string. Otherwise everything from the first null
    /// character on is dropped and surrounding whitespace is trimmed, so "Tray 1  \0\0" becomes
    /// "Tray 1".
    /// </summary>
    private static string TrimNulls(string? value)
    {
        if (string.IsNullOrEmpty(value)) {
            return string.Empty;
        }

        var index = value.IndexOf('\0');
        if (index >= 0) {
            value = value[..index];
        }

        return value.Trim();
    }

    /// <summary>
    /// Maps bin numbers to source names. Numbers without an entry, including 0, 12, 13 and anything
    /// from 256 upward, all become "Custom".
    /// </summary>
    private static string MapPaperSourceKind(int rawKind)
    {
        return rawKind switch
        {
            1 => "Upper",
            2 => "Lower",
            3 => "Middle",
            4 => "Manual",
            5 => "Envelope",
            6 => "EnvManual",
            7 => "AutomaticFeed",
            8 => "TractorFeed",
            9 => "SmallFormat",
            10 => "LargeFormat",
            11 => "LargeCapacity",
            14 => "Cassette",
            15 => "FormSource",
            >= 256 => "Custom",
            _ => "Custom"
        };
    }

    /// <summary>
    /// Positive values defined in PaperKind use that member's name, so 9 becomes "A4". Zero,
    /// negatives and undefined numbers give "Custom".
    /// </summary>
    private static string MapPaperKind(int rawKind)
    {
        return rawKind > 0 && Enum.IsDefined(typeof(PaperKind), rawKind)
            ? ((PaperKind)rawKind).ToString()
            : "Custom";
    }

    /// <summary>
    /// Holds the three spooler values GetPrinterInfo needs. A default instance has null strings and
    /// Status 0.
    /// </summary>
    private sealed class PrinterSystemInfo
    {
        public string? PortName { get; init; }

        public string? DriverName { get; init; }

        public uint Status { get; init; }
    }

    /// <summary>
    /// These codes are passed to DeviceCapabilities as the fwCapability argument.
    /// </summary>
    private enum DeviceCapability : short
    {
        DC_PAPERS = 2,
        DC_PAPERSIZE = 3,
        DC_BINS = 6,
        DC_DUPLEX = 7,
        DC_BINNAMES = 12,
        DC_ENUMRESOLUTIONS = 13,
        DC_PAPERNAMES = 16,
        DC_COPIES = 18,
        DC_COLORDEVICE = 32
    }

    /// <summary>
    /// CharSet.Auto selects the wide-character entry points on current Windows, which matches how
    /// the string buffers are read above.
    /// </summary>
    private static class NativeMethods
    {
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DeviceCapabilities(string pDevice, string pPort, short fwCapability, IntPtr pOutput, IntPtr pDevMode);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);
    }

    /// <summary>
    /// The layout matches the two 32-bit coordinates DC_PAPERSIZE writes for each paper.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct NativePoint
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Field order and types must match the native level-2 record exactly, because PtrToStructure
    /// maps the buffer by position. The strings are native pointers marshaled with the platform
    /// character set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct PrinterInfo2
    {
        public string? pServerName;
        public string? pPrinterName;
        public string? pShareName;
        public string? pPortName;
        public string? pDriverName;
        public string? pComment;
        public string? pLocation;
        public IntPtr pDevMode;
        public string? pSepFile;
        public string? pPrintProcessor;
        public string? pDatatype;
        public string? pParameters;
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
}

/// <summary>
/// QueueStatus keeps the raw spooler bits that StatusText and IsOnline were derived from.
/// </summary>
public sealed class WindowsPrinterInfo
{
    public string PrinterName { get; set; } = string.Empty;

    public string? DriverName { get; set; }

    public string? PortName { get; set; }

    public bool SupportsDuplex { get; set; }

    public bool SupportsColor { get; set; }

    public int MaxCopies { get; set; }

    public string? DefaultPaperSizeName { get; set; }

    public int? DefaultPaperSizeRawKind { get; set; }

    public string? DefaultPaperSourceName { get; set; }

    public int? DefaultPaperSourceRawKind { get; set; }

    public IReadOnlyList<WindowsPaperTrayInfo> Trays { get; set; } = Array.Empty<WindowsPaperTrayInfo>();

    public IReadOnlyList<WindowsPaperSizeInfo> PaperSizes { get; set; } = Array.Empty<WindowsPaperSizeInfo>();

    public int QueueStatus { get; set; }

    public string? StatusText { get; set; }

    public bool IsOnline { get; set; }
}

public sealed class WindowsPaperTrayInfo
{
    public string Name { get; set; } = string.Empty;

    public int RawKind { get; set; }

    /// <summary>
    /// Holds the MapPaperSourceKind name, which occurs only once in a printer's tray list.
    /// </summary>
    public string BusinessCentralPaperSourceKind { get; set; } = "Custom";
}

public sealed class WindowsPaperSizeInfo
{
    public string Name { get; set; } = string.Empty;

    public int RawKind { get; set; }

    /// <summary>
    /// Holds the MapPaperKind name, which occurs only once in a printer's paper list.
    /// </summary>
    public string BusinessCentralPaperKind { get; set; } = "Custom";

    /// <summary>
    /// This is null when the driver returned fewer sizes than paper entries.
    /// </summary>
    public int? WidthTenthsOfMillimeter { get; set; }

    public int? HeightTenthsOfMillimeter { get; set; }
}
