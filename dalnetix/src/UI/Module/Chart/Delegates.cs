/*
 * Declares chart callbacks. Three take a layer index together with a data set or value, and one
 * signals that a request is complete.
 */
namespace dalnetix.UI.Module.Chart
{
    public delegate void DelegateOnData(int layer, DataSet dataset);

    public delegate void DelegateOnDataValue(int layer, DataValue value);

    public delegate void DelegateOnCurrentValue(int layer, DataValue value);

    public delegate void DelegateOnRequestComplete();
}
