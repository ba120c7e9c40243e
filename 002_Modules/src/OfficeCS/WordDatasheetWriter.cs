/*
 * Writes one or more datasheets into a Word document with the Open XML SDK, either starting from a
 * template file copied onto the output stream or from a new blank document. The public Write
 * methods call Create first, which sets the shared _main part; every later step (tables, images,
 * HTML chunks) adds content or parts to that same main part. Each sheet becomes an optional header
 * table, a level-1 title and a bordered grid table. Grid cells hold either an embedded JPEG image
 * part, drawn inline by AddImageToCell, or an HTML fragment imported as an altChunk.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using Office.Word;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Datasheet
{
    /// <summary>
    /// Writes datasheets as Word tables; one instance keeps the main part of the document it is
    /// writing, so one Write call should run at a time.
    /// </summary>
    public class WordDatasheetWriter : IDatasheetWriter
    {

        /// <summary>
        /// Set by Create and read by CreateContent and Write; it is null until Create has run, so
        /// content can only be built inside a Write call.
        /// </summary>
        MainDocumentPart? _main;
        /// <summary>
        /// Path of an optional template; an empty string means a blank document is created.
        /// </summary>
        string _template = "";

        /// <summary>
        /// The template is only checked when Create runs, so a path that does not exist then falls
        /// back to a blank document.
        /// </summary>
        public WordDatasheetWriter(string template)
        {
            _template = template;
        }
        public WordDatasheetWriter()
        {

        }

        private Table CreateTable()
        {

            Table table = new Table();


            // Every outer edge and every inside line of the table gets the same single light grey
            // border.
            table.AppendChild(new TableProperties(new OpenXmlElement[]
            {
                new TableBorders(new OpenXmlElement[]
                {
            new TopBorder { Val = BorderValues.Single, Color = "#E3E3E3" },
           new BottomBorder { Val = BorderValues.Single, Color = "#E3E3E3" },
            new LeftBorder { Val = BorderValues.Single, Color = "#E3E3E3" },
             new RightBorder { Val = BorderValues.Single, Color = "#E3E3E3" },
             new InsideHorizontalBorder { Val = BorderValues.Single, Color = "#E3E3E3" },
             new InsideVerticalBorder { Val = BorderValues.Single, Color = "#E3E3E3" }
                })
            }));

            return table;
        }

        /// <summary>
        /// Scales a width by 100 into a dxa string (twentieths of a point), e.g. 24 gives "2400",
        /// i.e. 120 pt.
        /// </summary>
        private string BreedteNaarDxa(int breedte)
        {
            return (breedte * 100).ToString();
        }
        private TableCell CreateLabel(string tekst, int breedte = 24)
        {
            // Zero or negative widths fall back to 24, i.e. a 2400 dxa cell.
            if (breedte <= 0)
            {
                breedte = 24;
            }
            TableCell tc1 = new TableCell(
                new TableCellProperties(
                    new OpenXmlElement[]
                    {
                    new TableCellWidth{Type = TableWidthUnitValues.Dxa, Width=BreedteNaarDxa(breedte)}
                   }
                ));
            // The label text is set in bold through its run properties.
            Run r = new Run();
            r.Append(new RunProperties { Bold = new Bold() });
            r.Append(new Text(tekst));

            tc1.Append(new Paragraph(r));

            return tc1;
        }
        private string CellAttrNaarCss(CellAttr attr)
        {
            // Font size is always emitted; the other rules are added only when set, e.g. size 10
            // with Bold gives "font-size: 10pt; font-weight: bold;".
            List<string> css = new List<string>() { $"font-size: {attr.Lettergrootte}pt;" };
            if (attr.Bold)
            {
                css.Add($"font-weight: bold;");
            }
            if (attr.Italic)
            {
                css.Add($"font-style: italic;");
            }
            if (attr.Underline)
            {
                css.Add($"text-decoration: underline;");
            }
            if (!string.IsNullOrEmpty(attr.Achtergrondkleur))
            {
                css.Add($"background-color: {attr.Achtergrondkleur};");
            }
            return string.Join(' ', css);
        }

        private TableCell CreateContent(Cell cell, int breedte = 96)
        {
            // Zero or negative column widths fall back to 96, i.e. 9600 dxa, four times the
            // default label width.
            if (breedte <= 0)
            {
                breedte = 96;
            }
            TableCell tc = new TableCell(
                new TableCellProperties(
                    new OpenXmlElement[]
                    {
                      new TableCellWidth{Type = TableWidthUnitValues.Dxa, Width=BreedteNaarDxa(breedte)}
                   }
                ));

            // A value holding an inline JPEG data URI is embedded as an image part; anything else
            // goes down the HTML path below.
            if (cell.Waarde is string && cell.Waarde.Contains("image/jpeg;base64,"))
            {
                // Takes the text after "base64," and strips a trailing "' />", so only the encoded
                // bytes reach FromBase64String.
                string[] photo = cell.Waarde.Split("base64,");
                string img = photo[1].Replace("' />", string.Empty);
                byte[] bytes = Convert.FromBase64String(img);

                // Reads the pixel width from a "width: Npx;" style, e.g. "style='width: 120px;'"
                // gives "120"; if either marker is missing or "px;" comes before the number, width
                // stays empty.
                int widthStart = cell.Waarde.IndexOf("width: ");
                int widthEnd = cell.Waarde.IndexOf("px;");
                dynamic width = (widthStart >= 0 && widthEnd >= widthStart + 7)
                    ? cell.Waarde.Substring(widthStart + 7, widthEnd - (widthStart + 7))
                    : string.Empty;
                MemoryStream ms = new MemoryStream(bytes);
                // The JPEG is stored as its own part of the main document and the cell refers to
                // it by relationship id.
                var part = _main.AddImagePart(ImagePartType.Jpeg);
                part.FeedData(ms);

                tc.RemoveAllChildren<Paragraph>();

                int widthInPx;
                // An empty or non-numeric width fails to parse, so the image is drawn at
                // AddImageToCell's default size.
                if (Int32.TryParse(width, out widthInPx))
                {
                    // The image part count, read after this part was added, serves as the drawing
                    // id, so the first image gets 1, the second 2, and so on.
                    AddImageToCell(tc, _main.GetIdOfPart(part), (uint)_main.ImageParts.Count(), widthInPx);
                }
                else
                {
                    AddImageToCell(tc, _main.GetIdOfPart(part), (uint)_main.ImageParts.Count());
                }

            }
            else
            {
                // Wraps the value in a UTF-8 HTML page whose div carries the cell attributes as
                // inline CSS, so Word renders the HTML with that formatting.
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes($" <html><head><meta charset='utf-8'></head><body><div style='{CellAttrNaarCss(cell.Attr)}'>{cell.Waarde}</div></body></html>"));
                // The HTML is stored as an import part and the altChunk placed in the cell points
                // at it by relationship id, so Word pulls it in when the file opens.
                var htmlPart = _main.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Html);
                htmlPart.FeedData(ms);
                AltChunk altChunk = new AltChunk();
                altChunk.Id = _main.GetIdOfPart(htmlPart);
                tc.Append(altChunk);
            }
            return tc;
        }

        public void Write(Datasheet sheet, Stream stream)
        {
            // A single sheet is wrapped in a list so both overloads share one code path.
            Write(new List<Datasheet>() { sheet }, stream);

        }

        private WordprocessingDocument Create(Stream docStream)
        {
            WordprocessingDocument wd;
            // The template is used only if a path was given and the file exists; otherwise a new
            // document is built from scratch.
            if (!string.IsNullOrEmpty(_template) && File.Exists(_template))
            {
                using (FileStream fileStream = File.OpenRead(_template))
                {
                    fileStream.CopyTo(docStream);
                }
                // CopyTo leaves the stream at its end, so it is rewound before the package is
                // opened from it.
                docStream.Seek(0, SeekOrigin.Begin);
                wd = WordprocessingDocument.Open(docStream, true);
                // Turns the copied template package into an ordinary document type before it is
                // saved.
                wd.ChangeDocumentType(WordprocessingDocumentType.Document);

                _main = wd.MainDocumentPart;
                DocumentSettingsPart settingsPart = _main.DocumentSettingsPart;
                // This id ties the AttachedTemplate setting to the external relationship added
                // just below; both must use the same value.
                string externalFileId = "relationId1";
                settingsPart.Settings.Append(new AttachedTemplate() { Id = externalFileId });

                //use external URI only when you create template Microsoft Word
                settingsPart.AddExternalRelationship
                ("http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate",
                               new Uri(Path.GetFullPath(_template), UriKind.Absolute), externalFileId);
                return wd;
            }

            // Create a document on the stream.
            wd = WordprocessingDocument.
                Create(docStream, WordprocessingDocumentType.Document);

            // Add a main document part. 
            _main = wd.AddMainDocumentPart();

            // Create the document structure.
            _main.Document = new Document
            {
                Body = new Body()
            };

            // On this path only an empty body exists; styles are added later by Write.
            return wd;
        }

        public void Write(IEnumerable<Datasheet> sheets, Stream stream)
        {

            // Create sets _main, which every following step uses; disposing the document at the
            // end of the block finishes the package on the stream.
            using (WordprocessingDocument wordDocument =
                Create(stream))
            {

                MSWord.CreateHeadingStyles(_main);

                Body body = _main.Document.Body;

                // One-based sheet counter, used to start every sheet after the first on a new
                // page.
                int nr = 0;
                foreach (Datasheet sheet in sheets)
                {
                    nr++;
                    // Sheets without header keys get no header table and no spacing paragraph.
                    if (sheet.HeaderKeys.Count > 0)
                    {
                        Table? headerTbl = CreateTable();
                        foreach (string header in sheet.HeaderKeys)
                        {
                            TableRow tr = new TableRow();
                            tr.Append(CreateLabel(header));
                            // The value cell is 4800 dxa, twice the default label width of 2400.
                            TableCell tc1 = new TableCell(
                                new TableCellProperties(
                                    new OpenXmlElement[]
                                    {
                      new TableCellWidth{Type = TableWidthUnitValues.Dxa, Width="4800"}
                   }));
                            tc1.Append(new Paragraph(new Run(new Text(sheet.GetHeader(header)))));
                            tr.Append(tc1);
                            headerTbl.Append(tr);
                        }
                        body.Append(headerTbl);
                        // The empty paragraph keeps the header table apart from the title and
                        // table that follow.
                        body.Append(new Paragraph());
                    }
                    Paragraph title = MSWord.Title(sheet.Naam, 1);
                    // Properties are created if missing so the page break below can be set on
                    // them.
                    if (title.ParagraphProperties == null)
                    {
                        title.ParagraphProperties = new ParagraphProperties();
                    }
                    if (nr > 1)
                    {


                        title.ParagraphProperties.PageBreakBefore = new PageBreakBefore();
                    }
                    body.Append(title);
                    // Each sheet gets its own grid table, appended to the body after its title.
                    Table? tbl = CreateTable();

                    // Row index passed to sheet.Get, counted per sheet and advanced after every
                    // row.
                    int rnr = 0;
                    // The column-name row is written only when XAsAfbeelden is set; with
                    // YAsAfbeelden also set, a blank label fills the corner above the row labels.
                    if (sheet.XAsAfbeelden)
                    {
                        var firstRow = new TableRow();
                        if (sheet.YAsAfbeelden)
                        {
                            firstRow.Append(CreateLabel(" "));
                        }
                        foreach (Kolom col in sheet.Kolommen)
                        {
                            firstRow.Append(CreateLabel(col.Naam));
                        }
                        tbl.Append(firstRow);

                    }

                    foreach (Rij rij in sheet.Rijen)
                    {

                        TableRow row = new TableRow();
                        int cnr = 0;
                        foreach (Kolom col in sheet.Kolommen)
                        {
                            // The row label goes in before the first content cell, so with no
                            // columns a row gets no cells at all, not even its label.
                            if (cnr == 0)
                            {
                                if (sheet.YAsAfbeelden)
                                {
                                    row.Append(CreateLabel(rij.Naam));
                                }
                            }
                            // The cell is looked up by zero-based row and column index.
                            Cell cell = sheet.Get(rnr, cnr, "");
                            // The column width sizes the cell; a width of zero or less becomes 96
                            // inside CreateContent.
                            row.Append(CreateContent(cell, col.Breedte));
                            cnr++;
                        }
                        tbl.Append(row);
                        rnr++;


                    }
                    body.Append(tbl);
                }
                _main.Document.Body = body;

                // Writes the document part; the package itself is completed when the using block
                // disposes it.
                _main.Document.Save();
            }
        }
        /// <summary>
        /// Sizes and inlines an image part in a new paragraph of the cell; pixels become EMUs at
        /// 9525 per pixel.
        /// </summary>
        private static void AddImageToCell(TableCell cell, string relationshipId, uint id, int widthInPx = 0, int heightInPx = 0)
        {

            // Default size when no width is given: 990000 by 792000 EMU, about 104 by 83 pixels.
            long imageWidthEMU = 990000L;
            long imageHeightEMU = 792000L;
            if (widthInPx > 0)
            {
                imageWidthEMU = 9525 * widthInPx;

                // Widths under 400 px give a square image, e.g. 120 px gives 1143000 by 1143000
                // EMU; wider ones get half the width as height when none is given, e.g. 600 px
                // gives 5715000 by 2857500.
                if (widthInPx < 400)
                {
                    imageHeightEMU = imageWidthEMU;
                }
                else if (heightInPx == 0)
                {
                    imageHeightEMU = (long)Math.Round(0.5 * widthInPx * 9525);

                }

            }
            // A given pixel height overrides whatever height was derived above; the calls in this
            // class never pass one.
            if (heightInPx > 0)
            {
                imageHeightEMU = 9525 * heightInPx;
            }

            Drawing d = new Drawing(
                   new OpenXmlElement[]
                    {
                       new DW.Inline(
                            new OpenXmlElement[]
                            {
                                new DW.Extent()
                                {
                                     // The same width and height are set again in the picture's
                                     // Transform2D extents below, so both places carry one size.
                                     Cx = imageWidthEMU,
                                     Cy =imageHeightEMU
                                },
                                new DW.EffectExtent()
                                {
                                    LeftEdge = 0L,
                                    TopEdge = 0L,
                                    RightEdge = 0L,
                                    BottomEdge = 0L
                                },
                                new DW.DocProperties()
                                {
                                    Id = id,
                                    Name = "Picture 1"
                                },
                                new DW.NonVisualGraphicFrameDrawingProperties(
                                    new OpenXmlElement[]
                                    {
                                        new A.GraphicFrameLocks() {NoChangeAspect = true}
                                    }),
                                new A.Graphic(
                                    new OpenXmlElement[]
                                    {
                                         new A.GraphicData(
                                            new OpenXmlElement[]
                                            {
                                         new PIC.Picture(
                                           new OpenXmlElement[]
                                    {
                                        new PIC.NonVisualPictureProperties(
                                            new OpenXmlElement[]
                                            {
                                                new PIC.NonVisualDrawingProperties()
                                                {
                                                    Id = 0U,
                                                    Name = "New Bitmap Image.jpg"
                                                },
                                                new PIC.NonVisualPictureDrawingProperties()
                                            }),
                                        new PIC.BlipFill(
                                            new OpenXmlElement[]
                                            {
                                                new A.Blip(
                                                    new OpenXmlElement[]
                                                    {
                                                        new A.BlipExtensionList(
                                                            new OpenXmlElement[]
                                                            {
                                                                new A.BlipExtension()
                                                                {
                                                                    Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}"
                                                                }
                                                            })
                                                    })
                                                {
                                                    // Embed links the picture to the image part added by
                                                    // CreateContent through its relationship id.
                                                    Embed = relationshipId,
                                                    CompressionState = A.BlipCompressionValues.Print
                                                },
                                                new A.Stretch(
                                                    new OpenXmlElement[]
                                                    {
                                                        new A.FillRectangle()
                                                    })
                                            }),
                                        new PIC.ShapeProperties(
                                            new OpenXmlElement[]
                                            {
                                                new A.Transform2D(
                                                    new OpenXmlElement[]
                                                    {
                                                        new A.Offset()
                                                        {
                                                            X = 0L,
                                                            Y = 0L
                                                        },
                                                        new A.Extents()
                                                        {
                                                             Cx = imageWidthEMU,
                                                             Cy =imageHeightEMU
                                                        }
                                                    }),
                                                new A.PresetGeometry(new OpenXmlElement[] { new A.AdjustValueList() })
                                                {
                                                    Preset = A.ShapeTypeValues.Rectangle
                                                }
                                            })
                                    }
                                    )
                    })
                                            {
                                                // Marks the graphic data as a DrawingML picture,
                                                // which the PIC.Picture child requires.
                                                Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture"
                                            }
                                            })
                                })
                            {
                                // Zero distances leave no extra space around the inline image
                                // inside the cell.
                                DistanceFromTop = 0U,
                                DistanceFromBottom = 0U,
                                DistanceFromLeft = 0U,
                                DistanceFromRight = 0U
                            }
                    }
                );
           

            // The drawing goes into its own run and paragraph, which gives the table cell a
            // paragraph to hold the image.
            cell.Append(new Paragraph(new Run(d)));
        }
    }
}
