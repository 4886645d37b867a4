/*
 * Contract for a field that takes focus, keyboard commands and typed characters.
 */
namespace dalnetix
{
    public interface IAlphaField
    {
        bool _focus { get; set; }

        void onKeyboardCmd(int _cmd);

        void onKeyboardChar(string _char);
    }
}
