using Datasheet;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Office.Word.Extensions;

namespace Tests;

public class WordTests
{
    // Een JPEG van 1x1 pixel
    private const string Jpeg = "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=";

    /// <summary>
    /// Builds a package with an empty body and a settings part, then lets the callback fill the
    /// main part. The package is disposed before the stream is rewound, so the parts are saved and
    /// can be opened again from the start.
    /// </summary>
    internal static MemoryStream Document(Action<MainDocumentPart> vul)
    {
        var stream = new MemoryStream();
        using (var doc = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
        {
            var main = doc.AddMainDocumentPart();
            main.Document = new Document(new Body());
            main.AddNewPart<DocumentSettingsPart>().Settings = new Settings();
            vul(main);
        }
        stream.Position = 0;
        return stream;
    }

    private static Paragraph MergeVeld(string naam)
    {
        // Builds "Beste " followed by a complex field: begin, code, separate, placeholder result
        // and end, each in its own run. The code has two spaces before the name, so name lookup
        // has to cope with extra whitespace.
        return new Paragraph(new Run(new Text("Beste ")),
            new Run(new FieldChar { FieldCharType = FieldCharValues.Begin }),
            new Run(new FieldCode($" MERGEFIELD  {naam} ")),
            new Run(new FieldChar { FieldCharType = FieldCharValues.Separate }),
            new Run(new Text($"«{naam}»")),
            new Run(new FieldChar { FieldCharType = FieldCharValues.End }));
    }

    [Fact]
    public void DatasheetWriterZonderEnMetSjabloon()
    {
        // The first sheet gets a header and a data row holding HTML; the second has no header and
        // only an image cell 50 pixels wide.
        var eerste = new Datasheet.Datasheet("Eerste");
        eerste.SetHeader("Patiënt", "Jan");
        eerste.Schrijf("r1", "tekst", "<b>vet</b>");
        var foto = new Datasheet.Datasheet("Foto");
        foto.Schrijf(0, "foto", $"<img style='width: 50px;' src='data:image/jpeg;base64,{Jpeg}' />");

        var stream = new MemoryStream();
        new WordDatasheetWriter().Write(new[] { eerste, foto }, stream);
        using (var doc = WordprocessingDocument.Open(stream, false))
        {
            var main = doc.MainDocumentPart;
            // Three tables: a header table and a data table for the first sheet, and only a data
            // table for the second.
            Assert.Equal(3, main.Document.Body.Elements<Table>().Count());
            Assert.Contains(main.StyleDefinitionsPart.Styles.Elements<Style>(), s => s.StyleId == "Heading1");
            // Only the heading of the second sheet starts on a new page.
            Assert.Equal("Foto", main.Document.Body.Elements<Paragraph>().Single(p => p.ParagraphProperties?.PageBreakBefore != null).InnerText);
            Assert.Equal(new[] { "Eerste", "Foto" }, main.Document.Body.Elements<Paragraph>().Where(p => p.ParagraphProperties?.ParagraphStyleId?.Val == "Heading1").Select(p => p.InnerText));
            Assert.Equal("Jan", main.Document.Body.Elements<Table>().First().Descendants<Paragraph>().Last().InnerText);
            Assert.Single(main.ImageParts);
            // The image width turns pixels into EMU at 9525 per pixel, so 50 px gives 476250.
            Assert.Equal(50 * 9525L, main.Document.Body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single().Cx.Value);
            // Exactly one alternative-format import part is expected across both sheets.
            Assert.Single(main.AlternativeFormatImportParts);
        }

        // The template is a temporary file holding a one-paragraph package; it is deleted right
        // after Write, so the writer must be done with it by then.
        var sjabloon = Path.GetTempFileName();
        using (var fs = File.Create(sjabloon))
        {
            Document(main => main.Document.Body.Append(new Paragraph(new Run(new Text("Briefhoofd"))))).CopyTo(fs);
        }
        var metSjabloon = new MemoryStream();
        new WordDatasheetWriter(sjabloon).Write(eerste, metSjabloon);
        File.Delete(sjabloon);
        using (var doc = WordprocessingDocument.Open(metSjabloon, false))
        {
            // The template's content comes before the sheet's tables, and the output settings name
            // the attached template once.
            Assert.StartsWith("Briefhoofd", doc.MainDocumentPart.Document.Body.InnerText);
            // Two tables: the header and the data of the single sheet.
            Assert.Equal(2, doc.MainDocumentPart.Document.Body.Elements<Table>().Count());
            Assert.Single(doc.MainDocumentPart.DocumentSettingsPart.Settings.Elements<AttachedTemplate>());
        }
    }

    [Fact]
    public void MailMergeVultVeldenInBodyEnHeader()
    {
        var stream = Document(main =>
        {
            main.Document.Body.Append(MergeVeld("Naam"), MergeVeld("Plaats"));
            var header = main.AddNewPart<HeaderPart>();
            header.Header = new Header(MergeVeld("Naam"));
        });
        using var doc = WordprocessingDocument.Open(stream, true);

        // Three fields, two in the body and one in the header; the name filter counts the header
        // field too.
        Assert.Equal(3, doc.GetMergeFields().Count());
        Assert.Equal(2, doc.GetMergeFields("Naam").Count());
        // Matching succeeds when a key names a field in the document, even with Plaats not given,
        // and fails when the only key names none.
        Assert.True(doc.MergeFieldsMatch(new Dictionary<string, object?> { ["Naam"] = "Jan" }));
        Assert.False(doc.MergeFieldsMatch(new Dictionary<string, object?> { ["Leeftijd"] = "42" }));

        // Values that are not strings are written as text, so 9000 becomes "9000". The field
        // characters are removed, so no merge field remains, in the header as well.
        doc.VulMergefieldsIn(new Dictionary<string, object?> { ["Naam"] = "Jan", ["Plaats"] = 9000 });

        var body = doc.MainDocumentPart.Document.Body;
        Assert.Equal(new[] { "Beste Jan", "Beste 9000" }, body.Elements<Paragraph>().Select(p => p.InnerText));
        Assert.Empty(body.Descendants<FieldChar>());
        Assert.Equal("Beste Jan", doc.MainDocumentPart.HeaderParts.Single().Header.InnerText);
        Assert.Empty(doc.GetMergeFields());
    }

    [Fact]
    public void DocumentenSamenvoegen()
    {
        // Holds the relationship id of the image under the footer, so it can be looked up again
        // after the footer is copied.
        string beeldId = "";
        var bron = Document(main =>
        {
            var header = main.AddNewPart<HeaderPart>();
            header.Header = new Header(new Paragraph(new Run(new Text("Koptekst"))));
            var footer = main.AddNewPart<FooterPart>();
            footer.Footer = new Footer(new Paragraph(new Run(new Text("Voettekst"))));
            var beeld = footer.AddImagePart(ImagePartType.Jpeg);
            beeld.FeedData(new MemoryStream(Convert.FromBase64String(Jpeg)));
            beeldId = footer.GetIdOfPart(beeld);
            // The body has a paragraph that ends a continuous section, a bookmarked paragraph, and
            // a body-level section with header, footer and page size.
            main.Document.Body.Append(
                new Paragraph(new ParagraphProperties(new SectionProperties(new SectionType { Val = SectionMarkValues.Continuous }, new PageSize(), new Columns())), new Run(new Text("Deel 1"))),
                new Paragraph(new BookmarkStart { Id = "1", Name = "b" }, new Run(new Text("Inhoud")), new BookmarkEnd { Id = "1" }),
                new SectionProperties(new HeaderReference { Id = main.GetIdOfPart(header), Type = HeaderFooterValues.Default },
                    new FooterReference { Id = main.GetIdOfPart(footer), Type = HeaderFooterValues.Default }, new PageSize()));
        });
        var doel = Document(main => main.Document.Body.Append(new Paragraph(new Run(new Text("Oud"))), new SectionProperties()));
        using var src = WordprocessingDocument.Open(bron, true);
        using var dst = WordprocessingDocument.Open(doel, true);

        // Takes the body-level section out of the source and returns it; the source then holds two
        // header parts where one was built.
        var sectie = src.MoveSectionProperties();
        Assert.Empty(src.MainDocumentPart.Document.Body.Elements<SectionProperties>());
        Assert.Equal(2, src.MainDocumentPart.HeaderParts.Count());

        dst.ClearParagraphs().CopyParagraphs(src);
        dst.AddSectionPropertiesToBody(sectie);
        dst.FixMerge();

        var body = dst.MainDocumentPart.Document.Body;
        Assert.Equal("Deel 1Inhoud", body.InnerText);
        // Bookmarks do not survive the merge.
        Assert.Empty(body.Descendants<BookmarkStart>());
        var secties = body.Elements<Paragraph>().Select(p => p.ParagraphProperties?.GetFirstChild<SectionProperties>()).ToList();
        // After merging, the first section loses its SectionType and gains a PageNumberType right
        // after PageSize that restarts numbering at 1.
        Assert.Equal(new[] { typeof(PageSize), typeof(PageNumberType), typeof(Columns) }, secties[0].ChildElements.Select(e => e.GetType()));
        Assert.Equal(1, secties[0].GetFirstChild<PageNumberType>().Start.Value);
        // AddPageNumberType replaces an existing page number type instead of adding a second one:
        // start 5 becomes a single start 1.
        var metPapierbron = new SectionProperties(new PaperSource(), new PageNumberType { Start = 5 }).AddPageNumberType(1);
        Assert.Equal(1, Assert.Single(metPapierbron.Elements<PageNumberType>()).Start.Value);
        // The final body section keeps its header and footer references, gains a SectionType and
        // keeps PageSize, in that order, and breaks on the next page.
        Assert.Equal(new[] { typeof(HeaderReference), typeof(FooterReference), typeof(SectionType), typeof(PageSize) },
            body.Elements<SectionProperties>().Last().ChildElements.Select(e => e.GetType()));
        Assert.Equal(SectionMarkValues.NextPage, body.Elements<SectionProperties>().Last().GetFirstChild<SectionType>().Val.Value);
        // The second paragraph carries a section whose header and footer references resolve to
        // parts copied into the target.
        var kop = dst.MainDocumentPart.GetPartById(secties[1].GetFirstChild<HeaderReference>().Id);
        Assert.Equal("Koptekst", ((HeaderPart)kop).Header.InnerText);
        var voet = (FooterPart)dst.MainDocumentPart.GetPartById(secties[1].GetFirstChild<FooterReference>().Id);
        // The copied footer keeps its image under the same relationship id as in the source.
        Assert.IsAssignableFrom<ImagePart>(voet.GetPartById(beeldId));

        // Zonder MoveSectionProperties gaat de sectie van de bron mee met de laatste paragraaf
        using var los = WordprocessingDocument.Open(Document(main => main.Document.Body.Append(new Paragraph(new Run(new Text("Los"))), new SectionProperties(new PageSize()))), false);
        dst.CopyParagraphs(los);
        Assert.NotNull(body.Elements<Paragraph>().Last().ParagraphProperties?.GetFirstChild<SectionProperties>()?.GetFirstChild<PageSize>());
    }
}
