/*
 * Builds heading content for Word documents through the Open XML SDK. CreateHeadingStyles ensures
 * the main part has a styles part holding the paragraph styles Heading1 to Heading3. Title makes a
 * paragraph that only refers to such a style id by level, so the heading look needs those styles
 * to be defined, as CreateHeadingStyles provides.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word
{
    public class MSWord
    {
        /// <summary>
        /// Geeft het document een styles-part met de kopstijlen Heading1 t/m Heading3
        /// </summary>
        public static void CreateHeadingStyles(MainDocumentPart main)
        {
            var stylesPart = main.StyleDefinitionsPart ?? main.AddNewPart<StyleDefinitionsPart>();
            if (stylesPart.Styles == null)
            {
                stylesPart.Styles = new Styles();
            }

            for (int level = 1; level <= 3; level++)
            {
                var styleId = $"Heading{level}";
                // A style that already exists with this id is left as it is, so a second call adds
                // no duplicates.
                if (stylesPart.Styles.Elements<Style>().Any(s => s.StyleId == styleId))
                {
                    continue;
                }

                // The outline level is zero-based, so level 1 gets 0. Font size is in half-points:
                // 36 - 4 * level gives 32, 28 and 24, that is 16, 14 and 12 pt.
                stylesPart.Styles.Append(new Style(
                    new StyleName { Val = $"heading {level}" },
                    new BasedOn { Val = "Normal" },
                    new NextParagraphStyle { Val = "Normal" },
                    new PrimaryStyle(),
                    new StyleParagraphProperties(new KeepNext(), new OutlineLevel { Val = level - 1 }),
                    new StyleRunProperties(new Bold(), new FontSize { Val = $"{36 - 4 * level}" }))
                {
                    Type = StyleValues.Paragraph,
                    StyleId = styleId
                });
            }
            stylesPart.Styles.Save();
        }

        /// <summary>
        /// Een paragraaf met de tekst in de kopstijl van het gegeven niveau
        /// </summary>
        public static Paragraph Title(string text, int level)
        {
            // The level is not checked: 4 names Heading4, which CreateHeadingStyles does not
            // create.
            return new Paragraph(
                new ParagraphProperties(new ParagraphStyleId { Val = $"Heading{level}" }),
                new Run(new Text(text)));
        }
    }
}
