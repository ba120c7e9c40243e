namespace Datasheet
{
    /// <summary>
    /// A name/value pair; both start as an empty string, not null.
    /// </summary>
    public class DatasheetHeader
    {
        /// <summary>
        /// De naam of het label van de header
        /// </summary>
        public string Name { get; set; } = "";
        /// <summary>
        /// De waarde van de header
        /// </summary>
        public string Value { get; set; } = "";
    }
}
