/*
 * Data holders for three external program links. Each has the path of the program to start and a
 * patient number, plus fields of its own, and every string defaults to empty rather than null.
 */
namespace OpenACInterface.Koppelingen.Types
{
    public class AudiologicxMetadata
    {
        public string ExecutableFilePath { get; set; } = "";
        public string Actie { get; set; } = "";
        public string Patientnummer { get; set; } = "";
    }

    public class DecosMetadata
    {
        public string ExecutableFilePath { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Patientnummer { get; set; } = "";
        public string AccessionNumber { get; set; } = "";
    }

    public class EasidataMetadata
    {
        public string ExecutableFilePath { get; set; } = "";
        public string Patientnummer { get; set; } = "";
        public string EasidataId { get; set; } = "";
        public string Xml { get; set; } = "";
        public string XmlPad { get; set; } = "";
    }
}
