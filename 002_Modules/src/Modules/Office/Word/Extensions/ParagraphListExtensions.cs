/*
 * Bookmark cleanup on a list of paragraphs, returning the same list so calls chain.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word.Extensions
{
    public static class ParagraphListExtensions
    {
        #region |  Public static methodes  |

        /// <summary>
        /// Only bookmark markers that are direct children of each paragraph are removed; markers
        /// nested deeper stay.
        /// </summary>
        public static List<Paragraph> RemoveBookmarks(this List<Paragraph> paragraphs)
        {
            foreach (var p in paragraphs)
            {
                p.RemoveAllChildren<BookmarkStart>();
                p.RemoveAllChildren<BookmarkEnd>();
            }

            return paragraphs;
        }

        public static List<Paragraph> FixIds(this List<Paragraph> paragraphs)
        {
            return paragraphs;
        }

        #endregion
    }
}
