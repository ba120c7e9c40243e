/*
 * A user name and a message, both empty by default.
 */
namespace OpenACInterface.Koppelingen.Types
{
    public class PingMessage
    {
        public string Username { get; set; } = "";
        public string Message { get; set; } = "";
    }
}
