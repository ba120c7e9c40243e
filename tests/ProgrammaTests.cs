/*
 * Exercises the protocol argument parser and the command handler from end to end. Each handler
 * test starts the handler with an anonymous argument object. It then reads back what was posted to
 * a path under Handler.Url, the result message, or the logged error. The scanner test makes a
 * temporary scanner folder and passes it through the OPENAC_SCANNERS environment value. It stores
 * a per-device configuration before scanning again, so the order of its steps matters.
 */
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;

namespace Tests;

public class ProgrammaTests
{
    [Fact]
    public void ProtocolArgumentRegels()
    {
        // Keys are matched without regard to case: lower-case commando, upper-case DATAURL and
        // mixed-case Token all land in their properties.
        var args = new ProtocolArgument("{\"commando\":\"open\",\"DATAURL\":\"https://srv:8443/dav/Brief.DOCX?v=1\",\"Token\":\"geheim\",\"Switches\":[\"Debug\"]}");
        Assert.Equal("open", args.Commando);
        // The extension comes from the URL path in lower case, with the query ignored, so
        // Brief.DOCX?v=1 gives docx.
        Assert.Equal("docx", args.Extensie);
        // Switch lookup ignores case, so the Debug switch answers to debug.
        Assert.True(args.HasSwitch("debug"));
        Assert.False(args.HasSwitch(ProtocolSwitches.DUMMY_PRINTEN));
        // A device absent from the JSON reads as an empty string, not null.
        Assert.Equal("", args.Device);
        args.InsertTokenIntoFilename();
        // The token goes in as the first path segment after host and port, before dav, and the
        // query stays as it was.
        Assert.Equal("https://srv:8443/geheim/dav/Brief.DOCX?v=1", args.GetFilename());
        // Token is static and reads the token back after parsing, while the string form of the
        // argument leaves it out.
        Assert.Equal("geheim", ProtocolArgument.Token());
        Assert.DoesNotContain("geheim", args.ToString());
        // An explicit Extensie key wins over the extension of the data URL.
        Assert.Equal("lbx", new ProtocolArgument("{\"Extensie\":\"lbx\",\"DataUrl\":\"http://srv/a.docx\"}").Extensie);
    }

    [Fact]
    public void PingStuurtGebruikerEnVersie()
    {
        // The reply message joins the version and the Sjabloon value with " | ", and User becomes
        // the Username.
        Handler.Start(new { Commando = "ping", DataUrl = Handler.Url + "/api/ping", User = "jan", Sjabloon = "x" });
        var ping = Handler.Gepost<PingMessage>("api/ping");
        Assert.Equal("jan", ping.Username);
        Assert.Equal("v1.42 | x", ping.Message);
    }

    [Fact]
    public void PrintersMetStandaardprinter()
    {
        Handler.Start(new { Commando = "printers", DataUrl = Handler.Url + "/api/printers", User = "jan" });
        var printers = Handler.Gepost<Printers>("api/printers");
        Assert.Equal("jan", printers.Username);
        // Single also requires exactly one printer named PDF in the list.
        Assert.True(printers.Items.Single(p => p.Name == "PDF").IsDefault);
    }

    [Fact]
    public void ScannersEnScannen()
    {
        // Each subdirectory of the folder named in OPENAC_SCANNERS is a scanner, and the two
        // copies of the dummy page are its pages.
        var scanners = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(scanners, "scanner1"));
        var pagina = Path.Combine(AppContext.BaseDirectory, "Bestanden", "Scandummy", "pagina.jpg");
        File.Copy(pagina, Path.Combine(scanners, "scanner1", "1.jpg"));
        File.Copy(pagina, Path.Combine(scanners, "scanner1", "2.jpg"));
        var omgeving = new Dictionary<string, string> { ["OPENAC_SCANNERS"] = scanners };
        var scan = new { Commando = "scan", Device = "scanner1", DataUrl = Handler.Url + "/api/scannen/scan?id=7", User = "jan" };

        Handler.Start(new { Commando = "scanners", DataUrl = Handler.Url + "/api/scanners" }, omgeving);
        var gevonden = Assert.Single(Handler.Gepost<Scanners>("api/scanners").Items);
        // Id and name both equal the folder name.
        Assert.Equal(("scanner1", "scanner1"), (gevonden.Id, gevonden.Name));

        // zonder configuratie: één pagina van de glasplaat, als PNG
        Handler.Start(scan, omgeving);
        Assert.StartsWith("Er zijn 1 pagina's gescand.", Handler.Resultaat().Message);
        // The post is read back by its path, without the ?id=7 query of the data URL.
        var gescand = Handler.Gepost<ScanResult>("api/scannen/scan");
        Assert.Equal("jan", gescand.Username);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Convert.FromBase64String(gescand.Data).Take(4));

        // The configuration is keyed by the Base64 of the device name; with Source feeder both
        // files are scanned instead of one.
        Handler.Zet("api/scannen/config/" + Convert.ToBase64String("scanner1"u8.ToArray()), "{\"Source\":\"feeder\",\"Resolution\":200}");
        Handler.Start(scan, omgeving);
        Assert.StartsWith("Er zijn 2 pagina's gescand.", Handler.Resultaat().Message);

        // The dummy switch needs no device or scanner folder and posts the dummy page bytes
        // unchanged.
        Handler.Start(new { Commando = "scan", DataUrl = Handler.Url + "/api/dummy", Switches = new[] { ProtocolSwitches.DUMMY_SCANNEN } });
        Assert.Equal(File.ReadAllBytes(pagina), Convert.FromBase64String(Handler.Gepost<ScanResult>("api/dummy").Data));
    }

    [Fact]
    public void FoutenWordenGelogd()
    {
        // Start returns the logged error in Fout, both for a missing argument and for an unknown
        // command.
        Assert.Contains("Geen argument opgegeven", Handler.Start(null).Fout);
        Assert.Contains("Onbekend commando vliegen", Handler.Start(new { Commando = "vliegen" }).Fout);
        // An unknown device makes the scan fail; the same text is both logged and sent as the
        // result message.
        var fout = Handler.Start(new { Commando = "scan", Device = "bestaat-niet", DataUrl = Handler.Url + "/api/scan" }).Fout;
        Assert.Contains("Er is niets gescand.", fout);
        Assert.Equal("Er is niets gescand.", Handler.Resultaat().Message);
    }
}
