using System.Windows.Markup;

namespace dalnetix.Core.XAMLImport.Extentions
{
}
