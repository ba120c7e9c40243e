using System;

namespace Datasheet
{
    public class Kolom
    {
        /// <summary>
        /// De naam van de kolom
        /// </summary>
        public string Naam { get; set; } = "";
        /// <summary>
        /// De key van de kolom
        /// Is leeg, dan wordt de naam in kleine letters gebruikt
        /// </summary>
        private string _key = "";
        /// <summary>
        /// Returns the lowercased Naam, using the current culture, while no key is set. Assigning
        /// null or empty brings that fallback back.
        /// </summary>
        public string Key {
            get {
                if (string.IsNullOrEmpty(_key)) return Naam.ToLower();
                else return _key;
            }
            set {
                this._key = value;
            }
        }
        /// <summary>
        /// De minimale breedte van de kolom in pixels
        /// </summary>
        public int Breedte { get; set; } = 1;
        public Kolom(){}
        public Kolom(string naam) {
            this.Naam = naam;
        }
    }
}
