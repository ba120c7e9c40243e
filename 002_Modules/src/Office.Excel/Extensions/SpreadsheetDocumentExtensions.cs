/*
 * Replaces each worksheet cell whose text holds a <<name>> placeholder with a value from
 * mergeGlobals. It reads cell text from the shared string table or from the stored value, and it
 * does not save the document itself.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Text.RegularExpressions;

namespace Office.Excel.Extensions;

public static class SpreadsheetDocumentExtensions
{
	public static void VulBookmarksIn(this SpreadsheetDocument doc, Dictionary<string, object> mergeGlobals)
	{
		IEnumerable<Sheet> sheets = doc.WorkbookPart.Workbook.Descendants<Sheet>();
		if (sheets is null)
		{
			return;
		}

		foreach (Sheet sheet in sheets)
		{
			if (doc.WorkbookPart.GetPartById(sheet.Id) is not WorksheetPart worksheetPart)
			{
				continue;
			}
			Worksheet worksheet = worksheetPart.Worksheet;
			IEnumerable<Row> rows = worksheet.GetFirstChild<SheetData>().Elements<Row>();

			foreach (Row r in rows)
			{
				IEnumerable<Cell> cells = r.Elements<Cell>();
				foreach (Cell c in cells)
				{
					if (c is null || string.IsNullOrEmpty(c.InnerText))
					{
						continue;
					}

					string text = "";
					if (c.DataType?.Value == CellValues.SharedString)
					{
						SharedStringTablePart? stringTablePart = doc.WorkbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
						if (stringTablePart != null)
						{
							text = stringTablePart.SharedStringTable.ElementAt(int.Parse(c.InnerText)).InnerText;
						}
					}
					else
					{
						text = c.CellValue?.Text ?? "";
					}

					if (string.IsNullOrEmpty(text))
					{
						continue;
					}

					Match m = reBookmark.Match(text);
					if (m.Success)
					{
						// The lookup uses the trimmed, lower-cased name, so " Name " looks up
						// "name". The whole cell is replaced, so "Total: <<sum>>" becomes just the
						// value.
						string naam = m.Groups[2].Value.Trim().ToLower();
						if (string.IsNullOrEmpty(naam))
						{
							continue;
						}

						c.DataType = new EnumValue<CellValues>(CellValues.String);

						string s = "";
						// A name that is missing from mergeGlobals leaves the cell empty.
						if (mergeGlobals.TryGetValue(naam, out object obj))
						{
							s = $"{obj}";
						}

						c.CellValue = new CellValue(s);
					}
				}
			}
		}
	}

	/// <summary>
	/// Group 2 holds the name; because .+ is greedy, "&lt;&lt;a&gt;&gt; and &lt;&lt;b&gt;&gt;"
	/// yields "a&gt;&gt; and &lt;&lt;b".
	/// </summary>
	private static readonly Regex reBookmark = new Regex(@"(<<)(.+)(>>)");
}
