/*
 * Runs the preparation steps of the output modules in a fixed order, then fetches COs through
 * Converter before Plugins reads them.
 */
namespace  Quadconverter {
    public sealed class Preparer {
        internal static void Prepare() {
            OutputFiles.Plugins.SetPlugins();
            OutputFiles.BuildingStructure.Prepare();
            OutputFiles.Functions.Prepare();
            OutputFiles.Menus.Prepare();
            OutputFiles.MyTouch.Prepare();
            OutputFiles.Browsers.Prepare();

            Converter.GetCOs();
            OutputFiles.Plugins.ReadCOs();
        }
    }
}
