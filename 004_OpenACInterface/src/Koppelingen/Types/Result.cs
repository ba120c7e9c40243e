namespace OpenACInterface.Koppelingen.Types
{
    public enum ResultCode
    {
        OK,
        Error
    }

    /// <summary>
    /// Het resultaat van een commando, zoals het naar de ReturnUrl gaat
    /// </summary>
    public class Result
    {
        public ResultCode Code { get; set; } = ResultCode.OK;
        public string Message { get; set; } = "";

        public override string ToString()
        {
            return $"{Code}: {Message}";
        }
    }
}
