/*
 * Declares the chart types DataSet and DataValue, which have no members.
 */
namespace dalnetix.UI.Module.Chart
{
    public class DataSet
    {
    }

    public class DataValue
    {
    }
}
