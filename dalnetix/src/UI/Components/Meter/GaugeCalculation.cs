using System.Windows;
using System.Windows.Controls;

using dalnetix.Core;
using dalnetix.Core.Extension;

namespace dalnetix.UI.Components.Meter
{
}
