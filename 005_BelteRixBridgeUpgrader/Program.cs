using BelteRix.Bridge.Core;

namespace BelteRix.Bridge.Upgrader
{
    /// <summary>
    /// Launched by a service's UpgradeCheck from the install folder, with the service folder as its
    /// argument: replaces the service's program files with the install folder's and starts the
    /// service again. The outcome is left in the service's upgrade-state.json.
    /// </summary>
    public class Program
    {
        // Files a service folder never takes from the install folder (as MainService.CreateNewService).
        private static readonly string[] _keep = { "securesettings.json", "defaultsecuresettings.json", "appsettings.development.json", "upgrade-state.json", "banner.jpg", "eula.rtf", "dravonor.ico", "belterix bridge cleanup.exe" };

        public static int Main(string[] args)
        {
            string servicePath = args[0].Trim('"');
            string serviceName = new Security().LoadSecureSettings(servicePath).ServiceName;

            // The service ends itself a few seconds after launching this program; one that is still
            // running after that is stopped.
            for (int i = 0; i < 30 && IsRunning(serviceName); i++)
                Thread.Sleep(1000);
            WindowsServiceHelper.RunScCommand($"stop \"{serviceName}\"", out _);

            return Upgrade(AppContext.BaseDirectory, servicePath, serviceName) ? 0 : 1;
        }

        private static bool IsRunning(string serviceName)
        {
            return WindowsServiceHelper.RunScCommand($"query \"{serviceName}\"", out string state) == 0 && state.Contains("RUNNING");
        }

        public static bool Upgrade(string installPath, string servicePath, string serviceName)
        {
            var state = new UpgradeStateManager(servicePath);

            try
            {
                foreach (FileInfo file in new DirectoryInfo(installPath).GetFiles())
                {
                    string name = file.Name.ToLower();
                    if (!_keep.Contains(name) && !name.Contains("belterix bridge manager") && !name.Contains("vcredist"))
                        file.CopyTo(Path.Combine(servicePath, file.Name), true);
                }

                if (WindowsServiceHelper.RunScCommand($"start \"{serviceName}\"", out string errorData) != 0)
                    throw new InvalidOperationException(errorData);

                state.Clear();
                return true;
            }
            catch (Exception ex)
            {
                UpgradeStatus status = state.Load();
                status.Status = UpgradeState.Failed;
                status.AttemptCount++;
                status.LastAttemptUtc = DateTime.UtcNow;
                state.Save(status);
                Console.Error.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
