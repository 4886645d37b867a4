/*
 * Declares memberless shape types; MovableCircleSector derives from CircleSector.
 */
using System;

namespace dalnetix.UI.Shape
{
    public class MeterEventArgs : EventArgs
    {
    }

    public class CircleSector
    {
    }

    public class MovableCircleSector : CircleSector
    {
    }
}
