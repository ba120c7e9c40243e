using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OpenACInterface.Koppelingen.Types.Protocol
{
    /// <summary>
    /// Het argument waarmee de browser de protocol handler start: een JSON-object, bv.
    /// {"Commando":"ping","DataUrl":"...","ReturnUrl":"...","User":"jan","Token":"...","Switches":["debug"]}
    /// </summary>
    public class ProtocolArgument
    {
        private static string _token = "";
        private string _extensie = "";
        private string? _filename;

        public string Commando { get; set; } = "";
        public string DataUrl { get; set; } = "";
        public string ReturnUrl { get; set; } = "";
        public string User { get; set; } = "";
        /// <summary>Printernaam of scanner-id</summary>
        public string Device { get; set; } = "";
        /// <summary>Pad van het labelsjabloon</summary>
        public string Sjabloon { get; set; } = "";
        public List<string> Switches { get; set; } = new List<string>();

        /// <summary>De meegegeven extensie, anders die van de bestandsnaam (kleine letters, zonder punt)</summary>
        public string Extensie
        {
            get
            {
                if (!string.IsNullOrEmpty(_extensie)) return _extensie;
                return Path.GetExtension(GetFilename().Split('?')[0]).TrimStart('.').ToLower();
            }
            set { _extensie = value; }
        }

        public ProtocolArgument(string text)
        {
            var json = JObject.Parse(text);
            _token = (string?)json.GetValue("Token", StringComparison.OrdinalIgnoreCase) ?? "";
            JsonConvert.PopulateObject(text, this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>Het token van het laatst ingelezen argument</summary>
        public static string Token()
        {
            return _token;
        }

        public bool HasSwitch(string name)
        {
            return Switches.Any(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
        }

        public string GetFilename()
        {
            return _filename ?? DataUrl;
        }

        /// <summary>Zet het token als eerste segment in het pad van de bestandsnaam</summary>
        public void InsertTokenIntoFilename()
        {
            var uri = new Uri(GetFilename());
            _filename = $"{uri.GetLeftPart(UriPartial.Authority)}/{_token}{uri.PathAndQuery}";
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public static class ProtocolSwitches
    {
        public const string DUMMY_PRINTEN = "dummy_printen";
        public const string DUMMY_SCANNEN = "dummy_scannen";
    }
}
