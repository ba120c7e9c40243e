// Stand-in of Microsoft Excel's automation model (Microsoft.Office.Interop.Excel), whose host program and
// interop assembly this machine cannot have: it hands the work to LibreOffice (see LibreOffice.cs).
using Stubs.Office;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType
    {
        xlTypePDF = 0
    }

    public class Application : OfficeApplication
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }
    }

    public class Workbooks
    {
        private readonly Application _application;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        public Workbook Open(string Filename)
        {
            return new Workbook(_application, Filename);
        }
    }

    public class Workbook : OfficeBestand
    {
        internal Workbook(Application application, string filename) : base(application, filename)
        {
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, string Filename)
        {
            Export(Filename);
        }
    }
}
