/*
 * Lists the aggregation modes minimum, maximum and average for archived chart data.
 */
namespace dalnetix.UI.Module.Chart
{
    public enum ARCHIVE_AGGREGATION
    {
        MIN,
        MAX,
        AVERAGE,
    }
}
