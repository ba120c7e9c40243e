/*
 * A user's printers, with lookups for the default printer and for a printer by name.
 */
using Newtonsoft.Json;

namespace OpenACInterface.Koppelingen.Types
{
    public class Printers
    {
        public string Username { get; set; } = "";
        public List<Printer> Items { get; set; } = new List<Printer>();

        /// <summary>De standaardprinter, of null</summary>
        [JsonIgnore]
        public Printer? Default
        {
            // The first printer flagged as default wins if several are; JsonIgnore keeps this
            // derived value out of the JSON.
            get { return Items.FirstOrDefault(p => p.IsDefault); }
        }

        /// <summary>De printer met die naam, of null</summary>
        public Printer? Get(string name)
        {
            // String == compares ordinally and case-sensitively.
            return Items.FirstOrDefault(p => p.Name == name);
        }
    }

    public class Printer
    {
        public string Name { get; set; } = "";
        public bool IsDefault { get; set; }
    }
}
