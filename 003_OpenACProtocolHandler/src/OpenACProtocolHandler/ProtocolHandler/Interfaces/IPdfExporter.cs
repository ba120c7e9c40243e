/*
 * Contract for exporting to PDF from protocol arguments, returning a Result.
 */
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;

namespace OpenACProtocolHandler.Interfaces
{
	public interface IPdfExporter
	{
		Result Export(ProtocolArgument args);
	}
}
