// Stand-in of the Brother b-PAC SDK (COM, namespace bpac) and the label printer it drives.
// A template is a text file with one object name per line; a printed label is a line on standard output.
namespace bpac
{
    public enum PrintOptionConstants
    {
        bpoDefault = 0
    }

    public class Object
    {
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
    }

    public class Document
    {
        private string _printer = "";

        public List<Object> Objects { get; } = new List<Object>();

        public bool Open(string templatePath)
        {
            if (!File.Exists(templatePath))
            {
                return false;
            }
            Objects.Clear();
            foreach (var naam in File.ReadAllLines(templatePath).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                Objects.Add(new Object { Name = naam });
            }
            return true;
        }

        public bool SetPrinter(string printerName, bool fitPage)
        {
            _printer = printerName;
            return true;
        }

        public Object? GetObject(string name)
        {
            return Objects.FirstOrDefault(o => o.Name == name);
        }

        public bool StartPrint(string docName, PrintOptionConstants option)
        {
            return true;
        }

        /// <summary>
        /// Prints at once, unlike b-PAC, where PrintOut only adds to the job that EndPrint sends.
        /// </summary>
        public bool PrintOut(int copyCount, PrintOptionConstants option)
        {
            for (int i = 0; i < copyCount; i++)
            {
                Console.WriteLine($"label {_printer}: " + string.Join("; ", Objects.Select(o => $"{o.Name}={o.Text}")));
            }
            return true;
        }

        public bool EndPrint()
        {
            return true;
        }

        public void Close()
        {
        }
    }
}
