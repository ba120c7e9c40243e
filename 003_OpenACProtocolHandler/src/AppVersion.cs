/// <summary>
/// Holds the application version string that the ping command sends.
/// </summary>
public class AppVersion
{
    public const string Version = "1.42";
}
