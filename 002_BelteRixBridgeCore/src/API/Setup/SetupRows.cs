/*
 * One setup row: bridge-wide flags and a version string, plus the arrays of services, printers and
 * jobs it holds.
 */
namespace BelteRix.Bridge.Core.API.Setup
{
    public class Value
    {
        public string odataetag { get; set; }
        public string primaryKey { get; set; }
        public bool bridgeEnabled { get; set; }
        public string mode { get; set; }
        public bool logDebugData { get; set; }
        public string bridgeVersion { get; set; }
        public Service[] services { get; set; }
        public Printer[] printers { get; set; }
        public Job[] jobs { get; set; }
    }
}
