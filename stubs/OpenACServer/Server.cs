// Stand-in of the OpenAC server, for the protocol handler to talk to on this machine.
// Start: dotnet run --project stubs/OpenACServer -- <port> <folder>; it listens on http://127.0.0.1:<port>/ only.
// GET /path answers with the file <folder>/path (404 where there is none); POST /path prints
// "POST /path <body>" on standard output, stores the body as <folder>/path and answers 200
// (500 where it cannot be stored); PUT /path stores its body as bytes (a PDF) the same way, printing
// "PUT /path (<n> bytes)".
using System.Net;
using System.Text;

namespace OpenACServer
{
    public class Server
    {
        public static void Main(string[] args)
        {
            var listener = Start(int.Parse(args[0]), args[1]);
            Console.WriteLine($"OpenAC server stand-in: {listener.Prefixes.Single()} ({Path.GetFullPath(args[1])})");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(listener.GetContext(), folder);
                    }
                    catch (Exception)
                    {
                        // een verbroken verbinding, of de server stopt
                    }
                }
            });
            return listener;
        }

        private static void Handle(HttpListenerContext context, string folder)
        {
            var path = context.Request.Url.AbsolutePath;
            var file = Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/'));
            try
            {
                if (context.Request.HttpMethod is "POST" or "PUT")
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    var tekst = context.Request.HttpMethod == "POST" ? Encoding.UTF8.GetString(body.ToArray()) : $"({body.Length} bytes)";
                    Console.WriteLine($"{context.Request.HttpMethod} {path} {tekst}");
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, body.ToArray());
                }
                else if (File.Exists(file))
                {
                    context.Response.OutputStream.Write(File.ReadAllBytes(file));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception)
            {
                // wat niet kan worden opgeslagen
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }
}
