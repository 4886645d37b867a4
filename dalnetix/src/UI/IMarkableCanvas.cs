/*
 * Contract for a canvas that can be marked and unmarked.
 */
namespace dalnetix.UI
{
    public interface IMarkableCanvas
    {
        void Mark();

        void Unmark();
    }
}
