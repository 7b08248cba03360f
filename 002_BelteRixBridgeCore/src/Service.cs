/*
 * Describes one queue service (its code, type, direction, limits, hold flag, printers and jobs)
 * and turns text into the queue enums. The constructor creates both lists once and exposes them by
 * reference, so callers change the shared lists directly.
 */
using System.Collections.Generic;

#pragma warning disable CS8618

namespace BelteRix.Bridge.Core
{
    public class Service
    {
        private List<Printer> _printers;
        private List<Job> _jobs;

        public Service()
        {
            Code = string.Empty;  // ensure it’s never null
            _printers = new List<Printer>();
            _jobs = new List<Job>();
        }

        // Read-only access to List<Printer>
        public List<Printer> Printers { get { return _printers; } }

        // Read-only access to List<Job>
        public List<Job> Jobs { get { return _jobs; } }

        // Properties
        public string Code { get; set; }

        public string Description { get; set; }

        public QueueType Type { get; set; }

        public int MaxDataSize { get; set; }

        public int ProcessingInterval { get; set; }

        public bool Held { get; set; }

        public JobDirection Direction { get; set; }

        public QueueType ParseType(string data)
        {
            // Matching ignores case because of ToLower. Any other text, including an empty string,
            // falls back to Print, and a null argument throws.
            return data.ToLower() switch {
                "print" => QueueType.Print,
                "job" => QueueType.Job,
                _ => QueueType.Print,
            };
        }

        public JobDirection ParseDirection(string data)
        {
            // Unknown text falls back to Outbound in the same way.
            return data.ToLower() switch {
                "outbound" => JobDirection.Outbound,
                "inbound" => JobDirection.Inbound,
                _ => JobDirection.Outbound,
            };
        }
    }
}
