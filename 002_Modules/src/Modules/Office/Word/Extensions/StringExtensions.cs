/*
 * Builds the field-code text a merge field starts with; a null or blank name gets a placeholder
 * name.
 */
namespace Office.Word.Extensions
{
    public static class StringExtensions
    {
        #region |  Public static methodes  |

        public static string GetMergeFieldStartString(this string? mergeFieldName)
        {
            return $" MERGEFIELD  " + (!string.IsNullOrWhiteSpace(mergeFieldName) ? mergeFieldName : "<NoNameMergeField>");
        }

        #endregion
    }
}
