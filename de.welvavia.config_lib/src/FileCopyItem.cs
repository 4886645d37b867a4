namespace de.welvavia.config_lib
{
    /// <summary>
    /// a single file to copy from a source to a destination.
    /// </summary>
    internal class FileCopyItem
    {
        /// <summary>
        /// Source and destination are fixed at construction.
        /// </summary>
        private string src = string.Empty;
        private string dest = string.Empty;
        /// <summary>
        /// Never changed, so every item copies with overwrite.
        /// </summary>
        private bool overwrite = true;

        public FileCopyItem(string src, string dest)
        {
            this.src = src;
            this.dest = dest;
        }

        public string Src
        {
            get { return src; }
        }

        public string Dest
        {
            get { return dest; }
        }

        public bool Overwrite
        {
            get { return overwrite; }
        }
    }
}
