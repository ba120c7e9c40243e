/*
 * Plain data holders describing a chart: its type, names, grid position with pixel offsets, pixel
 * size, and a list of series.
 */
namespace Datasheet;

public class ChartPosition
{
    public int Row { get; set; }=0;
    public int RowOffsetPixels { get; set; }=0;
    public int Col { get; set; }=0;
    public int ColOffsetPixels { get; set; }=0;

    public ChartPosition() { }
}

public class ChartDimensions{
    public int Width { get; set; }=100;
    public int Height { get; set; }=100;

    public ChartDimensions() { }
}

public class Serie
{
    /// <summary>
    /// Both ranges start as new objects rather than null.
    /// </summary>
    public Range YRange { get; set; }=new();
    public Range XRange { get; set; }=new();

    public Serie() { }
}

public class Chart
{
    public ChartType Type { get; set; }=ChartType.Line;
    public string Name { get; set; }="";
    public string Title { get; set; }="";
    public ChartPosition Position { get; set; }=new();
    public ChartDimensions Dimensions { get; set; }=new();
    /// <summary>
    /// Series starts as an empty list, never null.
    /// </summary>
    public List<Serie> Series { get; set; }=new();
}
