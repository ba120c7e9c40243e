// Part of the stand-in of Word and Excel (see Word.cs, Excel.cs): hands their work to LibreOffice (soffice)
// and CUPS (lp). A missing file or a program that fails throws, as Office would.
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Stubs.Office
{
    /// <summary>Wat Word en Excel als programma gemeen hebben</summary>
    public class OfficeApplication
    {
        public bool Visible { get; set; }
        public string ActivePrinter { get; set; } = "";

        public void Quit()
        {
        }

        internal void OpenBestand(string file)
        {
            if (!file.Contains("://") && !File.Exists(file))
            {
                throw new COMException($"Het bestand '{file}' is niet gevonden.");
            }
            if (Visible)
            {
                LibreOffice.Open(file);
            }
        }
    }

    /// <summary>Wat een Word-document en een Excel-werkmap gemeen hebben</summary>
    public class OfficeBestand
    {
        private readonly OfficeApplication _application;
        private readonly string _file;

        internal OfficeBestand(OfficeApplication application, string file)
        {
            application.OpenBestand(file);
            _application = application;
            _file = file;
        }

        public void PrintOut()
        {
            LibreOffice.Print(_file, _application.ActivePrinter);
        }

        public void Close(bool SaveChanges)
        {
        }

        internal void Export(string destination)
        {
            LibreOffice.Export(_file, destination);
        }
    }

    internal static class LibreOffice
    {
        /// <summary>Toont het bestand: start soffice en wacht niet</summary>
        public static void Open(string file)
        {
            Process.Start("soffice", new[] { "--nologo", "--norestore", file });
        }

        /// <summary>Maakt een PDF van het bestand in de map en geeft het pad ervan</summary>
        public static string NaarPdf(string file, string map)
        {
            Start("soffice", "--headless", "--convert-to", "pdf", "--outdir", map, file);
            var pdf = Path.Combine(map, Path.GetFileNameWithoutExtension(file) + ".pdf");
            if (!File.Exists(pdf))
            {
                throw new COMException($"soffice heeft '{file}' niet naar PDF omgezet.");
            }
            return pdf;
        }

        /// <summary>Maakt een PDF van het bestand in een tijdelijke map, doet er de actie mee en ruimt de map op</summary>
        private static void MetPdf(string file, Action<string> actie)
        {
            var map = Directory.CreateTempSubdirectory("openac-pdf-").FullName;
            try
            {
                actie(NaarPdf(file, map));
            }
            finally
            {
                Directory.Delete(map, true);
            }
        }

        /// <summary>Print het bestand als PDF met CUPS; zonder printer op de standaardprinter</summary>
        public static void Print(string file, string printer)
        {
            MetPdf(file, pdf =>
            {
                if (string.IsNullOrEmpty(printer))
                {
                    Start("lp", pdf);
                }
                else
                {
                    Start("lp", "-d", printer, pdf);
                }
            });
        }

        /// <summary>Zet de PDF van het bestand op de bestemming; een http(s)-URL krijgt hem met een PUT, zoals Word over WebDAV</summary>
        public static void Export(string file, string destination)
        {
            if (destination.StartsWith("http://") || destination.StartsWith("https://"))
            {
                MetPdf(file, pdf =>
                {
                    using var client = new HttpClient();
                    var put = new HttpRequestMessage(HttpMethod.Put, destination) { Content = new ByteArrayContent(File.ReadAllBytes(pdf)) };
                    client.Send(put).EnsureSuccessStatusCode();
                });
                return;
            }
            var pdf = NaarPdf(file, Path.GetDirectoryName(Path.GetFullPath(destination)));
            if (Path.GetFullPath(pdf) != Path.GetFullPath(destination))
            {
                File.Move(pdf, destination, true);
            }
        }

        private static void Start(string program, params string[] arguments)
        {
            using var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true });
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new COMException($"{program} exit code: {process.ExitCode}");
            }
        }
    }
}
