using System;

namespace Datasheet
{
    public class Rij
    {
        /// <summary>
        /// De key van de rij: de naam in kleine letters
        /// </summary>
        public string Key {
            // Derived from Naam on every read and has no setter, so it always follows the current
            // Naam.
            get {
                return(Naam.ToLower());
            }
        }
        /// <summary>
        /// De naam van de rij
        /// </summary>
        public string Naam { get; set; } = "";
        /// <summary>
        /// De kleur waarin deze hele rij moet worden afgebeeld
        /// </summary>
        public string Achtergrondkleur { get; set; } = "";
    }
}
