// Stand-in for Silverlight 4's input types (System.Windows.Input): the host stand-in fills the
// event arguments from the events it reads.
using System;

namespace System.Windows.Input
{
    public enum Key { None, Space, Left, Up, Right, Down, A, B, G, Q, R, S, W }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        Point position;

        public MouseEventArgs(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// relativeTo is ignored, and the host's point comes back as given. Silverlight converts
        /// the position into that element's coordinates.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return position;
        }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(Point position)
            : base(position)
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class Cursor
    {
    }

    public static class Cursors
    {
        static Cursor arrow = new Cursor(), wait = new Cursor();

        public static Cursor Arrow { get { return arrow; } }
        public static Cursor Wait { get { return wait; } }
    }
}
