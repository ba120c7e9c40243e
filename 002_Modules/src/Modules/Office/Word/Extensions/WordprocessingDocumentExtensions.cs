/*
 * Extension methods that collect merge-field codes from the body, headers and footers of a Word
 * package, fill them from a name-to-value dictionary, and join documents by moving paragraphs,
 * header and footer parts and section properties between packages. MoveSectionProperties turns the
 * body's final section properties into paragraph-level ones and returns a detached clone, which
 * AddSectionPropertiesToBody can append back as a next-page section. CopyParagraphs clones header
 * and footer parts first, so relationship ids in copied section properties can be remapped before
 * paragraphs are inserted.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Office.Word.Extensions
{
    public static class WordprocessingDocumentExtensions
    {
        #region |  Public static methodes  |

        public static IEnumerable<FieldCode>? GetMergeFields(this WordprocessingDocument doc, string? mergeFieldName = null)
        {
            if (doc == null) return null;

            // Field codes come from the main body and then every header and footer part, in that
            // order.
            var fieldCodes = doc.MainDocumentPart.RootElement.Descendants<FieldCode>().ToList();

            foreach (var header in doc.MainDocumentPart.HeaderParts)
            {
                fieldCodes.AddRange(header.RootElement.Descendants<FieldCode>());
            }

            foreach (var footer in doc.MainDocumentPart.FooterParts)
            {
                fieldCodes.AddRange(footer.RootElement.Descendants<FieldCode>());
            }

            // A name filters the list through WhereNameIs; with no name, or no field codes at all,
            // the full list is returned.
            if (!string.IsNullOrWhiteSpace(mergeFieldName) && fieldCodes != null && fieldCodes.Count() > 0)
                return fieldCodes.WhereNameIs(mergeFieldName);
            else
                return fieldCodes;
        }

        /// <summary>
        /// Gives true as soon as one key yields a first matching field, since the inner loop
        /// returns at once. A null from WhereNameIs for the key being checked ends with false even
        /// if later keys would match; an empty dictionary or no matches also gives false.
        /// </summary>
        public static bool MergeFieldsMatch(this WordprocessingDocument doc, Dictionary<string, object?> mailMergeVelden)
        {
            var fieldCodes = doc.GetMergeFields();

            foreach (var v in mailMergeVelden)
            {
                var fcs = fieldCodes.WhereNameIs(v.Key);
                if (fcs == null) return false;
                foreach (var f in fcs)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Field codes are gathered once; each entry's matching fields go to ReplaceWithText with
        /// the value's string form, or null for a null value, and keys without a result are
        /// skipped.
        /// </summary>
        public static void VulMergefieldsIn(this WordprocessingDocument doc, Dictionary<string, object?> mailMergeVelden)
        {
            var fieldCodes = doc.GetMergeFields();

            foreach (var v in mailMergeVelden)
            {
                var fcs = fieldCodes.WhereNameIs(v.Key);
                if (fcs != null)
                {
                    fcs.ReplaceWithText(v.Value?.ToString());
                }
            }
        }

        /// <summary>
        /// Moves the body's own section properties into the last paragraph and returns a detached
        /// deep clone of them, or null when the body has none.
        /// </summary>
        public static SectionProperties? MoveSectionProperties(this WordprocessingDocument doc)
        {
            SectionProperties? sectPr = null;
            SectionProperties? mainSectPr = null;
            var body = doc.MainDocumentPart.Document.Body;

            // The break leaves only the innermost loop, so the scan ends with the first section
            // properties of the last paragraph that has any.
            foreach (var paragraph in body.Elements<Paragraph>())
            {
                foreach (var paragraphProps in paragraph.Elements<ParagraphProperties>())
                {
                    foreach (var sectP in paragraphProps.Elements<SectionProperties>())
                    {
                        mainSectPr = sectP;
                        break;
                    }
                }
            }

            // That section restarts page numbering at 1 and loses its section type.
            if (mainSectPr != null)
            {
                mainSectPr.AddPageNumberType(1);
                mainSectPr.RemoveSectionType();
            }

            var sp = body.Elements<SectionProperties>().FirstOrDefault();

            if (sp != null)
            {
                sectPr = (SectionProperties)sp.CloneNode(true);

                // Each header reference in the clone gets a fresh copy of its header part, so
                // clone and original no longer share headers; images keep their old relationship
                // ids so the copied header XML still resolves them. Footer references still point
                // at the original footer parts.
                foreach (var headerReference in sectPr.Elements<HeaderReference>())
                {
                    var originalHeaderPart = (HeaderPart)doc.MainDocumentPart.GetPartById(headerReference.Id);
                    if (originalHeaderPart != null)
                    {
                        HeaderPart newHeaderPart = doc.MainDocumentPart.AddNewPart<HeaderPart>();
                        newHeaderPart.Header = (Header)originalHeaderPart.Header.CloneNode(true);
                        var newId = doc.MainDocumentPart.GetIdOfPart(newHeaderPart);
                        headerReference.Id = newId;

                        foreach (var image in originalHeaderPart.ImageParts)
                        {
                            var nextId = originalHeaderPart.GetIdOfPart(image);
                            newHeaderPart.AddPart(image, nextId);
                        }

                    }
                }

                // Removing the body-level element detaches sp, which must have no parent before
                // AppendChild can take it; with no paragraphs it is simply dropped and only the
                // returned clone remains.
                body.RemoveAllChildren<SectionProperties>();

                var lastParagraph = body.Elements<Paragraph>().LastOrDefault();
                if (lastParagraph != null)
                {
                    lastParagraph.ParagraphProperties ??= new ParagraphProperties();
                    foreach (var paragraphProps in lastParagraph.Elements<ParagraphProperties>())
                    {
                        paragraphProps.AppendChild(sp);
                    }
                }
            }

            return sectPr;
        }


        /// <summary>
        /// Forces the section type to NextPage, adding it when absent, and appends sp as the body's
        /// last child; sp must not already have a parent, as with the clone from
        /// MoveSectionProperties.
        /// </summary>
        public static void AddSectionPropertiesToBody(this WordprocessingDocument doc, SectionProperties sp)
        {
            var sectType = sp.Elements<SectionType>().FirstOrDefault();
            if (sectType == null)
            {
                sectType = new SectionType();
                sp.AddChild(sectType);
            }
            sectType.Val = SectionMarkValues.NextPage;
            doc.MainDocumentPart.Document.Body.AppendChild(sp);
        }

        /// <summary>
        /// Removes only paragraphs that are direct children of the body; tables and the body's
        /// section properties stay.
        /// </summary>
        public static WordprocessingDocument ClearParagraphs(this WordprocessingDocument doc)
        {
            doc.MainDocumentPart.Document.Body.RemoveAllChildren<Paragraph>();
            return doc;
        }

        /// <summary>
        /// Renumbers header drawing ids, then strips bookmarks from the body's direct paragraphs;
        /// the list is a snapshot of live elements, so the removal changes the document.
        /// </summary>
        public static WordprocessingDocument FixMerge(this WordprocessingDocument doc)
        {
            doc.FixIds();
            List<Paragraph> paragraphs = doc.MainDocumentPart.Document.Body.Elements<Paragraph>().ToList();
            paragraphs.RemoveBookmarks()
                        .FixIds();

            return doc;
        }


        /// <summary>
        /// Gives each DocProperties in every header a sequential id from 1 in header-part order, so
        /// two headers with two and one pictures end with ids 1, 2 and 3; body and footer drawings
        /// are untouched.
        /// </summary>
        public static WordprocessingDocument FixIds(this WordprocessingDocument doc)
        {
            uint idct = 1;

            foreach (var header in doc.MainDocumentPart.HeaderParts)
            {
                var docProperties = header.Header.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>().ToList();
                foreach (var docProperty in docProperties)
                {
                    docProperty.Id = idct;
                    idct++;
                }
            }

            return doc;
        }

        /// <summary>
        /// Appends clones of the source body's paragraphs to the destination, copying its header
        /// and footer parts along; the source document is not modified.
        /// </summary>
        public static WordprocessingDocument CopyParagraphs(this WordprocessingDocument dst, WordprocessingDocument src)
        {
            var dstPart = dst.MainDocumentPart;
            var srcPart = src.MainDocumentPart;
            // Source header or footer relationship id to the id of its copy in the destination.
            Dictionary<string, string> idMap = new Dictionary<string, string>();

            // Headers.
            foreach (var srcHeaderPart in srcPart.HeaderParts)
            {
                var newHeaderPart = dstPart.AddNewPart<HeaderPart>();
                newHeaderPart.Header = (Header)srcHeaderPart.Header.CloneNode(true);

                foreach (var srcImagePart in srcHeaderPart.ImageParts)
                {
                    // Images are added under the relationship ids they had in the source part, so
                    // picture references inside the cloned XML stay valid.
                    var next_id = srcHeaderPart.GetIdOfPart(srcImagePart);
                    newHeaderPart.AddPart(srcImagePart, next_id);
                }

                var src_id = srcPart.GetIdOfPart(srcHeaderPart);
                var dst_id = dstPart.GetIdOfPart(newHeaderPart);

                idMap[src_id] = dst_id;
            }

            // Footers.
            foreach (var srcFooterPart in srcPart.FooterParts)
            {
                var newFooterPart = dstPart.AddNewPart<FooterPart>();
                newFooterPart.Footer = (Footer)srcFooterPart.Footer.CloneNode(true);

                foreach (var srcImagePart in srcFooterPart.ImageParts)
                {
                    var next_id = srcFooterPart.GetIdOfPart(srcImagePart);
                    newFooterPart.AddPart(srcImagePart, next_id);
                }

                var src_id = srcPart.GetIdOfPart(srcFooterPart);
                var dst_id = dstPart.GetIdOfPart(newFooterPart);

                idMap[src_id] = dst_id;
            }
            // Looked up before any insertion: new paragraphs go in front of it so the body's
            // section properties remain its last child.
            var mainSectionProperties = dst.MainDocumentPart.Document.Body.Elements<SectionProperties>().FirstOrDefault();
            var paragraphs = src.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => (Paragraph)p.CloneNode(true)).ToList();
            var sectPr = src.MainDocumentPart.Document.Body.Elements<SectionProperties>().FirstOrDefault();

            // The source's final section properties are cloned onto the last copied paragraph, so
            // the copied content ends with a section break carrying the source layout and headers.
            if (sectPr != null)
            {
                var clonedSectPr = (SectionProperties)sectPr.CloneNode(true);
                var lastParagraph = paragraphs.LastOrDefault();
                if (lastParagraph != null)
                {
                    lastParagraph.ParagraphProperties ??= new ParagraphProperties();
                    foreach (var paragraphProps in lastParagraph.Elements<ParagraphProperties>())
                    {
                        paragraphProps.AppendChild(clonedSectPr);
                    }
                }
            }

            // Stays false until the first section properties are met, so only that one restarts
            // page numbering at 1.
            bool isFirstPage = false;

            foreach (var paragraph in paragraphs)
            {
                foreach (var paragraphProps in paragraph.Elements<ParagraphProperties>())
                {
                    foreach (var sectionProperties in paragraphProps.Elements<SectionProperties>())
                    {
                        foreach (var headerRef in sectionProperties.Elements<HeaderReference>())
                        {
                            if (idMap.ContainsKey(headerRef.Id))
                            {
                                headerRef.Id = idMap[headerRef.Id];
                            }
                        }
                        foreach (var footerRef in sectionProperties.Elements<FooterReference>())
                        {
                            if (idMap.ContainsKey(footerRef.Id))
                            {
                                footerRef.Id = idMap[footerRef.Id];
                            }
                        }
                        if (!isFirstPage)
                        {
                            sectionProperties.AddPageNumberType(1);
                            isFirstPage = true;
                        }
                        sectionProperties.RemoveSectionType();
                    }
                }

                // Each paragraph goes right before the same element, so order is kept: P1 then P2
                // before S gives P1, P2, S.
                if (mainSectionProperties != null)
                {
                    dst.MainDocumentPart.Document.Body.InsertBefore(paragraph, mainSectionProperties);
                }
                else
                {
                    dst.MainDocumentPart.Document.Body.Append(paragraph);
                }
            }

            return dst;
        }

        #endregion
    }
}
