/*
 * Contract for an object that can be told to disappear.
 */
using System.Timers;

namespace dalnetix.UI
{
    public interface IDisappearable
    {
        void Disappear();
    }
}
