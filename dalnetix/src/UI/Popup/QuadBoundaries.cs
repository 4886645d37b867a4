using dalnetix.Core.Attribute;
using Point = System.Windows.Point;

namespace dalnetix.UI.Popup
{
}
