// Stand-in for Silverlight 4's shapes (System.Windows.Shapes): they hold their values; nothing
// draws them.
using System;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Stretch Stretch { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape
    {
    }

    public class Ellipse : Shape
    {
    }
}
