/*
 * Manages a set of bridge service folders under a shared base directory and the Windows services
 * that run them. LoadServices finds each folder holding a securesettings.json and fills
 * SettingsList. SelectService picks one of those as the current settings and copies it into a
 * separate proposed object, which the rest of the class reads and edits. TestConfiguration and
 * LoadServiceCodeList fill the company, service code, printer and job lists through a Client, and
 * SaveService writes the proposed settings back to disk and into the current object. Log and
 * service names are always derived from the proposed settings, and the install, start and stop
 * calls use them. GetPrinterList and GetJobList gather local printers and plug-in jobs and merge
 * them with what the server holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32.TaskScheduler;
using BelteRix.Bridge.Core;
namespace BelteRix.Bridge.Manager
{
    public class MainService
    {
        /// <summary>
        /// The settings chosen by SelectService. They hold the saved values and change only when
        /// TransferProposedToCurrent copies the proposed values in.
        /// </summary>
        private Settings _currentSettings = null;
        /// <summary>
        /// Set only by GetWindowsServiceStatus, from the state of the Windows service whose name
        /// ServiceName() derives.
        /// </summary>
        private bool _serviceIsRunning = false;
        private bool _serviceIsInstalled = false;
        /// <summary>
        /// The working copy that edits, tests and name derivation act on. It stays null until a
        /// service is selected.
        /// </summary>
        private Settings _proposedSettings = null;
        /// <summary>
        /// Keyed by each service folder's full path. LoadServices clears and refills it on every
        /// call.
        /// </summary>
        private Dictionary<string, Settings> _settingsList = new Dictionary<string, Settings>();
        /// <summary>
        /// Filled from the client's Companies by TestConfiguration and cleared by SelectService.
        /// GetPrinterList passes it to the Client it builds.
        /// </summary>
        private List<KeyValuePair<string, string>> _companyList = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Filled from the client's Services by TestConfiguration and LoadServiceCodeList.
        /// LoadServiceCodeList puts a blank entry at the top.
        /// </summary>
        private List<KeyValuePair<string, string>> _serviceCodeList = new List<KeyValuePair<string, string>>();
        private List<Printer> _printers = new List<Printer>();
        private List<Job> _jobs = new List<Job>();
        public MainService()
        {
            // Status starts as an empty result. TestConfiguration and CanCheckConnectionStatus
            // later replace it or set codes on it.
            Status = new ClientResult();
        }
        public ClientResult Status { get; set; }
        public Dictionary<string, Settings> SettingsList
        {
            get
            {
                return _settingsList;
            }
        }
        public List<KeyValuePair<string, string>> CompanyList
        {
            get
            {
                return _companyList;
            }
        }
        public List<KeyValuePair<string, string>> ServiceCodeList
        {
            get
            {
                return _serviceCodeList;
            }
        }
        public List<Printer> Printers
        {
            get { return _printers; }
        }
        public List<Job> Jobs
        {
            get { return _jobs; }
        }
        /// <summary>
        /// True only when a service is selected and its DirectoryName is not empty.
        /// </summary>
        public bool SettingIsSelected
        {
            get
            {
                if (_currentSettings == null || _currentSettings.DirectoryName == null || _currentSettings.DirectoryName.Length == 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// While nothing is selected, each read returns a new, separate empty Settings. Changes
        /// made through it in that state are not kept.
        /// </summary>
        public Settings CurrentSettings
        {
            get
            {
                if (_currentSettings == null)
                    return new Settings();
                return _currentSettings;
            }
        }
        /// <summary>
        /// This behaves like CurrentSettings. With no selection, writes through this property go to
        /// a throwaway object, so LogName, ServiceName and TestConfiguration store nothing.
        /// </summary>
        public Settings ProposedSettings
        {
            get
            {
                if (_proposedSettings == null)
                    return new Settings();
                return _proposedSettings;
            }
        }
        public bool ServiceIsRunning
        {
            get
            {
                return _serviceIsRunning;
            }
        }
        public bool ServiceIsInstalled
        {
            get
            {
                return _serviceIsInstalled;
            }
        }
        /// <summary>
        /// The subfolders of the base directory are scanned one level deep. A folder counts as a
        /// service when it holds a file named securesettings.json, in any letter case. The folder
        /// that holds the running program is skipped, so the manager's own settings are never
        /// listed.
        /// </summary>
        public void LoadServices()
        {
            _settingsList.Clear();
            DirectoryInfo baseDirectory = new DirectoryInfo(Support.GetBaseDirectory());
            DirectoryInfo[] services = baseDirectory.GetDirectories();
            Security security = new Security();
            foreach (DirectoryInfo serviceDir in services)
            {
                // This compares the folder's full path plus a trailing backslash with
                // AppContext.BaseDirectory, ignoring case. AppContext.BaseDirectory ends in a
                // separator, so the trailing backslash is needed for the two to match.
                if ((serviceDir.GetFiles().Where(x => x.Name.ToLower().Equals("securesettings.json")).Count() > 0) & (serviceDir.FullName.ToLower() + "\\" != AppContext.BaseDirectory.ToLower()))
                {
                    Settings s = security.LoadSecureSettings(serviceDir.FullName);
                    // The entry is added before the blanks are filled. Because the same object is
                    // stored, the filled values still show up in SettingsList.
                    _settingsList.Add(serviceDir.FullName, s);
                    // The settings are written back only when at least one of the four names below
                    // was blank. Folders that are already complete are left untouched.
                    bool save = false;
                    if (s.FullPath == null || s.FullPath.Length == 0)
                    {
                        s.FullPath = serviceDir.FullName;
                        save = true;
                    }
                    if (s.DirectoryName == null || s.DirectoryName.Length == 0)
                    {
                        s.DirectoryName = serviceDir.Name;
                        save = true;
                    }
                    // ServiceName and LogName build names from the proposed settings, so s stands
                    // in for them while its blank names are filled.
                    Settings selected = _proposedSettings;
                    _proposedSettings = s;
                    if (s.ServiceName == null || s.ServiceName.Length == 0)
                    {
                        s.ServiceName = ServiceName();
                        save = true;
                    }
                    if (s.LogName == null || s.LogName.Length == 0)
                    {
                        s.LogName = LogName();
                        save = true;
                    }
                    // The previous selection is restored, so loading the list does not change
                    // which service is being edited.
                    _proposedSettings = selected;
                    if (save)
                    {
                        security.WriteSettings(serviceDir.FullName, s);
                    }
                }
            }
        }
        /// <summary>
        /// This copies the proposed values field by field into the existing current object, so
        /// anything that holds a reference to it sees the new values. With no proposed settings, it
        /// does nothing.
        /// </summary>
        public void TransferProposedToCurrent()
        {
            if (_proposedSettings != null)
            {
                _currentSettings.Server = _proposedSettings.Server;
                _currentSettings.TenantID = _proposedSettings.TenantID;
                _currentSettings.Environment = _proposedSettings.Environment;
                _currentSettings.TrustAllCertificates = _proposedSettings.TrustAllCertificates;
                _currentSettings.CredentialType = _proposedSettings.CredentialType;
                _currentSettings.Username = _proposedSettings.Username;
                _currentSettings.Password = _proposedSettings.Password;
                _currentSettings.Domain = _proposedSettings.Domain;
                _currentSettings.CompanyID = _proposedSettings.CompanyID;
                _currentSettings.CompanyName = _proposedSettings.CompanyName;
                _currentSettings.ServiceCode = _proposedSettings.ServiceCode;
                _currentSettings.ServiceName = _proposedSettings.ServiceName;
                _currentSettings.EnhancedMode = _proposedSettings.EnhancedMode;
                _currentSettings.LogName = _proposedSettings.LogName;
                _currentSettings.FullPath = _proposedSettings.FullPath;
                _currentSettings.DirectoryName = _proposedSettings.DirectoryName;
            }
        }
        /// <summary>
        /// A new object is made so that edits to the proposed settings leave the current ones alone
        /// until they are saved. Only the listed fields are copied, and QueueType and Direction are
        /// not among them.
        /// </summary>
        public void TransferCurrentToProposed()
        {
            _proposedSettings = new Settings();
            _proposedSettings.Server = _currentSettings.Server;
            _proposedSettings.TenantID = _currentSettings.TenantID;
            _proposedSettings.Environment = _currentSettings.Environment;
            _proposedSettings.TrustAllCertificates = _currentSettings.TrustAllCertificates;
            _proposedSettings.CredentialType = _currentSettings.CredentialType;
            _proposedSettings.Username = _currentSettings.Username;
            _proposedSettings.Password = _currentSettings.Password;
            _proposedSettings.Domain = _currentSettings.Domain;
            _proposedSettings.CompanyID = _currentSettings.CompanyID;
            _proposedSettings.CompanyName = _currentSettings.CompanyName;
            _proposedSettings.ServiceCode = _currentSettings.ServiceCode;
            _proposedSettings.ServiceName = _currentSettings.ServiceName;
            _proposedSettings.EnhancedMode = _currentSettings.EnhancedMode;
            _proposedSettings.LogName = _currentSettings.LogName;
            _proposedSettings.FullPath = _currentSettings.FullPath;
            _proposedSettings.DirectoryName = _currentSettings.DirectoryName;
        }
        /// <summary>
        /// The service name, and through it the log name, is derived again from the proposed
        /// settings just before the write. The saved file therefore matches the current
        /// environment, company and service code. The write goes to the proposed FullPath, and then
        /// the values are copied into the current settings.
        /// </summary>
        public bool SaveService()
        {
            if (_proposedSettings != null)
            {
                Security sec = new Security();
                _proposedSettings.ServiceName = ServiceName();
                sec.WriteSettings(_proposedSettings.FullPath, _proposedSettings);
                TransferProposedToCurrent();
                return true;
            }
            return false;
        }
        public bool SelectService(string name)
        {
            // Lookup is by DirectoryName and ignores case. When nothing matches, the current and
            // proposed settings stay null and the result is false.
            _currentSettings = null;
            // Every entry in SettingsList has a non-empty DirectoryName, because LoadServices
            // fills the blank ones. If two folders share a name in different letter case, the
            // first match wins.
            _currentSettings = _settingsList.Where(x => x.Value.DirectoryName.ToLower().Equals(name.ToLower())).Select(x => x.Value).FirstOrDefault();
            // Lists tied to the previous selection are emptied, so a new test is needed to fill
            // them again.
            _companyList.Clear();
            _serviceCodeList.Clear();
            _proposedSettings = null;
            if (_currentSettings != null)
                TransferCurrentToProposed();
            // This runs even when nothing matched. In that case ServiceName() works on an empty
            // settings object, gives an empty name, and both service flags become false.
            GetWindowsServiceStatus();
            return (_currentSettings != null);
        }
        /// <summary>
        /// This builds the name and stores it in ProposedSettings.LogName as a side effect. It
        /// returns that stored value. In normal mode, only Environment is used; for example,
        /// Sandbox gives BelteRixBridge-Sandbox. In enhanced mode, the company name and service
        /// code are added. Any missing part gives an empty name.
        /// </summary>
        public String LogName()
        {
            if (ProposedSettings == null)
                return string.Empty;
            if (ProposedSettings.EnhancedMode)
            {
                if (ProposedSettings.Environment == null || ProposedSettings.Environment.Length == 0 || ProposedSettings.CompanyName.Length == 0 || ProposedSettings.ServiceCode.Length == 0)
                {
                    ProposedSettings.LogName = string.Empty;
                }
                else
                {
                    ProposedSettings.LogName = $"BelteRixBridge-{ProposedSettings.Environment}-{ProposedSettings.CompanyName}-{ProposedSettings.ServiceCode}";
                }
            }
            else
            {
                if (ProposedSettings.Environment == null || ProposedSettings.Environment.Length == 0)
                {
                    ProposedSettings.LogName = string.Empty;
                }
                else
                {
                    ProposedSettings.LogName = $"BelteRixBridge-{ProposedSettings.Environment}";
                }
            }
            return ProposedSettings.LogName;
        }
        public String ServiceName()
        {
            // LogName() is called here and again below. Each call rebuilds the log name and stores
            // it in the proposed settings before the service name is derived.
            if (ProposedSettings == null || LogName() == null)
                return string.Empty;
            // ServiceName is LogName with the first "BelteRixBridge-" turned into "BelteRixBridge$",
            // so it follows the same rules; for example, a log name of BelteRixBridge-PROD-ACME-WH1
            // gives BelteRixBridge$PROD-ACME-WH1. An empty log name gives an empty service name,
            // and callers treat that as "no service".
            ProposedSettings.ServiceName = LogName().Replace("BelteRixBridge-", "BelteRixBridge$");
            return ProposedSettings.ServiceName;
        }
        public bool IsOnPremise()
        {
            // Any server address that does not start with the Business Central cloud API address
            // is treated as on-premise, a null Server too.
            if ((ProposedSettings.Server ?? string.Empty).ToLower().StartsWith("https://api.businesscentral.dynamics.com"))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// This returns false when any subfolder of the base directory already has the name,
        /// ignoring case. Folders without settings count too. For example, Warehouse is rejected if
        /// a folder named WAREHOUSE exists.
        /// </summary>
        public bool ValidateNewServiceName(string name)
        {
            DirectoryInfo baseDirectory = new DirectoryInfo(Support.GetBaseDirectory());
            DirectoryInfo[] services = baseDirectory.GetDirectories();
            foreach (DirectoryInfo serviceDir in services)
            {
                if (serviceDir.Name.ToLower() == name.ToLower())
                    return false;
            }
            return true;
        }
        /// <summary>
        /// This builds a new service folder from the files in the base directory. The runtimes tree
        /// is copied in full, then the top-level files are copied except those whose names contain
        /// "belterix bridge manager" or "vcredist", and then files that only the manager uses are
        /// removed. Any exception removes the partly built folder and returns false.
        /// </summary>
        public bool CreateNewService(string name)
        {
            try
            {
                DirectoryInfo baseDirectory = new DirectoryInfo(Support.GetBaseDirectory());
                DirectoryInfo[] services = baseDirectory.GetDirectories();
                string newServicePath = Support.GetBaseDirectory() + "\\" + name;
                System.IO.Directory.CreateDirectory(newServicePath);
                newServicePath += "\\";
                // If the base directory has no runtimes folder, CopyDirectory returns without
                // copying anything, and the new service is created without one.
                CopyDirectory(Support.GetBaseDirectory() + "\\runtimes", newServicePath + "runtimes", true);
                foreach (FileInfo file in baseDirectory.GetFiles())
                {
                    if (!file.Name.ToLower().Contains("belterix bridge manager") && !file.Name.ToLower().Contains("vcredist"))
                        System.IO.File.Copy(file.FullName, newServicePath + file.Name, true);
                }
                if (System.IO.File.Exists(newServicePath + "appsettings.Development.json"))
                    System.IO.File.Delete(newServicePath + "appsettings.Development.json");
                // Any securesettings.json copied from the base directory is dropped first. The
                // default template then becomes the new folder's settings, and the template copy
                // is deleted afterwards. If no template exists, the folder ends up without
                // securesettings.json, and LoadServices will not list it.
                if (System.IO.File.Exists(newServicePath + "securesettings.json"))
                    System.IO.File.Delete(newServicePath + "securesettings.json");
                if (System.IO.File.Exists(newServicePath + "defaultsecuresettings.json"))
                    System.IO.File.Copy(newServicePath + "defaultsecuresettings.json", newServicePath + "securesettings.json");
                if (System.IO.File.Exists(newServicePath + "Banner.jpg"))
                    System.IO.File.Delete(newServicePath + "Banner.jpg");
                if (System.IO.File.Exists(newServicePath + "defaultsecuresettings.json"))
                    System.IO.File.Delete(newServicePath + "defaultsecuresettings.json");
                if (System.IO.File.Exists(newServicePath + "EULA.rtf"))
                    System.IO.File.Delete(newServicePath + "EULA.rtf");
                if (System.IO.File.Exists(newServicePath + "DravoNor.ico"))
                    System.IO.File.Delete(newServicePath + "DravoNor.ico");
                if (System.IO.File.Exists(newServicePath + "Belterix Bridge Cleanup.exe"))
                    System.IO.File.Delete(newServicePath + "Belterix Bridge Cleanup.exe");
                return true;
            }
            catch
            {
                try
                {
                    // The half-copied folder is removed with its contents, so the name can be
                    // used again; any error from the delete is ignored.
                    System.IO.Directory.Delete(Support.GetBaseDirectory() + "\\" + name, true);
                }
                catch
                {
                }
                return false;
            }
        }
        /// <summary>
        /// This removes the current service's folder and everything in it. Any exception gives
        /// false. SettingsList is not changed here, so a new LoadServices call is needed to drop
        /// the entry.
        /// </summary>
        public bool DeleteService()
        {
            try
            {
                System.IO.Directory.Delete(_currentSettings.FullPath, true);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The printers are read by a separate program that runs as a one-off scheduled task under
        /// the SYSTEM account at the highest run level. That program leaves Printers.json in the
        /// common application data folder. This method waits for the file, turns it into Printer
        /// objects, sends them to the server, and then takes the enabled flag, description and
        /// codebase from the server's copy.
        /// </summary>
        public List<Printer> GetPrinterList()
        {
            List<Printer> printerList = new List<Printer>();
            using (TaskService ts = new TaskService())
            {
                TaskDefinition td = ts.NewTask();
                td.Principal.UserId = "SYSTEM";
                td.Principal.LogonType = TaskLogonType.ServiceAccount;
                td.Principal.RunLevel = TaskRunLevel.Highest;
                string printingExe = Path.Combine(AppContext.BaseDirectory, "BelteRix Bridge Printers.exe");
                td.Actions.Add(new ExecAction(printingExe, null, null));
                // A new GUID in the task name keeps each call's task separate, so deleting it
                // later removes only this call's task.
                string taskName = $"BelteRix Bridge Printers {Guid.NewGuid()}";
                Microsoft.Win32.TaskScheduler.Task t = ts.RootFolder.RegisterTaskDefinition(taskName, td);
                string jsonPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelteRix Bridge"), "Printers.json");
                // A file left by an earlier run is not read as this run's.
                if (File.Exists(jsonPath))
                    File.Delete(jsonPath);
                t.Run();
                // This polls every 500 ms while the task is queued or running, or has not yet
                // written the file, for at most two minutes.
                DateTime timeout = DateTime.Now.AddMinutes(2);
                while (t.State == TaskState.Queued || t.State == TaskState.Running || !File.Exists(jsonPath))
                {
                    Thread.Sleep(500);
                    t = ts.GetTask(taskName);
                    if (DateTime.Now > timeout)
                        break;
                }
                // The task is deleted whether or not the wait timed out. A missing file then gives
                // an empty list, and nothing is sent to the server.
                ts.RootFolder.DeleteTask(taskName, false);
                if (File.Exists(jsonPath) == false)
                    return printerList;
                foreach (PrinterPayloadResult printerResult in System.Text.Json.JsonSerializer.Deserialize<List<PrinterPayloadResult>>(System.IO.File.ReadAllText(jsonPath)))
                {
                    bool isThermalPrinter = printerResult.IsThermalPrinter;
                    // A driver whose name contains "sato" is always treated as SBPL (Sato), even when the
                    // payload marks it as thermal. Other thermal printers are treated as ZPL, and
                    // everything else as PDF.
                    bool isSatoPrinter = (printerResult.DriverName ?? string.Empty).ToLower().Contains("sato");
                    if (isSatoPrinter)
                        isThermalPrinter = false;
                    var printerCodebase = PrinterCodebase.PDF;
                    if (isThermalPrinter)
                        printerCodebase = PrinterCodebase.ZPL;
                    else if (isSatoPrinter)
                        printerCodebase = PrinterCodebase.SBPL;
                    // Virtual printers whose names contain any of the three listed strings, in any
                    // letter case, are left out.
                    if (!(printerResult.PrinterName.ToLower().Contains("microsoft print to pdf") | printerResult.PrinterName.ToLower().Contains("onenote") | printerResult.PrinterName.ToLower().Contains("snagit")))
                    {
                        Printer printer;
                        // In enhanced mode, the ID is prefixed with the service code. For example,
                        // code WH1 and printer Zebra give WH1-Zebra, which keeps the IDs of
                        // different services apart. Otherwise the printer name alone is the ID.
                        if (ProposedSettings.EnhancedMode)
                        {
                            printer = new Printer()
                            {
                                ID = $"{ProposedSettings.ServiceCode}-{printerResult.PrinterName}",
                                ServiceCode = ProposedSettings.ServiceCode,
                                Name = printerResult.PrinterName,
                                Description = printerResult.Payload?.Description,
                                Codebase = printerCodebase,
                                Payload = printerResult.PayloadJson
                            };
                        }
                        else
                        {
                            printer = new Printer()
                            {
                                ID = printerResult.PrinterName,
                                ServiceCode = ProposedSettings.ServiceCode,
                                Name = printerResult.PrinterName,
                                Description = printerResult.Payload?.Description,
                                Codebase = printerCodebase,
                                Payload = printerResult.PayloadJson
                            };
                        }
                        if (printerResult.Payload != null)
                        {
                            // Only the first paper tray is used. Sizes are stored in millimetres.
                            // With no unit given, the size falls back to 210 by 297, portrait.
                            var paperTray = printerResult.Payload.PaperTrays.FirstOrDefault();
                            if (paperTray != null)
                            {
                                printer.PaperSource = paperTray.PaperSourceKind;
                                printer.PaperKind = paperTray.PaperKind;
                                printer.Units = "Millimeters";
                                if (paperTray.Units == null)
                                {
                                    printer.Height = 297;
                                    printer.Width = 210;
                                    printer.Landscape = false;
                                }
                                else
                                {
                                    switch (paperTray.Units.ToLower())
                                    {
                                        case "mm":
                                            printer.Height = paperTray.Height ?? 0;
                                            printer.Width = paperTray.Width ?? 0;
                                            break;
                                        case "tenthsofamillimeter":
                                            // The size is given in tenths of a millimetre. For
                                            // example, a height of 2970 becomes 297. A null height
                                            // or width becomes 0.
                                            printer.Height = paperTray.Height / 10 ?? 0;
                                            printer.Width = paperTray.Width / 10 ?? 0;
                                            break;
                                        // Any other unit is taken as millimetres without
                                        // conversion.
                                        default:
                                            printer.Height = paperTray.Height ?? 0;
                                            printer.Width = paperTray.Width ?? 0;
                                            break;
                                    }
                                    printer.Landscape = paperTray.Landscape ?? false;
                                }
                            }
                        }
                        var printerInfo = printerResult.WindowsPrinter;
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
                        // The default paper is the entry whose Name exactly matches
                        // DefaultPaperSizeName, with case counting. With no match, or no Windows
                        // printer data, the default is an empty string.
                        var defaultPaperInfo = printerInfo?.PaperSizes
                            .Where(x => x.Name.Equals(printerInfo.DefaultPaperSizeName))
                            .FirstOrDefault();
                        if (defaultPaperInfo != null)
                        {
                            printer.DefaultPaperSize = defaultPaperInfo.BusinessCentralPaperKind;
                        }
                        else
                        {
                            printer.DefaultPaperSize = string.Empty;
                        }
                        if (printerInfo != null)
                        {
                            foreach (var paperInfo in printerResult.WindowsPrinter.PaperSizes)
                            {
                                // The sizes arrive in tenths of a millimetre and are divided by
                                // 10. For example, 2100 by 2970 gives "210 x 297 mm", with Width
                                // 210 and Height 297.
                                string paperDimensions = string.Format("{0} x {1} mm", paperInfo.WidthTenthsOfMillimeter.Value / 10, paperInfo.HeightTenthsOfMillimeter.Value / 10);
                                Printer.PaperSize ps = new Printer.PaperSize()
                                {
                                    ID = printer.ID,
                                    Code = paperInfo.BusinessCentralPaperKind,
                                    Name = paperInfo.Name,
                                    Dimensions = paperDimensions,
                                    Width = paperInfo.WidthTenthsOfMillimeter.Value / 10,
                                    Height = paperInfo.HeightTenthsOfMillimeter.Value / 10
                                };
                                printer.PaperSizes.Add(ps);
                            }
                        }
                        printerList.Add(printer);
                    }
                }
                // The local list is sent with SynchronisePrinters, and then the client's printers
                // are read again through GetPrinters(true). Their Printers list is what the loop
                // below matches against.
                Client client = new Client(ProposedSettings, CompanyList);
                client.SynchronisePrinters(printerList);
                client.GetPrinters(true);
                foreach (Printer printer in printerList)
                {
                    // IDs are compared ignoring case. For a printer the server already knows, the
                    // server's enabled flag, description and codebase replace the local ones. A
                    // printer the server does not know starts out disabled.
                    Printer existingPrinter = client.Printers.Where(x => x.ID.ToUpper().Equals(printer.ID.ToUpper())).FirstOrDefault();
                    if (existingPrinter != null)
                    {
                        printer.Enabled = existingPrinter.Enabled;
                        printer.Description = existingPrinter.Description;
                        printer.Codebase = existingPrinter.Codebase;
                    }
                    else
                        printer.Enabled = false;
                }
                // The output file is removed once it has been read, so the next call starts
                // without it.
                System.IO.File.Delete(jsonPath);
                return printerList;
            }
        }
        /// <summary>
        /// Jobs come from the plug-ins loaded for the selected folder. Only plug-ins whose
        /// Direction equals the proposed settings' Direction are kept, and TestConfiguration sets
        /// that value. The list is then synchronised with the server in the same way as printers.
        /// </summary>
        public List<Job> GetJobList()
        {
            PlugInManager plugInManager = new PlugInManager();
            plugInManager.Initialise(ProposedSettings.DirectoryName, true);
            List<Job> jobList = new List<Job>();
            foreach (IPlugIn plugin in plugInManager.PlugIns)
            {
                if (plugin.Direction == _proposedSettings.Direction)
                {
                    jobList.Add(new Job() { Code = plugin.JobCode, ServiceCode = ProposedSettings.ServiceCode, Direction = plugin.Direction, Name = plugin.Name, AssemblyName = plugin.AssemblyName, ClassName = plugin.ClassName, FileName = plugin.FileName });
                }
            }
            Client client = new Client(ProposedSettings);
            client.SynchroniseJobs(jobList);
            client.GetJobs(true);
            foreach (Job job in jobList)
            {
                // A server job matches when its Name and ServiceCode both equal the local job's,
                // ignoring case. A job with no match starts out disabled.
                Job existingJob = client.Jobs.Where(x => string.Equals(x.Name, job.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(x.ServiceCode, job.ServiceCode, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (existingJob != null)
                    job.Enabled = existingJob.Enabled;
                else
                    job.Enabled = false;
            }
            return jobList;
        }
        public Version InstalledVersion()
        {
            return typeof(Program).Assembly.GetName().Version;
        }
        /// <summary>
        /// The lists below are emptied and then refilled from the client, whether the test passes,
        /// fails or throws. The client's enhanced mode, queue type and direction are copied into
        /// the proposed settings each time. On an exception, the message goes into Status, enhanced
        /// mode is forced off, and the method returns what Status.Set gives back.
        /// </summary>
        public bool TestConfiguration()
        {
            Client client = new Client(ProposedSettings);
            try
            {
                _companyList.Clear();
                _serviceCodeList.Clear();
                _printers.Clear();
                _jobs.Clear();
                if (client.TestConnection())
                {
                    // Status is replaced by the client's result object rather than updated, so
                    // anything holding the old Status keeps the old result.
                    Status = client.Result;
                    ProposedSettings.EnhancedMode = client.EnhancedMode;
                    ProposedSettings.QueueType = client.QueueType;
                    ProposedSettings.Direction = client.Direction;
                    _companyList.AddRange(client.Companies);
                    _serviceCodeList.AddRange(client.Services);
                    // Printers and jobs are cleared above, so repeated tests do not add
                    // duplicate entries.
                    _printers.AddRange(client.Printers);
                    _jobs.AddRange(client.Jobs);
                    return true;
                }
                Status = client.Result;
                ProposedSettings.EnhancedMode = client.EnhancedMode;
                ProposedSettings.QueueType = client.QueueType;
                ProposedSettings.Direction = client.Direction;
                _companyList.AddRange(client.Companies);
                _serviceCodeList.AddRange(client.Services);
                _printers.AddRange(client.Printers);
                _jobs.AddRange(client.Jobs);
                return false;
            }
            catch (Exception ex)
            {
                Status.Message = ex.Message;
                ProposedSettings.EnhancedMode = false;
                ProposedSettings.QueueType = client.QueueType;
                ProposedSettings.Direction = client.Direction;
                _companyList.AddRange(client.Companies);
                _serviceCodeList.AddRange(client.Services);
                _printers.AddRange(client.Printers);
                _jobs.AddRange(client.Jobs);
                return Status.Set(ResultCode.Exception, false);
            }
        }
        /// <summary>
        /// The subfolder list is taken before the destination is created. If the destination lies
        /// inside the source, it is therefore not copied into itself. A missing source folder is
        /// skipped without error. CopyTo is called without overwrite, so an existing target file
        /// makes it throw.
        /// </summary>
        protected void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            var dir = new DirectoryInfo(sourceDir);
            if (!dir.Exists)
            {
                return;
            }
            DirectoryInfo[] dirs = dir.GetDirectories();
            Directory.CreateDirectory(destinationDir);
            foreach (FileInfo file in dir.GetFiles())
            {
                var targetFilePath = Path.Combine(destinationDir, file.Name);
                file.CopyTo(targetFilePath);
            }
            if (recursive)
            {
                foreach (DirectoryInfo subDir in dirs)
                {
                    var newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                    CopyDirectory(subDir.FullName, newDestinationDir, true);
                }
            }
        }
        /// <summary>
        /// The Windows service is looked up by the derived service name, ignoring case. Calling
        /// ServiceName() also rewrites the proposed LogName and ServiceName.
        /// </summary>
        public void GetWindowsServiceStatus()
        {
            if (ServiceName() == null || ServiceName().Length == 0)
            {
                _serviceIsInstalled = false;
                _serviceIsRunning = false;
                return;
            }
            ServiceController sc = ServiceController.GetServices()
                .Where(s => s.ServiceName.Equals(ServiceName(), StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
            if (sc == null)
            {
                _serviceIsInstalled = false;
                _serviceIsRunning = false;
                return;
            }
            _serviceIsInstalled = true;
            // A service that is still starting counts as running, along with one that is fully
            // running.
            _serviceIsRunning = (sc.Status == ServiceControllerStatus.Running | sc.Status == ServiceControllerStatus.StartPending);
        }
        public bool CanCheckConnectionStatus()
        {
            if (ProposedSettings == null)
            {
                return Status.Set(ResultCode.Configured, false);
            }
            // On-premise needs only a server address, while cloud needs both a tenant and an
            // environment. When neither condition holds, Status is set to NotConfigured and the result
            // is false.
            return ((IsOnPremise() & (ProposedSettings.Server != null & ProposedSettings.Server != string.Empty)) |
                (!IsOnPremise() & (ProposedSettings.TenantID != null & ProposedSettings.TenantID != string.Empty) & (ProposedSettings.Environment != null & ProposedSettings.Environment != string.Empty)) ||
                Status.Set(ResultCode.NotConfigured, false));
        }
        /// <summary>
        /// The list always begins with one blank entry, even after a failure, so a selection list
        /// built from it has an empty choice. Service codes are added only when the connection test
        /// passes.
        /// </summary>
        public bool LoadServiceCodeList()
        {
            try
            {
                _serviceCodeList.Clear();
                _serviceCodeList.Add(new KeyValuePair<string, string>("", ""));
                if (ProposedSettings == null)
                {
                    return false;
                }
                Client client = new Client(ProposedSettings);
                if (!client.TestConnection())
                {
                    return false;
                }
                _serviceCodeList.AddRange(client.Services);
                return true;
            }
            catch
            {
                _serviceCodeList.Clear();
                _serviceCodeList.Add(new KeyValuePair<string, string>("", ""));
                return false;
            }
        }
        /// <summary>
        /// In enhanced mode, the description and display name include the company and service code.
        /// For example, the display name becomes "BelteRix Bridge for PROD - ACME - WH1". The
        /// service runs "BelteRix Bridge.exe" from the service folder and is installed with the
        /// "delayed-auto" start type.
        /// </summary>
        public bool InstallService(out int exitCode, out string errorData)
        {
            string description = string.Format("Provides the connectivity to Business Central to process jobs from the BelteRix Bridge connected to {0}", ProposedSettings.Environment);
            string displayName = string.Format("BelteRix Bridge for {0}", ProposedSettings.Environment);
            string serviceBinPath = ProposedSettings.FullPath + "\\BelteRix Bridge.exe";
            if (ProposedSettings.EnhancedMode)
            {
                description = string.Format("Provides the connectivity to Business Central to process jobs from the BelteRix Bridge connected to {0}-{1}-{2}", ProposedSettings.Environment, ProposedSettings.CompanyName, ProposedSettings.ServiceCode);
                displayName = string.Format("BelteRix Bridge for {0} - {1} - {2}", ProposedSettings.Environment, ProposedSettings.CompanyName, ProposedSettings.ServiceCode);
            }
            exitCode = WindowsServiceHelper.InstallService(ServiceName(), displayName, serviceBinPath, out errorData, "delayed-auto", description, false);
            // The event source named by LogName is created in the Application log if it does not
            // exist yet. This happens whatever the install exit code was.
            if (!EventLog.SourceExists(ProposedSettings.LogName))
            {
                EventLog.CreateEventSource(ProposedSettings.LogName, "Application");
            }
            return (exitCode == 0);
        }
        public bool UninstallService(out int exitCode, out string errorData)
        {
            exitCode = WindowsServiceHelper.UninstallService(ServiceName(), out errorData);
            // An exit code of 1062 is counted as success, as well as 0.
            return ((exitCode == 0) | (exitCode == 1062));
        }
        public bool StartService(out int exitCode, out string errorData)
        {
            // The service name is quoted, so it reaches the sc command as a single argument.
            exitCode = WindowsServiceHelper.RunScCommand($"start \"{ServiceName()}\"", out errorData);
            return (exitCode == 0);
        }
        public bool StopService(out int exitCode, out string errorData)
        {
            exitCode = WindowsServiceHelper.RunScCommand($"stop \"{ServiceName()}\"", out errorData);
            return (exitCode == 0);
        }
    }
}
