/*
 * Builds the list of local Windows printers from the installed-printer payloads, pushes it to the
 * cloud through the Client, then overlays cloud-held settings onto the list it returns. Each
 * payload is mapped to a Printer with a codebase, an ID whose form depends on enhanced mode,
 * first-tray paper settings, online state and paper sizes. A separate method polls the live status
 * of the configured printers and uploads them. That method works on Configuration.Service.Printers
 * rather than on Execute's result. Both methods rely on Program having set Configuration.Settings
 * and Configuration.Service first.
 */
using BelteRix.Bridge.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelteRix.Bridge
{
    class SynchronisePrinters
    {
        /// <summary>
        /// The body contains no await, so all the work runs synchronously before the task is
        /// returned.
        /// </summary>
        public virtual async Task<List<Printer>> Execute(Client client)
        {
            List<Printer> printers = new();

            var payloads = new PrinterPayloadService().BuildPayloadsForAllInstalledPrinters();

            foreach (PrinterPayloadResult printerResult in payloads)
            {
                bool thermal = printerResult.IsThermalPrinter;
                // The driver name marks SATO printers; these are forced to non-thermal so they
                // take the SBPL codebase rather than ZPL.
                bool isSato = (printerResult.DriverName ?? string.Empty).ToLower().Contains("sato");

                if (isSato)
                {
                    thermal = false;
                }

                // Thermal
                PrinterCodebase codeBase = PrinterCodebase.PDF;

                // Codebase selection: thermal non-SATO printers get ZPL, SATO printers get SBPL
                // (their thermal flag was cleared above), and all others keep PDF. For example, a
                // thermal payload whose driver name contains "SATO" ends with thermal false,
                // isSato true, and so SBPL.
                if (thermal)
                {
                    codeBase = PrinterCodebase.ZPL;
                }
                else if (isSato)
                {
                    codeBase = PrinterCodebase.SBPL;
                }

                // Skips any printer whose name contains one of these three strings, ignoring case.
                // The non-short-circuit | evaluates all three tests, but the result is the same as
                // with ||.
                if (!(printerResult.PrinterName.ToLower().Contains("microsoft print to pdf") | printerResult.PrinterName.ToLower().Contains("onenote") | printerResult.PrinterName.ToLower().Contains("snagit")))
                {

                    Printer printer;

                    // In enhanced mode the ID is prefixed with the service code: service "S1" and
                    // printer "Zebra" give "S1-Zebra". Otherwise the ID is just the printer name.
                    // This ID is what the cloud match further down compares against.
                    if (client.EnhancedMode)
                    {
                        printer = new Printer
                        {
                            ID = $"{Configuration.Settings.ServiceCode}-{printerResult.PrinterName}",
                            ServiceCode = Configuration.Settings.ServiceCode,
                            Name = printerResult.PrinterName,
                            Description = printerResult.Payload?.Description,
                            Codebase = codeBase,
                            Payload = printerResult.PayloadJson
                        };
                    }
                    else
                    {
                        printer = new Printer
                        {  
                            ID = printerResult.PrinterName,
                            ServiceCode = Configuration.Settings.ServiceCode,
                            Name = printerResult.PrinterName,
                            Description = printerResult.Payload?.Description,
                            Codebase = codeBase,
                            Payload = printerResult.PayloadJson
                        };
                    }


                    BusinessCentralPrinterPayload bcPayload = printerResult.Payload;
                    if (bcPayload != null)
                    {
                        // Only the first paper tray is used. With no payload or no tray,
                        // PaperSource, PaperKind, Units and the size fields are left unset.
                        BusinessCentralPaperTray tray = bcPayload.PaperTrays.FirstOrDefault();

                        if (tray != null)
                        {
                            printer.PaperSource = tray.PaperSourceKind;
                            printer.PaperKind = tray.PaperKind;

                            printer.Units = "Millimeters";

                            // A tray without units falls back to 210 x 297 mm portrait, which is
                            // A4.
                            if (tray.Units == null)
                            {
                                printer.Height = 297;
                                printer.Width = 210;
                                printer.Landscape = false;
                            }
                            else
                            {

                                // Tenths of a millimetre are divided by 10, so a height of 2970
                                // becomes 297. "mm" and any unrecognised unit string are copied
                                // as-is, and a missing height or width becomes 0. Landscape
                                // defaults to false when the tray leaves it unset.
                                switch (tray.Units.ToLower())
                                {
                                    case "mm":
                                        printer.Height = tray.Height ?? 0;
                                        printer.Width = tray.Width ?? 0;
                                        break;
                                    case "tenthsofamillimeter":
                                        printer.Height = (tray.Height ?? 0) / 10;
                                        printer.Width = (tray.Width ?? 0) / 10;
                                        break;
                                    default:
                                        printer.Height = tray.Height ?? 0;
                                        printer.Width = tray.Width ?? 0;
                                        break;
                                }

                               
                                printer.Landscape = tray.Landscape ?? false;
                            }
                        }
                    }

                    // Without Windows printer details, the printer is reported offline with status
                    // "Offline".
                    WindowsPrinterInfo printerInfo = printerResult.WindowsPrinter;

                    if (printerInfo != null)
                    {
                        printer.Online = printerInfo.IsOnline;
                        printer.Status = printerInfo.StatusText;
                    }
                    else
                    {
                        printer.Online = false;
                        printer.Status = "Offline";
                    }

                    // The default paper is matched by exact, case-sensitive name against the
                    // printer's default paper size name. No printer info or no match leaves
                    // DefaultPaperSize empty.
                    WindowsPaperSizeInfo defaultPaper = printerInfo?.PaperSizes.Where(x => x.Name.Equals(printerInfo.DefaultPaperSizeName)).FirstOrDefault();

                    if (defaultPaper != null)
                    {
                        printer.DefaultPaperSize = defaultPaper.BusinessCentralPaperKind;
                    }
                    else
                    {
                        printer.DefaultPaperSize = string.Empty;
                    }

                    // Each Windows paper size is converted from tenths of a millimetre to
                    // millimetres. For example, 2100 x 2970 becomes Width 210, Height 297 and the
                    // label "210 x 297 mm". Every entry carries the owning printer's ID, and a
                    // null printerInfo yields no sizes.
                    foreach (WindowsPaperSizeInfo size in printerInfo?.PaperSizes ?? Enumerable.Empty<WindowsPaperSizeInfo>())
                    {
                        string dimensions = $"{size.WidthTenthsOfMillimeter.Value / 10} x {size.HeightTenthsOfMillimeter.Value / 10} mm";

                        Printer.PaperSize paperSize = new Printer.PaperSize
                        {
                            ID = printer.ID,
                            Code = size.BusinessCentralPaperKind,
                            Name = size.Name,
                            Dimensions = dimensions,
                            Width = (size.WidthTenthsOfMillimeter.Value / 10),
                            Height = (size.HeightTenthsOfMillimeter.Value / 10)
                        };

                        printer.PaperSizes.Add(paperSize);
                    }

                    printers.Add(printer);

                }
            }

            // Now sync these with the cloud
            client.SynchronisePrinters(printers);

            // Then get cloud values for the printers
            client.GetPrinters(true);

            // After the upload and the cloud refresh, each local printer is matched to
            // client.Printers by ID, ignoring case through ToUpper. A match copies Enabled,
            // Description and Codebase, so the cloud codebase replaces the one detected locally. A
            // printer the cloud does not return is marked disabled.
            foreach (Printer printer in printers)
            {
                var matched = client.Printers.Where(x => x.ID.ToUpper().Equals(printer.ID.ToUpper())).FirstOrDefault();

                if (matched != null)
                {
                    printer.Enabled = matched.Enabled;
                    printer.Description = matched.Description;
                    printer.Codebase = matched.Codebase;
                } else
                {
                    printer.Enabled = false;    
                }
            }

            return printers;
        } 

        public async Task UpdateStatuses(Client client)
        {
            // Test printers are not polled, but they stay in Configuration.Service.Printers and
            // are still sent by UpdatePrinters below.
            var monitored = Configuration.Service.Printers.Where(x => x.TestPrinter.Equals(false));

            foreach (Printer prnt in monitored)
            {
                try
                {
                    // Only NotAvailable, Offline and ServerUnknown mark a printer offline. Any
                    // status not listed becomes "Unknown" but stays online. An exception while
                    // reading one printer's status marks just that printer "Unknown" and offline,
                    // and the loop moves on to the rest.
                    switch (PrintStatus.GetStatus(prnt.Name))
                    {
                        case PrintStatus.PrinterStatus.None:
                            prnt.Status = "Ready";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.DoorOpen:
                            prnt.Status = "Door Open";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Error:
                            prnt.Status = "Error";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Initializing:
                            prnt.Status = "Initialising";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.ManualFeed:
                            prnt.Status = "Manual Feed";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.NotAvailable:
                            prnt.Status = "Not Available";
                            prnt.Online = false;
                            break;
                        case PrintStatus.PrinterStatus.NoToner:
                            prnt.Status = "No Toner";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Offline:
                            prnt.Status = "Offline";
                            prnt.Online = false;
                            break;
                        case PrintStatus.PrinterStatus.OutOfMemory:
                            prnt.Status = "Out of Memory";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.OutputBinFull:
                            prnt.Status = "Output Bin Full";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.PaperJam:
                            prnt.Status = "Paper Jam";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.PaperOut:
                            prnt.Status = "Out of Paper";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.PaperProblem:
                            prnt.Status = "Paper Problem";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Paused:
                            prnt.Status = "Paused";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.PowerSave:
                            prnt.Status = "Power Save";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Printing:
                            prnt.Status = "Printing";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Processing:
                            prnt.Status = "Processing";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.ServerUnknown:
                            prnt.Status = "Unknown";
                            prnt.Online = false;
                            break;
                        case PrintStatus.PrinterStatus.TonerLow:
                            prnt.Status = "Toner Low";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.UserIntervention:
                            prnt.Status = "User Intervention";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.Waiting:
                            prnt.Status = "Waiting";
                            prnt.Online = true;
                            break;
                        case PrintStatus.PrinterStatus.WarmingUp:
                            prnt.Status = "Warming Up";
                            prnt.Online = true;
                            break;
                        default:
                            prnt.Status = "Unknown";
                            prnt.Online = true;
                            break;
                    }
                }
                catch
                {
                    prnt.Status = "Unknown";
                    prnt.Online = false;
                }
            }
        
            // Uploads the whole service printer list, including the test printers that were
            // skipped above.
            client.UpdatePrinters(Configuration.Service.Printers);
        }
    }
}
