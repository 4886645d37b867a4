/*
 * Lays out a left arrow button, a title and a right arrow button in a horizontal row. Each arrow
 * click goes to the action passed to run, which must be called before the panel shows anything.
 */
using System;
using System.Windows.Controls;

namespace dalnetix
{
    /// <summary>
    /// A title between a left and a right arrow; an arrow calls its handler while active.
    /// </summary>
    public class CQuadSubControl : StackPanel
    {
        private Button myLeft = new Button();
        private Button myRight = new Button();
        private TextBlock myTitle = new TextBlock();

        public void run(Action onLeft, Action onRight)
        {
            Orientation = Orientation.Horizontal;
            myLeft.Content = "<";
            myRight.Content = ">";
            myLeft.Click += delegate { onLeft(); };
            myRight.Click += delegate { onRight(); };
            Children.Add(myLeft);
            Children.Add(myTitle);
            Children.Add(myRight);
        }

        /// <summary>
        /// A disabled WPF button raises no Click, so setting false stops the matching action.
        /// </summary>
        public bool _leftActive
        {
            set { myLeft.IsEnabled = value; }
        }

        public bool _rightActive
        {
            set { myRight.IsEnabled = value; }
        }

        public string _text
        {
            set { myTitle.Text = value; }
        }

        public void clear()
        {
            Children.Clear();
        }
    }
}
