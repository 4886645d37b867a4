using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace dalnetix
{
    /// <summary>
    /// Place and size of a button, from the attributes left, top, width and height of its design
    /// element. The reader is left where it is.
    /// </summary>
    public class CButtonData
    {
        public double left, top, width, height;

        public CButtonData(XmlReader xml)
        {
            left = read(xml, "left");
            top = read(xml, "top");
            width = read(xml, "width");
            height = read(xml, "height");
        }

        private static double read(XmlReader xml, string name)
        {
            double value;
            double.TryParse(xml.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }

    /// <summary>
    /// A WPF button on a canvas that raises its key when clicked.
    /// </summary>
    public class CButton
    {
        public delegate void DelegateOnClickKey(int key);

        private Button myButton;
        private Canvas myCanvas;

        public static CButton create(CButtonData data, Canvas canvas, DelegateOnClickKey onClick, int key)
        {
            CButton btn = new CButton();
            btn.myCanvas = canvas;
            btn.myButton = new Button();
            btn.myButton.Width = data.width;
            btn.myButton.Height = data.height;
            Canvas.SetLeft(btn.myButton, data.left);
            Canvas.SetTop(btn.myButton, data.top);
            btn.myButton.Click += delegate { onClick(key); };
            canvas.Children.Add(btn.myButton);
            return btn;
        }

        public bool _visible
        {
            get { return myButton.Visibility == Visibility.Visible; }
            set { myButton.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public string _text
        {
            set { myButton.Content = value; }
        }

        public void clear()
        {
            myCanvas.Children.Remove(myButton);
        }
    }
}
