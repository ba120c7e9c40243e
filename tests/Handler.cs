/*
 * Helpers that run the built protocol handler as a separate process, the way a browser would. The
 * handler talks to a local OpenACServer.Server on a free loopback port, which serves and stores
 * files under a temporary folder. Tests place input with Zet or Pad, run the handler with Start,
 * and read what it posted to api/result with Resultaat.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenACInterface.Koppelingen.Types;

namespace Tests;

/// <summary>
/// Start het gebouwde programma zoals de browser het doet, tegen de stand-in van de OpenAC-server
/// </summary>
public static class Handler
{
    public const string Token = "0123456789abcdef0123456789abcdef";
    /// <summary>
    /// Static initializers run in textual order, so Map exists before StartServer, which reaches it
    /// through Pad, sets Url.
    /// </summary>
    public static readonly string Map = Directory.CreateTempSubdirectory("openac-server-").FullName;
    public static readonly string Url = StartServer();

    private static string StartServer()
    {
        // Port 0 lets the OS pick a free port; the listener is stopped again so the server can
        // bind that port.
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        Directory.CreateDirectory(Pad("api"));
        OpenACServer.Server.Start(port, Map);
        return $"http://127.0.0.1:{port}";
    }

    public static string Pad(string pad)
    {
        return Path.Combine(Map, pad);
    }

    public static void Zet(string pad, string inhoud)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Pad(pad)));
        File.WriteAllText(Pad(pad), inhoud);
    }

    /// <summary>
    /// The server stores each POST body as a file at its path, so a post is read back from disk.
    /// </summary>
    public static T Gepost<T>(string pad)
    {
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(Pad(pad)));
    }

    /// <summary>Draait het programma met het argument (Token en ReturnUrl erbij, null: geen argument); geeft standaarduitvoer en -fout</summary>
    public static (string Uit, string Fout) Start(object? argument, Dictionary<string, string>? omgeving = null)
    {
        var uit = Path.GetTempFileName();
        var fout = Path.GetTempFileName();
        // uitvoer naar bestanden: een programma dat het opent (soffice) blijft draaien
        var psi = new ProcessStartInfo("sh") { ArgumentList = { "-c", "d=$1 u=$2 f=$3; shift 3; exec dotnet \"$d\" \"$@\" >\"$u\" 2>\"$f\"", "sh",
            Path.Combine(AppContext.BaseDirectory, "OpenACProtocolHandler.dll"), uit, fout } };
        if (argument != null)
        {
            var json = JObject.FromObject(argument);
            // Token is always overwritten with the fixed value, and ReturnUrl is set only when the
            // argument has none. The JSON is URL-encoded behind the openac-protocol: scheme.
            json["Token"] = Token;
            json["ReturnUrl"] ??= Url + "/api/result";
            psi.ArgumentList.Add("openac-protocol:" + WebUtility.UrlEncode(json.ToString()));
        }
        // The previous result is removed so Resultaat only sees this run's post; a run that posts
        // nothing makes Resultaat fail on the missing file.
        File.Delete(Pad("api/result"));
        foreach (var (naam, waarde) in omgeving ?? new Dictionary<string, string>())
        {
            psi.Environment[naam] = waarde;
        }
        // Blocks until the handler exits; its output is read only afterwards, from the two files.
        using (var p = Process.Start(psi))
        {
            p.WaitForExit();
        }
        return (File.ReadAllText(uit), File.ReadAllText(fout));
    }

    public static Result Resultaat()
    {
        return Gepost<Result>("api/result");
    }
}
