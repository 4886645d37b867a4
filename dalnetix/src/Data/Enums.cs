/*
 * Declares enums for color space, RGB channel combinations, RGB value range, shape kind and client
 * kind. The first three sit in dalnetix.Data, and the last two sit in the root dalnetix namespace.
 */
using dalnetix.Core.Attribute;

namespace dalnetix.Data
{
    public enum ColorSpace
    {
        HSB,
        HSV,
    }

    public enum RGB_COLOR
    {
        RED,
        GREEN,
        BLUE,
        RED_GREEN,
        RED_BLUE,
        GREEN_BLUE,
        RED_GREEN_BLUE
    }

    public enum RGB_RANGE
    {
        R_100,
        R_255,
    }
}

namespace dalnetix
{
    public enum SHAPE_TYPE
    {
        RECTANGLE,
        CIRCLE,
        ELLIPSE,
        BORDER,
    }

    public enum clientType
    {
        ctUnknown,
        ctQuadClient,
        ctPluginClient,
    }
}
