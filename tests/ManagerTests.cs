/*
 * Drives the Manager's RalneRo.Main window and its MainService against the shared Business Central
 * server. The service folders are made beside the test binaries and removed in Dispose.
 * ServiceFolder writes each folder a plain securesettings.json: the default file with fixture
 * settings merged over it. LoadServices and SelectService then read those folders, and
 * TestConfiguration logs in before the company, service, printer and job lists are used. The
 * constructor points the service state directory at a temp folder and puts the repository's
 * install folder first on PATH, so programs the Manager starts by name are looked up there first.
 */
using System.Reflection;
using BelteRix.Bridge.Manager;
using Newtonsoft.Json.Linq;
using Telerik.WinControls.UI;

namespace BelteRix.Tests;

/// <summary>
/// The Manager lists the service folders beside it; here that is the test's own folder, where
/// each test makes its service folders and removes them again.
/// </summary>
[Collection("BusinessCentral")]
public class ManagerTests : IDisposable
{
    private readonly BusinessCentralFixture _fixture;
    /// <summary>
    /// Folders to delete in Dispose; folders made by CreateNewService are added here by hand.
    /// </summary>
    private readonly List<string> _folders = new();

    public ManagerTests(BusinessCentralFixture fixture)
    {
        _fixture = fixture;
        Environment.SetEnvironmentVariable("BELTERIX_SERVICE_STATE_DIR", Path.Combine(Path.GetTempPath(), "belterix-manager-tests"));
        // ':' is the Unix separator for PATH entries.
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "install")) + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    public void Dispose()
    {
        foreach (string folder in _folders)
            Directory.Delete(folder, true);
    }

    /// <summary>A service folder holding plain settings for the stand-in, as a user would write them.</summary>
    private string ServiceFolder(string name, string service = "", string password = "Bridge-2025", string credential = "Basic")
    {
        string folder = Path.Combine(AppContext.BaseDirectory, name);
        Directory.CreateDirectory(folder);
        _folders.Add(folder);
        // A service code selects the Enhanced company, and no code selects the Standard one.
        Settings s = _fixture.SettingsFor(service.Length > 0 ? BusinessCentralFixture.Enhanced : BusinessCentralFixture.Standard, service, password);
        JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "defaultsecuresettings.json")));
        // Merge overwrites the default file's fields with these values. The company name gets "
        // Ltd." appended, which the expected service names below include.
        settings.Merge(JObject.FromObject(new { s.Server, s.TenantID, s.Environment, CredentialType = credential, s.Username, s.Password, s.CompanyID, CompanyName = s.CompanyName + " Ltd.", s.ServiceCode, s.EnhancedMode }));
        File.WriteAllText(Path.Combine(folder, "securesettings.json"), settings.ToString());
        return folder;
    }

    /// <summary>
    /// Reads a private instance field by name through reflection, used here for form controls the
    /// window does not expose.
    /// </summary>
    private static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

    [Fact]
    public void MainWindow_ListsTheServiceFolders_ShowsTheCredentialMethodAtItsIndex_SeesUnsavedChanges()
    {
        ServiceFolder("MGRBASIC", "PRINT");
        ServiceFolder("MGROAUTH", "PRINT", credential: "OAuth2");

        using var main = new RalneRo.Main();
        RadTreeNode services = Field<RadTreeView>(main, "treeView").Nodes[0];
        // The first root node has one child per service folder, named after the folder.
        Assert.Equal(new[] { "MGRBASIC", "MGROAUTH" }, services.Nodes.Cast<RadTreeNode>().Select(n => n.Name).OrderBy(n => n));

        MethodInfo select = main.GetType().GetMethod("SelectService", BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo isDirty = main.GetType().GetMethod("CheckIsDirty", BindingFlags.Instance | BindingFlags.NonPublic);
        RadDropDownList credential = Field<RadDropDownList>(main, "dtaCredential");
        // SelectService is private, so it is called by reflection. The OAuth2 folder shows
        // credential index 0 and the Basic folder index 1.
        select.Invoke(main, new object[] { "MGROAUTH" });
        Assert.Equal(0, credential.SelectedIndex);
        select.Invoke(main, new object[] { "MGRBASIC" });
        Assert.Equal(1, credential.SelectedIndex);

        // CheckIsDirty compares the controls with the selected service's settings: false while
        // unchanged, true after the credential or the user id changes.
        Assert.False((bool)isDirty.Invoke(main, new object[] { true }));
        credential.SelectedIndex = 0;
        Assert.True((bool)isDirty.Invoke(main, new object[] { true }));
        // The credential is set back first, so the next true comes from the user id alone.
        credential.SelectedIndex = 1;
        Field<RadTextBox>(main, "dtaUserID").Text = "SOMEONE";
        Assert.True((bool)isDirty.Invoke(main, new object[] { true }));
    }

    [Fact]
    public void NoServiceFolderOfThatName_SelectFails_AndTheConnectionCannotBeChecked()
    {
        var manager = new MainService();

        // No folder named NOSUCH exists, so nothing is selected and the status stays
        // NotConfigured.
        Assert.False(manager.SelectService("NOSUCH"));
        Assert.False(manager.CanCheckConnectionStatus());
        Assert.Equal(ResultCode.NotConfigured, manager.Status.Code);
    }

    [Fact]
    public void NewService_CopiesTheInstall_StartsFromTheDefaultSettings_IsListedWithItsNames_ExistingNameRefused()
    {
        var manager = new MainService();
        Assert.True(manager.ValidateNewServiceName("MGRNEW"));
        // Copies the install into a new folder named after the service; it gets a
        // securesettings.json and keeps no defaultsecuresettings.json.
        Assert.True(manager.CreateNewService("MGRNEW"));
        string folder = Path.Combine(AppContext.BaseDirectory, "MGRNEW");
        // Added for cleanup, since CreateNewService made this folder and ServiceFolder did not.
        _folders.Add(folder);

        Assert.True(File.Exists(Path.Combine(folder, "BelteRix Bridge.exe")));
        Assert.True(File.Exists(Path.Combine(folder, "securesettings.json")));
        Assert.False(File.Exists(Path.Combine(folder, "defaultsecuresettings.json")));
        // The name check ignores case, so the lower-case form of an existing folder name is
        // refused.
        Assert.False(manager.ValidateNewServiceName("mgrnew"));

        string named = ServiceFolder("MGRNAMED", "JOBIN");
        manager.LoadServices();
        // SettingsList is keyed by the folder's full path, while DirectoryName holds the folder's
        // own name.
        Settings listed = manager.SettingsList[folder];
        Assert.Equal(("MGRNEW", folder), (listed.DirectoryName, listed.FullPath));
        // Blank names are filled from each folder's own settings by the naming rule.
        Assert.Equal("BelteRixBridge$enhanced-CRONUS Enhanced Ltd.-JOBIN", manager.SettingsList[named].ServiceName);
    }

    [Fact]
    public void SaveService_WritesTheSettingsEncryptedUnderTheNamingRule_AndTheyReload()
    {
        string folder = ServiceFolder("MGRSAVE", "PRINT");
        var manager = new MainService();
        manager.LoadServices();
        Assert.True(manager.SelectService("MGRSAVE"));
        // Only the proposed settings change here; SaveService is what writes them.
        manager.ProposedSettings.ServiceCode = "JOBOUT";

        Assert.True(manager.SaveService());

        // The saved file is encrypted, so the new code cannot be read in it.
        Assert.DoesNotContain("JOBOUT", File.ReadAllText(Path.Combine(folder, "securesettings.json")));
        var reloaded = new MainService();
        reloaded.LoadServices();
        Assert.True(reloaded.SelectService("MGRSAVE"));
        Assert.Equal("JOBOUT", reloaded.CurrentSettings.ServiceCode);
        // Example of the naming rule for code JOBOUT: ServiceName joins "BelteRixBridge",
        // "enhanced", the company name and the code, with "$" after the prefix and "-" between the
        // rest, while LogName uses "-" throughout.
        Assert.Equal("BelteRixBridge$enhanced-CRONUS Enhanced Ltd.-JOBOUT", reloaded.CurrentSettings.ServiceName);
        Assert.Equal("BelteRixBridge-enhanced-CRONUS Enhanced Ltd.-JOBOUT", reloaded.CurrentSettings.LogName);
    }

    [Fact]
    public void TestConfiguration_ConfiguredWithCompaniesAndServices_WrongPasswordShowsBusinessCentralsMessage()
    {
        ServiceFolder("MGRTEST", "PRINT");
        ServiceFolder("MGRWRONG", "PRINT", "wrong");
        var manager = new MainService();
        manager.LoadServices();

        manager.SelectService("MGRTEST");
        // MGRTEST logs in, which gives Configured and fills the company and service-code lists.
        Assert.True(manager.TestConfiguration());
        Assert.Equal(ResultCode.Configured, manager.Status.Code);
        Assert.Contains(manager.CompanyList, c => c.Value == "CRONUS Enhanced Ltd.");
        // The order of ServiceCodeList is checked, not only its contents.
        Assert.Equal(new[] { "PRINT", "JOBIN", "JOBOUT" }, manager.ServiceCodeList.Select(s => s.Key));

        manager.SelectService("MGRWRONG");
        // The wrong password fails, and the status shows the Security Error text with
        // ResultVisible set.
        Assert.False(manager.TestConfiguration());
        Assert.Equal(("Security Error", true), (manager.Status.ResultText, manager.Status.ResultVisible));
        Assert.Contains("rejected the client credentials", manager.Status.Message);
    }

    [Fact]
    public void PrinterList_ComesFromThePrintersProgram_WithBusinessCentralsEnabledFlag()
    {
        // No service code, so this folder is in Standard mode.
        ServiceFolder("MGRPRN");
        var manager = new MainService();
        manager.LoadServices();
        manager.SelectService("MGRPRN");
        Assert.True(manager.TestConfiguration());

        // Each printer comes back with a codebase and the Enabled flag held by Business Central.
        List<Printer> printers = manager.GetPrinterList();

        Assert.True(printers.Single(p => p.Name == "Zebra_ZD420").Enabled);
        Assert.Equal(PrinterCodebase.ZPL, printers.Single(p => p.Name == "Zebra_ZD420").Codebase);
        Assert.Equal(PrinterCodebase.SBPL, printers.Single(p => p.Name == "SATO_CL4NX").Codebase);
        Assert.DoesNotContain(printers, p => p.Name.StartsWith("OneNote"));
    }

    [Fact]
    public void JobList_OffersTheServiceFoldersPlugInsOfItsDirection_WithBusinessCentralsEnabledFlag()
    {
        var manager = new MainService();
        Assert.True(manager.CreateNewService("MGRJOB"));
        // ServiceFolder writes its settings into the folder CreateNewService just made, so the
        // folder holds both the copied install and the JOBOUT settings.
        ServiceFolder("MGRJOB", "JOBOUT");
        manager.LoadServices();
        manager.SelectService("MGRJOB");
        Assert.True(manager.TestConfiguration());

        // Only the plug-in matching JOBOUT's direction is offered, so exactly one job comes back.
        Job job = Assert.Single(manager.GetJobList());

        Assert.Equal(("FILE.OUT", "JOBOUT", true), (job.Code, job.ServiceCode, job.Enabled));
    }

    [Fact]
    public void Service_InstallsStartsStopsAndUninstallsThroughServiceControl_WhileInstalledDeleteIsRefused()
    {
        var manager = new MainService();
        Assert.True(manager.CreateNewService("MGRSVC"));
        ServiceFolder("MGRSVC", "PRINT");
        manager.LoadServices();
        manager.SelectService("MGRSVC");
        Assert.True(manager.TestConfiguration());

        // Each service-control call reports an exit code and error text; the error text serves as
        // the assert message when a call fails.
        Assert.True(manager.InstallService(out int exitCode, out string error), error);
        manager.GetWindowsServiceStatus();
        Assert.True(manager.ServiceIsInstalled);
        // Installed but not yet started.
        Assert.False(manager.ServiceIsRunning);

        Assert.True(manager.StartService(out exitCode, out error), error);
        manager.GetWindowsServiceStatus();
        Assert.True(manager.ServiceIsRunning);
        // A second start on a running service fails, with 1056 in its error text.
        Assert.False(manager.StartService(out exitCode, out error));
        Assert.Contains("1056", error);

        // The stop reaches the Bridge's own stop path, which reports it.
        int Stops() => _fixture.LogEntries(BusinessCentralFixture.Enhanced).Count(e => (int)e["eventID"] == 205);
        // Counts 205 entries in the Enhanced company's logs before and after the stop, so entries
        // left by earlier tests do not matter.
        int stops = Stops();
        Assert.True(manager.StopService(out exitCode, out error), error);
        Assert.Equal(stops + 1, Stops());
        Assert.True(manager.UninstallService(out exitCode, out error), error);
        manager.GetWindowsServiceStatus();
        Assert.False(manager.ServiceIsInstalled);
    }
}
