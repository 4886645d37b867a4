/*
 * Contract for a container notified of keyboard commands and value changes.
 */
namespace dalnetix
{
    public interface IAlphaFieldContainer
    {
        void onKeyboardCmd(int _cmd, int _key);

        void onValueChanged();
    }
}
