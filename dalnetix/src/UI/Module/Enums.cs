/*
 * Declares layout layers, where LAYER_BOTH has the value 3 counting from 0, and five bar colors.
 */
namespace dalnetix.UI.Module
{
    public enum LAYOUT_TYPE
    {
        LAYER_SINGLE = 0,
        LAYER_1,
        LAYER_2,
        LAYER_BOTH,
    }

    public enum BAR_COLOR
    {
        RED,
        GREEN,
        BLUE,
        YELLOW,
        GRAY,
    }
}
