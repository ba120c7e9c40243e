/*
 * Represents one sheet cell as a dynamic value plus display attributes, and converts CellFormat
 * values to and from lowercase text names. FormatFromString accepts both the short name and the
 * enum member name, so text produced by FormatToString or by the JSON enum converter maps back to
 * the same format. Setting CellAttr.Format also resets Decimals for numeric formats, so assigning
 * Decimals before Format loses it for those formats.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Datasheet;

public class Cell
{
    /// <summary>
    /// Waarde is dynamic and starts as an empty string, so its runtime type is whatever was last
    /// assigned.
    /// </summary>
    public dynamic Waarde { get; set; } = "";
    public CellAttr Attr { get; set; }=new();

    public static string FormatToString(CellFormat format)
    {
        switch (format)
        {
            case CellFormat.cfString:
                return "string";
            case CellFormat.cfCurrency:
                return "currency";
            case CellFormat.cfDate:
                return "date";
            case CellFormat.cfDecimal:
                return "decimal";
            case CellFormat.cfInteger:
                return "integer";
            case CellFormat.cfPercent:
                return "percent";
        }
        // Any enum value not matched above falls back to "string".
        return "string";
    }
    public static CellFormat FormatFromString(string format)
    {
        // Matching is case-sensitive, so "Date" or null reaches the default and yields cfString.
        switch (format)
        {
            case "string":
            case "cfString":
                return CellFormat.cfString;
            case "currency":
            case "cfCurrency":
                return CellFormat.cfCurrency;
            case "date":
            case "cfDate":
                return CellFormat.cfDate;
            case "decimal":
            case "cfDecimal":
                return CellFormat.cfDecimal;
            case "integer":
            case "cfInteger":
                return CellFormat.cfInteger;
            case "percent":
            case "cfPercent":
                return CellFormat.cfPercent;
            default:
                break;
        }
        return CellFormat.cfString;
    }
    public Cell() { }
}

public class CellAttr
{
    public string? Link { get; set; }
    public int Colspan { get; set; } = 1;
    public bool Bold { get; set; } = false;
    public bool Italic { get; set; } = false;
    public bool Underline { get; set; } = false;
    public int Lettergrootte { get; set; } = 10;
    public string Achtergrondkleur { get; set; } = "";
    /// <summary>
    /// The converter writes the member name, such as "cfDate", which FormatFromString also accepts.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public CellFormat Format
    {
        get
        {
            return _format;
        }
        set
        {
            _format = value;
            // For example, setting cfCurrency sets Decimals to 2; switching afterwards to cfString
            // keeps 2, because the default branch changes nothing.
            switch (_format)
            {
                case CellFormat.cfInteger: Decimals = 0; break;
                case CellFormat.cfDecimal:
                case CellFormat.cfPercent:
                case CellFormat.cfCurrency:
                    Decimals = 2; break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// The field starts at cfString without running the setter, so Decimals keeps its own default
    /// of 0.
    /// </summary>
    private CellFormat _format=CellFormat.cfString;
    public int Decimals { get; set; } = 0;
    public CellAttr() { }
}
