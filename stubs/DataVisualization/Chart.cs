// Stand-in for the Windows Forms chart control (System.Windows.Forms.DataVisualization.Charting),
// whose Mono build is an empty shell (adding a chart area throws NotImplementedException). Only
// the members SelleLin's clsChart uses: the chart's data model (series and points, data binding
// to a DataTable, axes, zoom views and cursors). It renders nothing but its background.
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>
/// Keeps a chart's data model in memory. A chart owns named series, chart areas and legends. Adding
/// an area links its two cursors to the chart, so SetCursorPixelPosition does nothing until then.
/// An axis reports its visible range from its scale view, and each Zoom pushes the previous view,
/// so each ZoomReset goes back one level. DataBind fills series points from table rows.
/// </summary>
public enum SeriesChartType { Point, FastLine, Line }
public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
public enum MarkerStyle { None, Square, Circle }
public enum ChartValueType { Auto, Double }
public enum AxisType { Primary, Secondary }
public enum AxisEnabled { Auto, True, False }
public enum ScrollBarButtonStyles { None, SmallScroll, ResetZoom, All }

public class Chart : Control
{
    public SeriesCollection Series { get; } = new();
    public Chart() => ChartAreas = new ChartAreaCollection(this);
    public ChartAreaCollection ChartAreas { get; }
    public NamedCollection<Legend> Legends { get; } = new();
    public object? DataSource { get; set; }

    /// <summary>Fills every series that names its X and Y members from the rows of DataSource.</summary>
    public void DataBind()
    {
        // Any source other than a DataTable or DataView leaves the series unchanged, whereas the
        // library also binds other enumerable sources.
        DataTable? table = DataSource as DataTable ?? (DataSource as DataView)?.Table;
        if (table == null)
            return;
        foreach (Series s in Series)
        {
            if (s.XValueMember == "" || s.YValueMembers == "")
                continue;
            s.Points.Clear();
            foreach (DataRow row in table.Rows)
                s.Points.AddXY(Convert.ToDouble(row[s.XValueMember]), Convert.ToDouble(row[s.YValueMembers.Split(',')[0].Trim()]));
        }
    }
}

public interface INamed { string Name { get; } }

public class NamedCollection<T> : Collection<T> where T : INamed
{
    public T this[string name] => this.First(x => x.Name == name);
}

public class SeriesCollection : NamedCollection<Series> { }

public class ChartAreaCollection : NamedCollection<ChartArea>
{
    readonly Chart owner;
    internal ChartAreaCollection(Chart owner) => this.owner = owner;

    protected override void InsertItem(int index, ChartArea item)
    {
        item.CursorX.Chart = item.CursorY.Chart = owner;
        base.InsertItem(index, item);
    }
}

public class Legend : INamed
{
    public Legend(string name) => Name = name;
    public string Name { get; }
    public bool Enabled { get; set; } = true;
}

public class ChartArea : INamed
{
    public ChartArea(string name)
    {
        Name = name;
        CursorX = new Cursor(AxisX, false);
        CursorY = new Cursor(AxisY, true);
    }
    public string Name { get; }
    public Axis AxisX { get; } = new();
    public Axis AxisY { get; } = new();
    public Axis AxisY2 { get; } = new();
    public Cursor CursorX { get; }
    public Cursor CursorY { get; }
}

public class Grid { public bool Enabled { get; set; } = true; }
public class LabelStyle { public string Format { get; set; } = ""; }
public class AxisScrollBar { public ScrollBarButtonStyles ButtonStyle { get; set; } }

public class Axis
{
    public double Minimum { get; set; } = double.NaN;
    public double Maximum { get; set; } = double.NaN;
    public double Interval { get; set; }
    public string Title { get; set; } = "";
    public Color TitleForeColor { get; set; }
    public AxisEnabled Enabled { get; set; }
    public bool IsMarginVisible { get; set; } = true;
    public Grid MajorGrid { get; } = new();
    public LabelStyle LabelStyle { get; } = new();
    public AxisScaleView ScaleView { get; } = new();
    public AxisScrollBar ScrollBar { get; } = new();

    /// <summary>The visible range: the zoomed view, else Minimum..Maximum.</summary>
    internal (double min, double max) View()
        => ScaleView.IsZoomed ? (ScaleView.Position, ScaleView.Position + ScaleView.Size) : (Minimum, Maximum);
}

/// <summary>A zoomed view of an axis; each Zoom is kept so ZoomReset steps back one level.</summary>
public class AxisScaleView
{
    readonly Stack<(double position, double size)> history = new();
    public bool Zoomable { get; set; }
    public double MinSize { get; set; }
    public double SmallScrollSize { get; set; }
    public double Position { get; private set; } = double.NaN;
    public double Size { get; private set; } = double.NaN;
    public bool IsZoomed => !double.IsNaN(Size);

    public void Zoom(double viewStart, double viewEnd)
    {
        history.Push((Position, Size));
        Position = viewStart;
        Size = viewEnd - viewStart;
    }

    public void ZoomReset()
    {
        (Position, Size) = history.Count > 0 ? history.Pop() : (double.NaN, double.NaN);
    }
}

public class Cursor
{
    readonly Axis axis;
    readonly bool vertical;
    internal Cursor(Axis axis, bool vertical) { this.axis = axis; this.vertical = vertical; }
    public bool AutoScroll { get; set; }
    public double Interval { get; set; } = 1;
    public Color LineColor { get; set; }
    public double Position { get; set; } = double.NaN;

    /// <summary>Maps a pixel of the chart to a value on the visible range of the axis (the whole
    /// client area is the plot area), rounded to Interval. A point outside the chart leaves the
    /// cursor where it is.</summary>
    public void SetCursorPixelPosition(Point point, bool roundToBoundary)
    {
        if (Chart == null) return;
        var (min, max) = axis.View();
        double frac = vertical ? 1 - (double)point.Y / Chart.Height : (double)point.X / Chart.Width;
        if (frac < 0 || frac > 1 || double.IsNaN(min) || double.IsNaN(max)) return;
        double v = min + frac * (max - min);
        Position = Interval > 0 ? Math.Round(v / Interval) * Interval : v;
    }

    internal Chart? Chart { get; set; }
}

public class DataPoint
{
    public double XValue { get; set; }
    public double[] YValues { get; set; } = new double[1];
    public int MarkerSize { get; set; } = 5;
}

public class DataPointCollection : Collection<DataPoint>
{
    public int AddXY(double xValue, double yValue)
    {
        Add(new DataPoint { XValue = xValue, YValues = new[] { yValue } });
        return Count - 1;
    }
}

public class Series : INamed
{
    public Series(string name) => Name = name;
    public string Name { get; }
    public DataPointCollection Points { get; } = new();
    public Color BorderColor { get; set; }
    public int BorderWidth { get; set; } = 1;
    public string ChartArea { get; set; } = "";
    public SeriesChartType ChartType { get; set; }
    public ChartDashStyle BorderDashStyle { get; set; }
    public Color Color { get; set; }
    public string Legend { get; set; } = "";
    public Color MarkerColor { get; set; }
    public MarkerStyle MarkerStyle { get; set; }
    public int MarkerSize { get; set; } = 5;
    public ChartValueType XValueType { get; set; }
    public ChartValueType YValueType { get; set; }
    public string XValueMember { get; set; } = "";
    public string YValueMembers { get; set; } = "";
    public bool IsVisibleInLegend { get; set; } = true;
    public AxisType YAxisType { get; set; }
    public bool IsXValueIndexed { get; set; }
}
