/*
 * Edits a section's properties in place and returns the same object for chaining: restarting page
 * numbering and dropping the section break type.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word.Extensions
{
    public static class SectionPropertiesExtensions
    {
        #region |  Public static methodes  |

        /// <summary>
        /// An existing PageNumberType only gets its Start overwritten; otherwise a new one goes
        /// right after PaperSource, or at the end when there is none.
        /// </summary>
        public static SectionProperties AddPageNumberType(this SectionProperties sp, int start = 1)
        {
            var pgNumType = sp.Elements<PageNumberType>().FirstOrDefault();
            if (pgNumType != null)
            {
                pgNumType.Start = start;
                return sp;
            }
            pgNumType = new PageNumberType() { Start = start };

            var paperSource = sp.Elements<PaperSource>().FirstOrDefault();
            if (paperSource == null)
            {
                sp.AddChild(pgNumType);
            }
            else
            {
                sp.InsertAfter(pgNumType, paperSource);
            }

            return sp;
        }

        /// <summary>
        /// Only the first SectionType is removed; without one the section comes back unchanged.
        /// </summary>
        public static SectionProperties RemoveSectionType(this SectionProperties sp)
        {
            var sectType = sp.Elements<SectionType>().FirstOrDefault();
            if (sectType != null)
            {
                sectType.Remove();
            }

            return sp;
        }

        #endregion
    }
}
