/*
 * Contract for reading a stream into a sequence of datasheets.
 */
using System.Collections.Generic;
using System.IO;

namespace Datasheet.Readers
{
    public interface IDatasheetReader
    {
        IEnumerable<Datasheet> Read(Stream stream);
    }
}
