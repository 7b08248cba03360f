/*
 * Turns each Windows printer into a printer payload for Business Central. It reads the printer's
 * details through WindowsPrinterInspector, pairs them with a configured profile or a derived one,
 * builds trays, and serializes the result to camel-case JSON. Thermal printers get a single tray
 * sized from the profile, from a Windows paper size or from option defaults. Other printers get
 * trays built from their Windows paper sources and sizes. Every payload passes through
 * EnsureValidPayload last, and profiles matched by name are changed in place, so those changes
 * persist across calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;

namespace BelteRix.Bridge.Core
{
    public sealed class PrinterPayloadService
    {
        private readonly List<PrinterProfile> _profiles;
        private readonly PrinterPayloadOptions _options;

        public PrinterPayloadService(
            IEnumerable<PrinterProfile>? profiles = null,
            PrinterPayloadOptions? options = null)
        {
            // Only the list is copied; the profile objects still belong to the caller, and
            // ResolveProfile writes to them.
            _profiles = profiles?.ToList() ?? new List<PrinterProfile>();
            _options = options ?? new PrinterPayloadOptions();
        }

        /// <summary>
        /// Returns one result per installed printer; failures come back as results with Error set
        /// rather than as exceptions.
        /// </summary>
        public IReadOnlyList<PrinterPayloadResult> BuildPayloadsForAllInstalledPrinters()
        {
            var results = new List<PrinterPayloadResult>();

            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                results.Add(BuildPayloadForPrinter(printerName));
            }

            return results;
        }

        /// <summary>
        /// Printers whose details can't be read are left out, so this list can be shorter than the
        /// installed list.
        /// </summary>
        public IReadOnlyList<WindowsPrinterInfo> BuildAllInstalledPrinters()
        {
            var results = new List<WindowsPrinterInfo>();

            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                try
                {
                    var printer = WindowsPrinterInspector.GetPrinterInfo(printerName);
                    results.Add(printer);
                }
                catch
                {
                    // Skip broken printers and continue.
                    continue;
                }
            }

            return results;
        }

        public PrinterPayloadResult BuildPayloadForPrinter(string printerName)
        {
            if (string.IsNullOrWhiteSpace(printerName))
            {
                throw new ArgumentException("Printer name is required.", nameof(printerName));
            }

            // Everything after the name check runs inside the try, so inspection, profile or
            // serialization errors become a result holding only PrinterName and Error. Only a null
            // or blank name throws.
            try
            {
                WindowsPrinterInfo windowsPrinter = WindowsPrinterInspector.GetPrinterInfo(printerName);
                PrinterProfile profile = ResolveProfile(windowsPrinter);

                BusinessCentralPrinterPayload payload = BuildPayload(windowsPrinter, profile);

                string payloadJson = JsonSerializer.Serialize(
                    payload,
                    JsonOptions
                );

                return new PrinterPayloadResult
                {
                    PrinterName = windowsPrinter.PrinterName,
                    DriverName = windowsPrinter.DriverName,
                    PortName = windowsPrinter.PortName,
                    IsThermalPrinter = profile.IsThermal,
                    WasProfileApplied = profile.WasExplicitlyConfigured,
                    Profile = profile,
                    WindowsPrinter = windowsPrinter,
                    Payload = payload,
                    PayloadJson = payloadJson
                };
            }
            catch (Exception ex)
            {
                return new PrinterPayloadResult
                {
                    PrinterName = printerName,
                    Error = ex.Message
                };
            }
        }

        /// <summary>
        /// A profile is matched by printer name ignoring case, and the first match wins.
        /// </summary>
        private PrinterProfile ResolveProfile(WindowsPrinterInfo printer)
        {
            PrinterProfile? profile = _profiles.FirstOrDefault(p =>
                string.Equals(p.PrinterName, printer.PrinterName, StringComparison.OrdinalIgnoreCase));

            if (profile != null)
            {
                profile.WasExplicitlyConfigured = true;

                if (string.IsNullOrWhiteSpace(profile.DriverName))
                {
                    profile.DriverName = printer.DriverName;
                }

                // IsThermal can only be raised here: a profile already set to true stays true,
                // while one set to false takes the result of the name heuristic.
                if (!profile.IsThermal)
                {
                    profile.IsThermal = LooksLikeThermalPrinter(printer);
                }

                return profile;
            }

            // With no matching profile, one is derived on each call and not stored, so
            // WasExplicitlyConfigured is false and the result's WasProfileApplied is false too.
            return new PrinterProfile
            {
                PrinterName = printer.PrinterName,
                DriverName = printer.DriverName,
                IsThermal = LooksLikeThermalPrinter(printer),
                WasExplicitlyConfigured = false
            };
        }

        /// <summary>
        /// Tries three tray strategies in order: the explicit thermal label size from the profile,
        /// then a thermal size from Windows or defaults, then the normal tray-by-paper layout.
        /// </summary>
        private BusinessCentralPrinterPayload BuildPayload(
            WindowsPrinterInfo printer,
            PrinterProfile profile)
        {
            // DefaultCopies uses the profile value when set, otherwise the option, which defaults
            // to 1.
            var payload = new BusinessCentralPrinterPayload
            {
                Version = 1,
                Description = BuildDescription(printer, profile),

                // Business Central does not want Duplex/Color on thermal printers.
                // For thermal, explicitly send false.
                // For normal printers, send only if Windows supports it.
                Duplex = profile.IsThermal
                    ? false
                    : printer.SupportsDuplex,

                Color = profile.IsThermal
                    ? false
                    : printer.SupportsColor,

                DefaultCopies = profile.DefaultCopies ?? _options.DefaultCopies
            };

            // Requires both label dimensions; a thermal profile with only a width falls through to
            // the Windows-based thermal tray.
            if (ShouldUseProfilePayload(profile))
            {
                payload.PaperTrays.Add(BuildProfileTray(profile));
                return EnsureValidPayload(payload);
            }

            if (profile.IsThermal)
            {
                BusinessCentralPaperTray thermalTray = BuildThermalTrayFromWindowsOrFallback(printer, profile);
                payload.PaperTrays.Add(thermalTray);
                return EnsureValidPayload(payload);
            }

            AddNormalWindowsPrinterTrays(payload, printer);

            return EnsureValidPayload(payload);
        }

        /// <summary>
        /// Uses the profile Description first, then "Name (Driver)" such as "Office 1 (Generic
        /// Driver)", then the bare printer name.
        /// </summary>
        private string BuildDescription(WindowsPrinterInfo printer, PrinterProfile profile)
        {
            if (!string.IsNullOrWhiteSpace(profile.Description))
            {
                return profile.Description!;
            }

            if (!string.IsNullOrWhiteSpace(printer.DriverName))
            {
                return $"{printer.PrinterName} ({printer.DriverName})";
            }

            return printer.PrinterName;
        }

        private static bool ShouldUseProfilePayload(PrinterProfile profile)
        {
            return profile.IsThermal
                && profile.LabelWidthMm.HasValue
                && profile.LabelHeightMm.HasValue;
        }

        /// <summary>
        /// Profile kinds default to "Custom" but may be set blank, so blanks are mapped back to
        /// "Custom". Sizes are sent as the profile's millimetres unchanged, and a null Landscape is
        /// dropped from the JSON.
        /// </summary>
        private static BusinessCentralPaperTray BuildProfileTray(PrinterProfile profile)
        {
            return new BusinessCentralPaperTray
            {
                PaperSourceKind = string.IsNullOrWhiteSpace(profile.PaperSourceKind)
                                          ? "Custom"
                                          : profile.PaperSourceKind,

                PaperKind = string.IsNullOrWhiteSpace(profile.PaperKind)
                                  ? "Custom"
                                  : profile.PaperKind,

                Units = "MM",
                Width = profile.LabelWidthMm!.Value,
                Height = profile.LabelHeightMm!.Value,
                Landscape = profile.Landscape
            };
        }

        private BusinessCentralPaperTray BuildThermalTrayFromWindowsOrFallback(
            WindowsPrinterInfo printer,
            PrinterProfile profile)
        {
            var paper = FindBestThermalPaperSize(printer);

            // A size with zero or negative values is treated like no size at all, and the option
            // defaults are used.
            if (paper != null
                && paper.WidthTenthsOfMillimeter > 0
                && paper.HeightTenthsOfMillimeter > 0)
            {
                // Integer division truncates, so 1016 x 1524 tenths of a millimetre becomes 101 x
                // 152 mm.
                return new BusinessCentralPaperTray
                {
                    PaperSourceKind = "Custom",
                    PaperKind = "Custom",
                    Units = "MM",

                    // Windows gives tenths of mm.
                    // Business Central here wants MM.
                    Width = paper.WidthTenthsOfMillimeter / 10,
                    Height = paper.HeightTenthsOfMillimeter / 10,

                    Landscape = profile.Landscape
                };
            }

            // With the default options this tray is 100 x 150 mm.
            return new BusinessCentralPaperTray
            {
                PaperSourceKind = "Custom",
                PaperKind = "Custom",
                Units = "MM",
                Width = _options.DefaultThermalLabelWidthMm,
                Height = _options.DefaultThermalLabelHeightMm,
                Landscape = profile.Landscape
            };
        }

        /// <summary>
        /// Looks for a size with both dimensions known, checking in order: the printer's default
        /// paper by RawKind, the first "Custom" size, then any size. Returns null if no size has
        /// both.
        /// </summary>
        private static WindowsPaperSizeInfo? FindBestThermalPaperSize(WindowsPrinterInfo printer)
        {
            if (printer.DefaultPaperSizeRawKind.HasValue)
            {
                WindowsPaperSizeInfo? byRawKind = printer.PaperSizes.FirstOrDefault(p =>
                    p.RawKind == printer.DefaultPaperSizeRawKind.Value
                    && p.WidthTenthsOfMillimeter.HasValue
                    && p.HeightTenthsOfMillimeter.HasValue);

                if (byRawKind != null)
                {
                    return byRawKind;
                }
            }

            WindowsPaperSizeInfo? customSize = printer.PaperSizes.FirstOrDefault(p =>
                string.Equals(p.BusinessCentralPaperKind, "Custom", StringComparison.OrdinalIgnoreCase)
                && p.WidthTenthsOfMillimeter.HasValue
                && p.HeightTenthsOfMillimeter.HasValue);

            if (customSize != null)
            {
                return customSize;
            }

            return printer.PaperSizes.FirstOrDefault(p =>
                p.WidthTenthsOfMillimeter.HasValue
                && p.HeightTenthsOfMillimeter.HasValue);
        }

        private void AddNormalWindowsPrinterTrays(
            BusinessCentralPrinterPayload payload,
            WindowsPrinterInfo printer)
        {
            // A printer with no trays gets one AutomaticFeed tray named "Default", so the loop
            // below always runs at least once.
            IReadOnlyList<WindowsPaperTrayInfo> trays = printer.Trays.Count > 0
                ? printer.Trays
                : new List<WindowsPaperTrayInfo>
                {
                    new WindowsPaperTrayInfo
                    {
                        Name = "Default",
                        RawKind = (int)PaperSourceKind.AutomaticFeed,
                        BusinessCentralPaperSourceKind = "AutomaticFeed"
                    }
                };

            // With no paper sizes, a single A4 entry of 2100 x 2970 tenths of a millimetre is
            // used, which keeps papers non-empty for GetDefaultPaper.
            IReadOnlyList<WindowsPaperSizeInfo> papers = printer.PaperSizes.Count > 0
                ? printer.PaperSizes
                : new List<WindowsPaperSizeInfo>
                {
                    new WindowsPaperSizeInfo
                    {
                        Name = "A4",
                        RawKind = (int)PaperKind.A4,
                        BusinessCentralPaperKind = "A4",
                        WidthTenthsOfMillimeter = 2100,
                        HeightTenthsOfMillimeter = 2970
                    }
                };

            // The default paper is chosen once before the loop and reused for every tray.
            WindowsPaperSizeInfo defaultPaper = GetDefaultPaper(printer, papers);

            foreach (WindowsPaperTrayInfo tray in trays)
            {
                // With all sizes on, each tray gets one entry per size: for example, 2 trays and 5
                // sizes with a cap of 3 give 6 entries. Otherwise each tray gets a single entry
                // with the default paper, so 3 trays give 3 entries.
                if (_options.IncludeAllPaperSizesPerTray)
                {
                    IEnumerable<WindowsPaperSizeInfo> selectedPapers = papers;

                    if (_options.MaxPaperSizesPerTray.HasValue)
                    {
                        // A cap of 0 or below yields no entries, and EnsureValidPayload then adds
                        // its single Upper/A4 tray.
                        selectedPapers = selectedPapers.Take(_options.MaxPaperSizesPerTray.Value);
                    }

                    foreach (WindowsPaperSizeInfo paper in selectedPapers)
                    {
                        payload.PaperTrays.Add(BuildNormalTray(tray, paper));
                    }

                    continue;
                }

                payload.PaperTrays.Add(BuildNormalTray(tray, defaultPaper));
            }
        }

        /// <summary>
        /// Precondition: papers is not empty. Falls back to the first size when the default RawKind
        /// is unset or not in the list.
        /// </summary>
        private static WindowsPaperSizeInfo GetDefaultPaper(
            WindowsPrinterInfo printer,
            IReadOnlyList<WindowsPaperSizeInfo> papers)
        {
            if (printer.DefaultPaperSizeRawKind.HasValue)
            {
                WindowsPaperSizeInfo? defaultPaper = papers.FirstOrDefault(p =>
                    p.RawKind == printer.DefaultPaperSizeRawKind.Value);

                if (defaultPaper != null)
                {
                    return defaultPaper;
                }
            }

            return papers[0];
        }

        private BusinessCentralPaperTray BuildNormalTray(
            WindowsPaperTrayInfo tray,
            WindowsPaperSizeInfo paper)
        {
            // Landscape is false only when IncludeLandscape is set; otherwise it is null, so the
            // serializer omits it.
            var paperTray = new BusinessCentralPaperTray
            {
                PaperSourceKind = tray.BusinessCentralPaperSourceKind,
                PaperKind = paper.BusinessCentralPaperKind,
                Landscape = _options.IncludeLandscape ? false : null
            };

            // Only "Custom" paper gets units and a size, in tenths of a millimetre as Windows
            // reports them. Named kinds such as A4 leave these null, so they are omitted from the
            // JSON.
            if (string.Equals(paper.BusinessCentralPaperKind, "Custom", StringComparison.OrdinalIgnoreCase))
            {
                paperTray.Units = "TenthsOfAMillimeter";
                paperTray.Width = paper.WidthTenthsOfMillimeter;
                paperTray.Height = paper.HeightTenthsOfMillimeter;
            }

            return paperTray;
        }

        /// <summary>
        /// Adds an Upper/A4 tray if none exist and turns blank kinds into "Custom". Custom trays
        /// without Units get "TenthsOfAMillimeter", while trays already set to "MM" keep that
        /// value.
        /// </summary>
        private static BusinessCentralPrinterPayload EnsureValidPayload(BusinessCentralPrinterPayload payload)
        {
            if (payload.PaperTrays.Count == 0)
            {
                payload.PaperTrays.Add(new BusinessCentralPaperTray
                {
                    PaperSourceKind = "Upper",
                    PaperKind = "A4"
                });
            }

            foreach (var tray in payload.PaperTrays)
            {
                if (string.IsNullOrWhiteSpace(tray.PaperSourceKind))
                {
                    tray.PaperSourceKind = "Custom";
                }

                if (string.IsNullOrWhiteSpace(tray.PaperKind))
                {
                    tray.PaperKind = "Custom";
                }

                if (string.Equals(tray.PaperKind, "Custom", StringComparison.OrdinalIgnoreCase))
                {
                    tray.Units ??= "TenthsOfAMillimeter";
                }
            }

            return payload;
        }

        private static bool LooksLikeThermalPrinter(WindowsPrinterInfo printer)
        {
            // Substring matching on upper-case text; the two-letter model keys such as "ZD" or
            // "GC" match only at the start of a word, not inside unrelated names.
            string text = $"{printer.PrinterName} {printer.DriverName}".ToUpperInvariant();

            string[] keywords =
            {
                "ZEBRA",
                "ZDESIGNER",
                "ZD",
                "ZT",
                "GK",
                "GX",
                "GC",
                "ZQ",
                "TSC",
                "SATO",
                "DATAMAX",
                "INTERMEC",
                "HONEYWELL",
                "LABEL",
                "THERMAL",
                "BARCODE"
            };

            // For example, "SHIP GX420" matches "GX" while "PAGX" does not. Longer keys need no
            // word boundary, so "THERMAL" matches inside "OFFICETHERMAL".
            return keywords.Any(k => k.Length > 2 ? text.Contains(k) : Regex.IsMatch(text, @"\b" + k));
        }

        /// <summary>
        /// Shared by all calls: output uses camel-case names such as "paperTrays" and indentation,
        /// and null properties are left out. That is how unset Units, Width, Height and Landscape
        /// disappear from the JSON.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
    }

    /// <summary>
    /// MaxPaperSizesPerTray only has effect when IncludeAllPaperSizesPerTray is true, and
    /// IncludeLandscape only affects non-thermal trays.
    /// </summary>
    public sealed class PrinterPayloadOptions
    {
        /// <summary>
        /// Used when the profile's DefaultCopies is null.
        /// </summary>
        public int DefaultCopies { get; set; } = 1;

        /// <summary>
        /// Fallback only.
        /// Used if a thermal printer has no usable Windows paper size/default paper.
        /// </summary>
        public int DefaultThermalLabelWidthMm { get; set; } = 100;

        /// <summary>
        /// Fallback only.
        /// Used if a thermal printer has no usable Windows paper size/default paper.
        /// </summary>
        public int DefaultThermalLabelHeightMm { get; set; } = 150;

        /// <summary>
        /// Adds one tray entry per paper size instead of only the default paper.
        /// </summary>
        public bool IncludeAllPaperSizesPerTray { get; set; } = false;

        /// <summary>
        /// Caps paper sizes per tray.
        /// Null means no cap.
        /// </summary>
        public int? MaxPaperSizesPerTray { get; set; } = null;

        /// <summary>
        /// Normal office printers do not really need Landscape=false.
        /// </summary>
        public bool IncludeLandscape { get; set; } = false;
    }

    /// <summary>
    /// Matched to a printer by PrinterName ignoring case. LabelWidthMm and LabelHeightMm are whole
    /// millimetres and only take effect as a pair on thermal printers.
    /// </summary>
    public sealed class PrinterProfile
    {
        public string PrinterName { get; set; } = string.Empty;
        public string? DriverName { get; set; }
        public string? Description { get; set; }
        public bool IsThermal { get; set; }
        public bool WasExplicitlyConfigured { get; set; }

        public int? Dpi { get; set; }
        public int? LabelWidthMm { get; set; }
        public int? LabelHeightMm { get; set; }
        public bool? Landscape { get; set; }

        public int? DefaultCopies { get; set; }

        /// <summary>
        /// Blank values here are turned back into "Custom" when the profile tray is built.
        /// </summary>
        public string PaperSourceKind { get; set; } = "Custom";
        public string PaperKind { get; set; } = "Custom";

        public string? MediaType { get; set; } // e.g. Label, Receipt, Sticker
        public string? Notes { get; set; }
    }

    /// <summary>
    /// On failure only PrinterName and Error are set, and Payload and PayloadJson stay null; on
    /// success Error stays null.
    /// </summary>
    public sealed class PrinterPayloadResult
    {
        public string PrinterName { get; set; } = string.Empty;
        public string? DriverName { get; set; }
        public string? PortName { get; set; }
        public bool IsThermalPrinter { get; set; }
        public bool WasProfileApplied { get; set; }
        public PrinterProfile? Profile { get; set; }
        public WindowsPrinterInfo? WindowsPrinter { get; set; }

        public BusinessCentralPrinterPayload? Payload { get; set; }
        public string? PayloadJson { get; set; }
        public string? Error { get; set; }
    }

    /// <summary>
    /// Version is always 1 from this service. PaperTrays starts empty, and EnsureValidPayload
    /// leaves it with at least one entry.
    /// </summary>
    public sealed class BusinessCentralPrinterPayload
    {
        public int Version { get; set; }
        public string? Description { get; set; }
        public bool Duplex { get; set; }
        public bool Color { get; set; }
        public int DefaultCopies { get; set; }
        public List<BusinessCentralPaperTray> PaperTrays { get; set; } = new();
    }

    /// <summary>
    /// Nullable members let a tray omit what doesn't apply. Units is "MM" for thermal trays and
    /// "TenthsOfAMillimeter" for Custom trays built from Windows sizes.
    /// </summary>
    public sealed class BusinessCentralPaperTray
    {
        public string? PaperSourceKind { get; set; }
        public string? PaperKind { get; set; }
        public string? Units { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public bool? Landscape { get; set; }
    }
}
