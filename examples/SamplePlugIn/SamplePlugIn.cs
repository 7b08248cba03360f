using BelteRix.Bridge.Core;
using Newtonsoft.Json;

namespace BelteRix.Bridge.SamplePlugIn;

/// <summary>
/// Inbound job FILE.IN: each file in the "inbox" folder of the service becomes a queue entry
/// for the FILE.OUT job, and the file moves to "inbox/done".
/// </summary>
public class FileInbound : IPlugIn
{
    public string Name => "Sample inbound: files from the inbox";
    public string JobCode => "FILE.IN";
    public string AssemblyName { get; set; }
    public string ClassName { get; set; }
    public string FileName { get; set; }
    public JobDirection Direction => JobDirection.Inbound;

    /// <summary>Returns the number of queue entries created, or -1 on failure.</summary>
    public int Process(Job job, LogEntries log, LogEntries systemLog, Client client)
    {
        string inbox = Path.Combine(AppContext.BaseDirectory, "inbox");
        Directory.CreateDirectory(Path.Combine(inbox, "done"));

        // The outbound job, and so its service, is the one Business Central holds for FILE.OUT.
        Job outbound = client.Jobs.FirstOrDefault(x => x.Code == new FileOutbound().JobCode);
        if (outbound == null)
        {
            log.AddError(405, $"Job {JobCode}: Business Central holds no job {new FileOutbound().JobCode}.");
            return -1;
        }

        int created = 0;
        foreach (string file in Directory.GetFiles(inbox))
        {
            string name = Path.GetFileName(file);
            string body = JsonConvert.SerializeObject(new
            {
                service = outbound.ServiceCode, type = "Job", code = outbound.Code, filename = name,
                dataisBase64 = true, data = Convert.ToBase64String(File.ReadAllBytes(file))
            });

            int queueID = client.CreateInboundJobQueueEntry(body, log, systemLog);
            if (queueID == 0)
                return -1;

            File.Move(file, Path.Combine(inbox, "done", name));
            log.AddInformation(404, $"Job {JobCode}: queued {name} for {outbound.Code} as Queue ID {queueID}.");
            created++;
        }

        return created;
    }

    public bool Process(Job job, Queue queueEntry, LogEntries log, LogEntries systemLog, Client client) => false;

    public void Terminate() { }
}

/// <summary>
/// Outbound job FILE.OUT: writes a queue entry's data to the "outbox" folder of the service,
/// under the entry's file name.
/// </summary>
public class FileOutbound : IPlugIn
{
    public string Name => "Sample outbound: files to the outbox";
    public string JobCode => "FILE.OUT";
    public string AssemblyName { get; set; }
    public string ClassName { get; set; }
    public string FileName { get; set; }
    public JobDirection Direction => JobDirection.Outbound;

    public bool Process(Job job, Queue queueEntry, LogEntries log, LogEntries systemLog, Client client)
    {
        string outbox = Path.Combine(AppContext.BaseDirectory, "outbox");
        Directory.CreateDirectory(outbox);

        byte[] data = queueEntry.DataIsBase64 ? Convert.FromBase64String(queueEntry.Data) : System.Text.Encoding.UTF8.GetBytes(queueEntry.Data);
        File.WriteAllBytes(Path.Combine(outbox, Path.GetFileName(queueEntry.Filename)), data);
        log.AddInformation(504, $"Job {JobCode}: wrote {queueEntry.Filename} from Queue ID {queueEntry.ID}.");
        return true;
    }

    public int Process(Job job, LogEntries log, LogEntries systemLog, Client client) => 0;

    public void Terminate() { }
}
