using System.Collections.Generic;

namespace dalnetix
{
    /// <summary>
    /// Single instance that plug-ins share with the client: the tile scaling the client sets and
    /// the tag writes the client sends on to the server.
    /// </summary>
    public class CQuadEnvironment
    {
        private static CQuadEnvironment myItem;
        public static CQuadEnvironment _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CQuadEnvironment();
                }
                return myItem;
            }
        }

        /// <summary>
        /// 0 = not scaled.
        /// </summary>
        public double scaleWidth = 0;
        public double scaleHeight = 0;

        /// <summary>
        /// 1 fills the tile, 2 fits the image into it.
        /// </summary>
        public int scaleCamera = 0;

        public delegate void DelegateOnWriteTag(int tag, double value);

        /// <summary>
        /// Set by the client; receives every tag write.
        /// </summary>
        public DelegateOnWriteTag onWriteTag = null;

        private Dictionary<int, double> myTags = new Dictionary<int, double>();

        public void writeTagNum(int tag, double value)
        {
            myTags[tag] = value;
            if (onWriteTag != null)
                onWriteTag(tag, value);
        }

        /// <summary>
        /// Writes 0 when the tag holds value, else value.
        /// </summary>
        public void toggleTagNum(int tag, double value)
        {
            double current;
            writeTagNum(tag, myTags.TryGetValue(tag, out current) && current == value ? 0 : value);
        }
    }
}
