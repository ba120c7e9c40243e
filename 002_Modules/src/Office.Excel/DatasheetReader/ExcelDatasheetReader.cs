/*
 * Reads each worksheet of an .xlsx stream into a Datasheet, with row 1 as column headers and the
 * rows below it as data. Read walks the workbook's sheets in order. It uses GetCellValue to
 * resolve each cell by its A1-style address and records which column letter belongs to each
 * header, so data rows can be fetched header by header. Sheets with no worksheet part or no first
 * header are left out of the result.
 */
using Datasheet;
using Datasheet.Readers;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;

namespace Office.Excel.DatasheetReader
{
    public class ExcelDatasheetReader : IDatasheetReader
	{
		/// <summary>
		/// Returns the text of the cell at an address such as "B3", or "" when the cell is absent
		/// or empty, and scans all cells of the sheet on each call. A shared-string cell holds an
		/// index into the workbook's shared string table, which is parsed and looked up. Any other
		/// cell returns its stored value.
		/// </summary>
		private static string GetCellValue(WorkbookPart workbookPart, WorksheetPart worksheetPart, string adres)
		{
			var returnValue = "";

			Cell theCell = worksheetPart.Worksheet.Descendants<Cell>().Where(c => c.CellReference == adres).FirstOrDefault();
            
			if (theCell == null || string.IsNullOrEmpty(theCell.InnerText))
			{
				return returnValue;
			}

			if (theCell.DataType?.Value == CellValues.SharedString)
			{
				SharedStringTablePart? stringTablePart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
				if (stringTablePart != null)
				{
					returnValue = stringTablePart.SharedStringTable.ElementAt(int.Parse(theCell.InnerText)).InnerText;
				}
			}
			else
			{
				returnValue = theCell.CellValue?.Text ?? "";
			}

			return returnValue;
		}

		public IEnumerable<Datasheet.Datasheet> Read(Stream stream)
		{
			var sheets = new List<Datasheet.Datasheet>();

			var asEditable = false;
			using (var doc = SpreadsheetDocument.Open(stream, asEditable))
			{
				var workbookPart = doc.WorkbookPart;
				var workbook = workbookPart.Workbook;

                var readSheets = workbook.Sheets.Cast<Sheet>().ToList();

				foreach (var sheet in readSheets)
				{
					var nieuwSheet = new Datasheet.Datasheet(sheet.Name.Value);

					if (workbookPart.GetPartById(sheet.Id) is not WorksheetPart worksheetPart)
					{
						continue;
					}

					var headers = new List<string>();

					//deze tabel zorgt voor A, B, C,. AA, AB, AC, AD, AE, … tot ZZ.
					//https://stackoverflow.com/questions/14668895/how-to-create-an-alphabet-list-in-c-sharp
					var theAlphabetLetter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
					// Adding the prefix "" before A to Z gives the addresses A to Z, then AA to
					// AZ, and so on up to ZZ, which is 702 columns; the scan stops at the first
					// empty header in row 1.
					var alphabeticList = theAlphabetLetter.Select(letter => $"{letter}").ToList();
					alphabeticList.Insert(0, "");
					var adresHeader = new Dictionary<string, string>();
					var bLeegHeader = false;
					foreach (var voorletter in alphabeticList)
					{
						foreach (var letter in theAlphabetLetter)
						{
							var adres = $"{voorletter}{letter}";
							var adresLijn1 = adres + "1";
							var header = GetCellValue(workbookPart, worksheetPart, adresLijn1);
							if (string.IsNullOrEmpty(header))
							{
								bLeegHeader = true;
								break;
							}
							headers.Add(header);
							// A repeated header text keeps only its last column here, so every
							// entry of that header in headers reads the same column.
							adresHeader[header] = adres;
						}
						if (bLeegHeader)
						{
							break;
						};
					}
					if (headers.Count == 0)
					{
						continue;
					}

					nieuwSheet.MaakKolommen(headers);

					//nu de rijen inlezen
					int nRij = 2;
					while (true)
					{
						var gedetecteerd = false;
						var adresValue = new Dictionary<string, string>();
						foreach (var header in headers)
						{
							var letter = adresHeader[header];
							var adres = $"{letter}{nRij}";
							var value = GetCellValue(workbookPart, worksheetPart, adres);
							if (!string.IsNullOrEmpty(value))
							{
								gedetecteerd = true;
							}
							adresValue[header] = value;
						}
						//Lege rij komt altijd achteraan, dus kan na 1x zonder data gevonden te hebben gestopt worden
						if (gedetecteerd)
						{
							foreach (var header in headers)
							{

								// Spreadsheet row 2 becomes datasheet row 0.
								nieuwSheet.Schrijf(nRij-2, header, adresValue[header]);
							}
						}
						else
						{
							break;
						}
						nRij++;
					}
					sheets.Add(nieuwSheet);
				}
			}
			return sheets;
		}
	}
}
