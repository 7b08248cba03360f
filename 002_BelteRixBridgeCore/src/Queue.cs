/*
 * Holds the fields of one queue entry, including its kind, target printer, file details and
 * payload text, plus a helper that turns a job-type word into a QueueType.
 */
namespace BelteRix.Bridge.Core {
    public class Queue
    {
        public int ID { get; set; }
        public string? Service { get; set; }
        public QueueType Type { get; set; }
        public string? Code { get; set; }
        public string? Printer { get; set; }
        public string? Codebase { get; set; }
        public string? Filename { get; set; }
        public string? UserId { get; set; }

        public bool DataIsBase64 { get; set; }

        public string? Data { get; set; }

        /// <summary>
        /// Matching ignores case, and "print", any unknown word and the empty string all give
        /// Print. The method reads no instance state and does not set Type.
        /// </summary>
        public QueueType ParseJobType(string jobType)
        {
            switch (jobType.ToLower())
            {
                case "print":
                    return QueueType.Print;
                case "job":
                    return QueueType.Job;
                case "system":
                    return QueueType.System;
                default:
                    return QueueType.Print;
            }
        }
    }
}
