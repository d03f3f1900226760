/*
 * Creates a clsChart in the chart's Tag on the first call and returns that same object afterwards;
 * cm only counts the first time.
 */
using System.Windows.Forms.DataVisualization.Charting;
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagCht {
	public static clsChart X_getTagCht(this Chart c, clsChart.E_ContextMenu cm = clsChart.E_ContextMenu.none) {
		if(c.Tag != null) { return (clsChart)c.Tag; }
		c.Tag = new clsChart(c, cm);
		return (clsChart)c.Tag;
	}
    }
}
