/*
 * Contract for a circular gauge part that can be enabled or disabled.
 */
namespace dalnetix.UI.Components.Meter
{
    public interface IGaugeCircle
    {
        void setEnabled(bool _enabled);
    }
}
