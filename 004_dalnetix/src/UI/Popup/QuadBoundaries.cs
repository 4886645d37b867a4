using dalnetix.Core.Attribute;
using dalnetix.Core.Logging;
using Point = System.Windows.Point;

namespace dalnetix.UI.Popup
{
}
