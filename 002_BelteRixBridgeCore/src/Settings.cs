/*
 * Holds the bridge's loaded configuration: server and tenant details, credentials, company and
 * service identity, logging paths, fallback OAuth2 token state, and the queue type and direction.
 * The CS8618 warning is silenced, so a newly constructed instance has null strings until Clear
 * runs. Clear then sets every property to a known default: empty strings, false flags, OAuth2
 * credentials, a Print queue and Outbound direction. It also sets LoadedOkay to false, so a later
 * load has to mark its own success.
 */
#pragma warning disable CS8618

namespace BelteRix.Bridge.Core
{
    public class Settings
    {
        // Properties
        public bool LoadedOkay { get; set; } //internally-managed variable to indicate that we were able to load the settings file okay

        public string Server { get; set; }

        public string TenantID { get; set; }

        public string Environment { get; set; }

        public bool TrustAllCertificates { get; set; }

        public CredentialType CredentialType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public string ServiceCode { get; set; }

        public string ServiceName { get; set; }

        public bool EnhancedMode { get; set; }   //when Enhanced mode is ON, there is a seperate WORKER managing each queue

        public string LogName { get; set; }

        public string FullPath { get; set; }

        public string DirectoryName { get; set; }

        // internal items for Fallback login support
        public string OAuth2Token { get; set; }

        public DateTime OAuth2Expiry { get; set; }

        public bool Enabled { get; set; }

        public bool LogDebug { get; set; }

        public string BridgeVersion { get; set; }

        // internal items for PrintQueue and JobQueue
        public QueueType QueueType { get; set; }

        public JobDirection Direction { get; set; }

        /// <summary>
        /// Every property is assigned here, so after this call no value from earlier use remains
        /// and no string is null.
        /// </summary>
        public void Clear()
        {
            LoadedOkay = false;

            Server = string.Empty;
            TenantID = string.Empty;
            Environment = string.Empty;
            TrustAllCertificates = false;

            CredentialType = CredentialType.OAuth2;
            Username = string.Empty;
            Password = string.Empty;
            Domain = string.Empty;

            CompanyID = string.Empty;
            CompanyName = string.Empty;
            ServiceCode = string.Empty;
            ServiceName = string.Empty;

            EnhancedMode = false;

            LogName = string.Empty;
            FullPath = string.Empty;
            DirectoryName = string.Empty;

            OAuth2Token = string.Empty;
            // MinValue is earlier than any real clock time, so a cleared token compares as long
            // expired against the current time.
            OAuth2Expiry = DateTime.MinValue;

            QueueType = QueueType.Print;
            Direction = JobDirection.Outbound;

            Enabled = false;
            LogDebug = false;
            BridgeVersion = string.Empty;
        }
    }
}
