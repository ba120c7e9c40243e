// Stand-in of Microsoft Word's automation model (Microsoft.Office.Interop.Word), whose host program and
// interop assembly this machine cannot have: it hands the work to LibreOffice (see LibreOffice.cs).
using Stubs.Office;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat
    {
        wdExportFormatPDF = 17
    }

    public class Application : OfficeApplication
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
    }

    public class Documents
    {
        private readonly Application _application;

        internal Documents(Application application)
        {
            _application = application;
        }

        public Document Open(string FileName)
        {
            return new Document(_application, FileName);
        }
    }

    public class Document : OfficeBestand
    {
        internal Document(Application application, string fileName) : base(application, fileName)
        {
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat)
        {
            Export(OutputFileName);
        }
    }
}
