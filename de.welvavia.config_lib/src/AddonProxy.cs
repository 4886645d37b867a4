/*
 * Creates a plain add-on record that holds only the given file path.
 */
namespace de.welvavia.config_lib
{
    public class AddonProxy : CBasePlugIn
    {
        public AddonProxy(string filePath)
        {
            this.FilePath = filePath;
        }
    }
}
