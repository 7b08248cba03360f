/*
 * Checks printing and printer synchronisation against the CUPS queues PrintersSetup starts and the
 * shared Business Central server. Print output is read back from each queue's .prn file under
 * PrintersSetup.Folder and compared byte for byte. Spooler failures are checked through the last
 * log entry. The constructor puts Standard mode with an empty service code into the static
 * Configuration. The status update test then places printers in that service.
 */
using System.Reflection;
using BelteRix.Bridge;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace BelteRix.Tests;

[Collection("BusinessCentral")]
public class PrintingTests
{
    private readonly BusinessCentralFixture _fixture;
    private readonly LogEntries _log = new(NullLogger.Instance);

    public PrintingTests(BusinessCentralFixture fixture)
    {
        _fixture = fixture;
        Configuration.Settings = fixture.SettingsFor(BusinessCentralFixture.Standard);
        // xUnit builds a new class instance for each test, so each test starts with a fresh
        // Service and printers added in one test do not carry over.
        Configuration.Service = new Service { Code = "" };
    }

    [Fact]
    public void PrintZPL_BytesLandExactly_ADisabledQueueReportsTheSpoolerError()
    {
        // The label includes a non-ASCII letter, so the byte comparison also shows the text is
        // sent as UTF-8.
        string zpl = "^XA^FO50,50^ADN,36,20^FDBelteRix Ü^FS^XZ";
        Assert.True(new PrintZPL(_log).Print(new Printer { Name = "Zebra_ZD420" }, "label", zpl));
        Assert.Equal(System.Text.Encoding.UTF8.GetBytes(zpl), File.ReadAllBytes(PrintersSetup.Output("Zebra_ZD420")));

        // A disabled queue fails to print. The last log entry is then 318, and its decoded message
        // ends with the spooler's error data.
        Assert.False(new PrintZPL(_log).Print(new Printer { Name = "Offline_Printer" }, "label", "^XA^XZ"));
        Assert.Equal(318, _log.Last().EventId);
        Assert.EndsWith("Error Data: 21", _log.LastDecodedMessage());
    }

    [Fact]
    public void PrintSBPL_TurnsEscTagsIntoTheEscByte()
    {
        // Each literal <ESC> tag becomes the single byte 0x1B, so "<ESC>A" is written as two
        // bytes.
        Assert.True(new PrintSBPL(_log).Print(new Printer { Name = "SATO_CL4NX" }, "label", "<ESC>A<ESC>XMBelteRix<ESC>Q1<ESC>Z"));
        Assert.Equal("\u001bA\u001bXMBelteRix\u001bQ1\u001bZ", File.ReadAllText(PrintersSetup.Output("SATO_CL4NX")));
    }

    [Fact]
    public void PrintPdf_SendsThePdfAndLogsItsPageCount()
    {
        // A minimal PDF whose Pages object lists two pages with /Count 2.
        byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << /Type /Pages /Kids [2 0 R 3 0 R] /Count 2 >> endobj\n" +
            "2 0 obj << /Type /Page /Parent 1 0 R >> endobj\n3 0 obj << /Type /Page /Parent 1 0 R >> endobj\n%%EOF\n");

        // PrintPdf takes the PDF as Base64 text and sends the decoded bytes unchanged.
        Assert.True(new PrintPdf(_log).Print(new Printer { Name = "Office_Laser" }, "document", Convert.ToBase64String(pdf)));

