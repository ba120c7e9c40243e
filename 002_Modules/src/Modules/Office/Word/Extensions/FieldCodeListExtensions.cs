/*
 * Extension methods over Open XML field codes. WhereNameIs keeps the codes whose text starts with
 * the string GetMergeFieldStartString builds from a merge field name. ReplaceWithText swaps each
 * field in a sequence, from its begin marker to its end marker, for one plain run that keeps the
 * instruction run's formatting, so it can take WhereNameIs's result directly.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word.Extensions
{
    public static class FieldCodeListExtensions
    {
        #region |  Public static methodes  |

        public static IEnumerable<FieldCode> WhereNameIs(this IEnumerable<FieldCode> fieldCodes, string? mergeFieldName)
        {
            // Matching is by prefix of InnerText, using the culture-sensitive StartsWith(string)
            // overload.
            return fieldCodes.Where(f => f.InnerText.StartsWith(mergeFieldName.GetMergeFieldStartString()));
        }

        /// <summary>
        /// Vervangt elk mergefield (begin, instructie, resultaat en einde) door een run met de tekst
        /// </summary>
        public static void ReplaceWithText(this IEnumerable<FieldCode> fieldCodes, string? text)
        {
            // ToList takes a snapshot first, because the loop removes elements from the tree that
            // a lazy query may still be walking.
            foreach (var fieldCode in fieldCodes.ToList())
            {
                // Codes that are not directly inside a run, or whose run has no parent, are
                // skipped.
                if (fieldCode.Parent is not Run instrRun || instrRun.Parent == null)
                {
                    continue;
                }

                // Only siblings of the instruction run are searched: the nearest earlier begin and
                // the first later end. A marker found nowhere among them leaves begin or end null.
                var begin = instrRun.ElementsBefore().OfType<Run>().LastOrDefault(r => IsFieldChar(r, FieldCharValues.Begin));
                var end = instrRun.ElementsAfter().OfType<Run>().FirstOrDefault(r => IsFieldChar(r, FieldCharValues.End));

                var newRun = new Run(new Text(text ?? "") { Space = SpaceProcessingModeValues.Preserve });
                if (instrRun.RunProperties != null)
                {
                    newRun.PrependChild(instrRun.RunProperties.CloneNode(true));
                }

                // Everything from begin through end is removed, result runs included; a missing
                // marker falls back to the instruction run. For example, runs [begin, instr,
                // separate, result, end] become [newRun].
                OpenXmlElement? element = begin ?? instrRun;
                var last = end ?? instrRun;
                element.InsertBeforeSelf(newRun);
                while (element != null)
                {
                    // The next sibling must be read before Remove, since a removed element has no
                    // siblings.
                    var next = element.NextSibling();
                    element.Remove();
                    if (element == last)
                    {
                        break;
                    }
                    element = next;
                }
            }
        }

        #endregion

        private static bool IsFieldChar(Run run, FieldCharValues type)
        {
            return run.GetFirstChild<FieldChar>()?.FieldCharType?.Value == type;
        }
    }
}
