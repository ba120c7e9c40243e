/*
 * Extension methods that search under any Open XML element for merge-field codes or for the
 * paragraph holding it; a null element gives null.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word.Extensions
{
    public static class OpenXmlElementExtensions
    {
        #region |  Public static methodes  |

        public static IEnumerable<FieldCode>? GetMergeFields(this OpenXmlElement xmlElement, string? mergeFieldName = null)
        {
            if (xmlElement == null) return null;

            // A blank name returns every FieldCode; otherwise matching is by prefix, so the name
            // "Naam" also matches a field "Naam2".
            if (string.IsNullOrWhiteSpace(mergeFieldName))
                return xmlElement.Descendants<FieldCode>();
            else
                return xmlElement.Descendants<FieldCode>().Where(f => f.InnerText.StartsWith(mergeFieldName.GetMergeFieldStartString()));
        }

        public static Paragraph? GetParagraph(this OpenXmlElement xmlElement)
        {
            if (xmlElement == null) return null;

            // Tries the element itself, then its parent, then the nearest Paragraph ancestor,
            // ending in null.
            var paragraph = xmlElement is Paragraph ? (Paragraph)xmlElement :
                            xmlElement.Parent is Paragraph ? (Paragraph)xmlElement.Parent :
                            xmlElement.Ancestors<Paragraph>().FirstOrDefault();

            return paragraph;
        }

        #endregion
    }
}
