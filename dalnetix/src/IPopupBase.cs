/*
 * Contract for popups receiving key-down and key-up events with a primary flag.
 */
namespace dalnetix
{
    public interface IPopupBase
    {
        void onKeyDown(int _key, bool _isPrimary);

        void onKeyUp(int _key, bool _isPrimary);
    
    }
}
