/*
 * Contract for a popup parent that exposes a read-only top offset.
 */
namespace dalnetix.UI
{
    public interface IPopupVisualParent
    {
        double TopOffset
        {
            get;
        }
    }
}
