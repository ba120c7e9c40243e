using System;
using System.Collections.Generic;
using System.IO;

namespace Datasheet
{
    /// <summary>
    /// Exporteert datasheet naar CSV
    /// </summary>
    public class CsvDatasheetWriter :IDatasheetWriter
    {
        public void Write(Datasheet sheet, Stream stream)
        {
            Write(new List<Datasheet> { sheet}, stream);
        }

        public void Write(IEnumerable<Datasheet> sheets, Stream stream)
        {
            throw new NotSupportedException();
        }
    }
}
