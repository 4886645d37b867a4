/*
 * Reads a figure's width, height, anchors and padding from the attributes of one XML element,
 * once, in the constructor, and exposes them read-only. Width, height and padding strings go
 * through XmlWpfConversionUtils, and the anchors go through a Parse extension called on the
 * current field value.
 */
using System.Windows;
using System.Xml;

using dalnetix.Core.Extension;

namespace dalnetix.UI.Util
{
    public sealed class FigureData
    {
        private FigureLength width;

        private FigureLength height;

        private FigureHorizontalAnchor horizontalAnchor;

        private FigureVerticalAnchor verticalAnchor;

        public FigureData(XmlReader xml)
        {
            LoadData(xml);
        }

        public FigureLength Width
        {
            get { return width; }
        }

        public FigureLength Height
        {
            get { return height; }
        }

        public FigureHorizontalAnchor HorizontalAnchor
        {
            get { return horizontalAnchor; }
        }

        public FigureVerticalAnchor VerticalAnchor
        {
            get { return verticalAnchor; }
        }

        public Thickness Padding
        {
            get;
            private set;
        }

        private void LoadData(XmlReader xml)
        {
            // MoveToContent skips leading non-content nodes so the attributes are read from the
            // element itself, and the reader is left on that element.
            xml.MoveToContent();

            // With no attributes, every value keeps its default and Padding is zero on all sides.
            // A single missing attribute reaches its converter as null, so a missing width, height
            // or padding yields zero.
            if (xml.HasAttributes)
            {
                width = XmlWpfConversionUtils.CreateFigureLength(xml.GetAttribute("width"));
                height = XmlWpfConversionUtils.CreateFigureLength(xml.GetAttribute("height"));

                horizontalAnchor = horizontalAnchor.Parse<FigureHorizontalAnchor>(xml.GetAttribute("horizontalAnchor"));
                verticalAnchor = verticalAnchor.Parse<FigureVerticalAnchor>(xml.GetAttribute("verticalAnchor"));

                Padding = XmlWpfConversionUtils.CreateThickness(xml.GetAttribute("padding"));
            }
        }
    }
}