        Assert.Equal(pdf, File.ReadAllBytes(PrintersSetup.Output("Office_Laser")));
        // The page count read from the PDF appears in a 315 entry, and 319 is the last entry
        // logged.
        Assert.Contains(_log.Logs(), e => e.EventId == 315 && e.DecodedMessage.EndsWith("pages printed: 2"));
        Assert.Equal(319, _log.Last().EventId);
    }

    [Fact]
    public void SynchronisePrinters_SendsTheQueues_KeepsBusinessCentralsSide_LeavesOutVirtualPrinters()
    {
        var client = new Client(Configuration.Settings);
        Assert.True(client.TestConnection());

        // Execute returns the queues as printers with Business Central's side kept, and .Result
        // waits for the task.
        List<Printer> printers = new SynchronisePrinters().Execute(client).Result;

        Assert.DoesNotContain(printers, p => p.Name.StartsWith("OneNote"));
        Printer zebra = printers.Single(p => p.ID == "Zebra_ZD420");
        Assert.True(zebra.Enabled);
        // Width and height are in millimetres, matching the "101 x 152 mm" paper size text.
        Assert.Equal((101, 152), (zebra.Width, zebra.Height));
        Assert.Contains(zebra.PaperSizes, s => s.Dimensions == "101 x 152 mm");
        Assert.Equal(PrinterCodebase.SBPL, printers.Single(p => p.ID == "SATO_CL4NX").Codebase);
        Printer office = printers.Single(p => p.ID == "Office_Laser");
        // Office_Laser is disabled on the server, and it stays disabled both in the returned list
        // and in the server's stored record.
        Assert.False(office.Enabled);
        Assert.Equal(PrinterCodebase.PDF, office.Codebase);
        Assert.Contains(office.PaperSizes, s => s.Code == "A4" && s.Dimensions == "210 x 297 mm");

        JObject[] held = _fixture.BC.Printers(BusinessCentralFixture.Standard).OfType<JObject>().ToArray();
        Assert.False((bool)held.Single(p => (string)p["id"] == "Office_Laser")["enabled"]);
        // The server keeps its own description, which differs from the queue id.
        Assert.Equal("Zebra ZD420", (string)held.Single(p => (string)p["id"] == "Zebra_ZD420")["description"]);
    }

    [Fact]
    public void UpdateStatuses_ReportsADisabledQueueOffline()
    {
        var client = new Client(Configuration.Settings);
        Assert.True(client.TestConnection());
        // UpdateStatuses works from the printers in the static service, so one enabled queue and
        // one disabled queue are placed there.
        Configuration.Service.Printers.AddRange(client.Printers.Where(p => p.ID is "Zebra_ZD420" or "Offline_Printer"));

        new SynchronisePrinters().UpdateStatuses(client).Wait();

        JObject[] held = _fixture.BC.Printers(BusinessCentralFixture.Standard).OfType<JObject>().ToArray();
        // The disabled queue is stored as online false with status Offline, the ready one as true
        // with Ready.
        Assert.Equal((false, "Offline"), ((bool)held.Single(p => (string)p["id"] == "Offline_Printer")["online"], (string)held.Single(p => (string)p["id"] == "Offline_Printer")["status"]));
        Assert.Equal((true, "Ready"), ((bool)held.Single(p => (string)p["id"] == "Zebra_ZD420")["online"], (string)held.Single(p => (string)p["id"] == "Zebra_ZD420")["status"]));
    }

    [Fact]
    public void Payloads_ThermalPrintersGetOneLabelTrayInMillimetres_OthersTheirPaperKinds()
    {
        // Builds payloads from the installed printers, here the CUPS queues.
        var payloads = new PrinterPayloadService().BuildPayloadsForAllInstalledPrinters();

        PrinterPayloadResult zebra = payloads.Single(p => p.PrinterName == "Zebra_ZD420");
        Assert.True(zebra.IsThermalPrinter);
        BusinessCentralPaperTray label = Assert.Single(zebra.Payload.PaperTrays);
        // A thermal printer gets one Custom tray measured in MM, 101 by 152.
        Assert.Equal(("Custom", "MM", 101, 152), (label.PaperKind, label.Units, label.Width, label.Height));
        Assert.False(zebra.Payload.Duplex);

        PrinterPayloadResult office = payloads.Single(p => p.PrinterName == "Office_Laser");
        Assert.False(office.IsThermalPrinter);
        Assert.Equal("A4", office.Payload.PaperTrays.First().PaperKind);
        // Trays named by paper kind carry no units.
        Assert.Null(office.Payload.PaperTrays.First().Units);
        Assert.Contains("\"paperTrays\"", office.PayloadJson);

        // The two-letter model keys count only at the start of a word.
        MethodInfo looksThermal = typeof(PrinterPayloadService).GetMethod("LooksLikeThermalPrinter", BindingFlags.NonPublic | BindingFlags.Static);
        // LooksLikeThermalPrinter is private and static, so it is invoked by reflection with a
        // null target. This printer name with a non-thermal driver gives false.
        Assert.False((bool)looksThermal.Invoke(null, new object[] { new WindowsPrinterInfo { PrinterName = "HongKong Office", DriverName = "HP Universal Printing PCL 6" } }));
    }
}
