/*
 * Declares WordOpener, a public class with no members.
 */
namespace OpenACProtocolHandler.Modules
{
	public class WordOpener
	{
	}
}
