/*
 * Declares an Excel class that holds no state and has only an empty constructor, so creating it
 * does nothing further.
 */
using Datasheet;
using OpenACInterface;
using OpenACInterface.Koppelingen;
using OpenACInterface.Koppelingen.Types;
using System.Text.Json;
using OfficeOpenXml;
using System.Reflection.Metadata.Ecma335;
using static OfficeOpenXml.ExcelErrorValue;
using OfficeOpenXml.Utils;
using DocumentFormat.OpenXml.Bibliography;

namespace Office.Excel
{
    public class MSExcel
    {
        public MSExcel()
        {
        }
    }
}
