/*
 * The members have the explicit values 1, 2 and 3, so an int cast gives those numbers rather than
 * 0-based values.
 */
namespace dalnetix.UI.Frame
{
    public enum DISPLAY_TYPE
    {
        dtSingle = 1,
        dtDouble = 2,
        dtTriple = 3,
    }
}
