/*
 * Decides whether a newer bridge build sits in the parent of the running directory and, if so,
 * starts the upgrader from there. Versions come from the product version of BelteRix Bridge.exe in
 * each directory, with any + suffix dropped. A version that UpgradeStateManager recorded as failed
 * is skipped. IsUpgradeAvailable must run and pass the version test before LaunchUpdater, because
 * it creates the state manager that LaunchUpdater writes to.
 */
using System.Diagnostics;

namespace BelteRix.Bridge.Core
{
    public class UpgradeCheck
    {
        private UpgradeStateManager _upgradeStateManager;

        public bool IsUpgradeAvailable(out string result)
        {
            result = string.Empty;

            // Can't upgrade if we are the current version, or greater.
            if (CurrentVersion() >= MasterVersion())
                return false;

            _upgradeStateManager = new UpgradeStateManager(CurrentDirectory());

            if (_upgradeStateManager.ShouldSkipUpgrade(MasterVersion().ToString()))
            {
                result = $"Version {MasterVersion()} previously failed.";
                return false;
            }

            return true;
        }

        public void LaunchUpdater()
        {
            // The attempt is marked InProgress before the process starts, so a run that never
            // finishes stays recorded with this version and time.
            _upgradeStateManager.Save(new UpgradeStatus
            {
                Version = MasterVersion().ToString(),
                Status = UpgradeState.InProgress,
                LastAttemptUtc = DateTime.UtcNow
            });

            // build full path
            string updaterPath = Path.Combine(MasterDirectory(), "BelteRix Bridge Upgrader.exe");

            var psi = new ProcessStartInfo
            {
                FileName = updaterPath,
                // A trailing backslash would escape the closing quote.
                Arguments = "\"" + CurrentDirectory().TrimEnd('\\') + "\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                // Start the process in the Upgrader folder
                WorkingDirectory = Path.GetDirectoryName(updaterPath)
            };

            Process.Start(psi);
        }

        public string MasterDirectory()
        {
            // For example, C:\App\Manager\ is trimmed to C:\App\Manager, and its parent C:\App is
            // returned.
            return Directory.GetParent(AppContext.BaseDirectory.TrimEnd('\\', '/')).FullName;
        }

        public Version MasterVersion()
        {
            string masterDirectory = MasterDirectory();
            string masterExePath = Path.Combine(masterDirectory, "BelteRix Bridge.exe");
            FileVersionInfo masterFileVersionInfo = FileVersionInfo.GetVersionInfo(masterExePath);
            var masterInfo = masterFileVersionInfo.ProductVersion.Split('+'); // ignore the "+githashcode" component - if it's even there
            // 1.2.3+abc splits to 1.2.3. A missing or unparseable product version throws.
            return Version.Parse(masterInfo[0]);
        }

        public string CurrentDirectory()
        {
            return AppContext.BaseDirectory;
        }

        public Version CurrentVersion()
        {
            string currentDirectory = CurrentDirectory();
            string currentExePath = Path.Combine(currentDirectory, "BelteRix Bridge.exe");
            FileVersionInfo currentFileVersionInfo = FileVersionInfo.GetVersionInfo(currentExePath);
            var info = currentFileVersionInfo.ProductVersion.Split('+'); // ignore the "+githashcode" component - if it's even there
            return Version.Parse(info[0]);
        }
    }
}
