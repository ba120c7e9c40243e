/*
 * Contract for a print back end, such as BrotherLabelPrinter, whose Print returns a Result.
 */
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.Interfaces
{
	public interface IPrintImplementatie
	{
		Result Print(WindowsLogger logger = null);
	}
}
