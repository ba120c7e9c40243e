/*
 * Contract for starting an application from protocol arguments and returning a Result, with an
 * optional logger.
 */
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.Interfaces
{
	public interface IApplicatieStarter
	{
		Result Start(ProtocolArgument args, WindowsLogger logger = null);
	}
}
