/*
 * Data holders for scanning: a user's scanner list, the settings for one scan, and a result that
 * carries the page as base64 text.
 */
namespace OpenACInterface.Koppelingen.Types
{
    public class Scanners
    {
        public string Username { get; set; } = "";
        public List<Scanner> Items { get; set; } = new List<Scanner>();
    }

    public class Scanner
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class ScanConfig
    {
        /// <summary>
        /// Without other input, a scan is 300 dpi from the flatbed, and Color and Duplex default to
        /// false.
        /// </summary>
        public int Resolution { get; set; } = 300;
        /// <summary>"flatbed" of "feeder"</summary>
        public string Source { get; set; } = "flatbed";
        public bool Color { get; set; }
        public bool Duplex { get; set; }
    }

    public class ScanResult
    {
        public string Username { get; set; } = "";
        /// <summary>De gescande pagina, base64</summary>
        public string Data { get; set; } = "";
    }
}
