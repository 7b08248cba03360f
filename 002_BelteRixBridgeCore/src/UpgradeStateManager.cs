namespace BelteRix.Bridge.Core
{
    using System;
    using System.IO;
    /// <summary>
    /// Keeps one upgrade-state.json in the service folder recording the last upgrade attempt.
    /// </summary>
    public class UpgradeStateManager
    {
        private string _servicePath;

        public UpgradeStateManager(string servicePath)
        {
            _servicePath = servicePath;
        }

        // used at startup to determine if we should prevent retrying a failed upgrade version
        public bool ShouldSkipUpgrade(string availableVersion)
        {
            // A missing, unreadable or malformed state file loads as a default status, so only a
            // recorded failure for the same version skips the upgrade.
            UpgradeStatus upgrade = Load();

            // Version text is compared ignoring case, so "V1.2" and "v1.2" count as the same
            // failed version.
            return upgrade.Status == UpgradeState.Failed &&
                string.Equals(upgrade.Version, availableVersion, StringComparison.OrdinalIgnoreCase);
        }

        // used at startup to load upgrade state information (if any)
        public UpgradeStatus Load()
        {
            try
            {
                var path = Path.Combine(_servicePath, "upgrade-state.json");

                if (!File.Exists(path))
                    return new UpgradeStatus();

                var json = File.ReadAllText(path);
                // The string enum converter matches Save, which writes the state as a name like
                // "Failed" rather than a number.
                var options = new System.Text.Json.JsonSerializerOptions();

                options.Converters.Add(
                    new System.Text.Json.Serialization.JsonStringEnumConverter()
                );

                return System.Text.Json.JsonSerializer.Deserialize<UpgradeStatus>(json, options)
                    ?? new UpgradeStatus();
            }
            catch
            {
                return new UpgradeStatus();
            }
        }

        // used at start of upgrade to write a singular upgrade state for monitoring
        public void Save(UpgradeStatus status)
        {
            var json = System.Text.Json.JsonSerializer.Serialize(
                status,
                new System.Text.Json.JsonSerializerOptions
                {
                    WriteIndented = true,
                    Converters = {
                        new System.Text.Json.Serialization.JsonStringEnumConverter()
                    }
                }
            );

            // Deleting first leaves only one state record in the file, as the monitoring expects.
            Clear();
            File.WriteAllText(Path.Combine(_servicePath, "upgrade-state.json"), json);
        }

        // used at end of upgrade to clean up upgrade state file
        public void Clear()
        {
            var path = Path.Combine(_servicePath, "upgrade-state.json");

            if (File.Exists(path))
                File.Delete(path);
        }
    }

    // upgrade status data model for serialization and deserialization
    public class UpgradeStatus
    {
        public string Version { get; set; }

        public UpgradeState Status { get; set; }

        public int AttemptCount { get; set; }

        public DateTime? LastAttemptUtc { get; set; }
    }
}
