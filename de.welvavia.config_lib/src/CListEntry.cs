/*
 * Holds an immutable id and name for the project list; ToString returns the name, so list controls
 * show it directly.
 */
namespace de.welvavia.config_lib
{
    /// <summary>
    /// ListEntry class for Project List
    /// </summary>
    public class CListEntry
    {
        private int id;
        private string name = string.Empty;

        public CListEntry(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int ID
        {
            get { return this.id; }
        }


        public string Name
        {
            get { return this.name; }
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
