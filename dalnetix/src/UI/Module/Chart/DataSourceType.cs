/*
 * Lists the chart data source spans: 24 hours, 7 days, 28 days and 52 weeks.
 */
namespace dalnetix.UI.Module.Chart
{
    public enum DataSourceType
    {
        bar_24h,
        bar_7d,
        bar_28d,
        bar_52w
    }
}
