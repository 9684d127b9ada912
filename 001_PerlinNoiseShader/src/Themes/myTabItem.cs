/*
 * A TabItem that takes its default style keyed by its own type and adds a ClickedBorderBrush
 * dependency property, which starts as an opaque white solid brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PerlinNoiseShader.Themes
{
    public class myTabItem : TabItem
    {
        public myTabItem()
        {
            // Keys the theme style lookup to myTabItem rather than TabItem.
            this.DefaultStyleKey = typeof(myTabItem);
        }

        public Brush ClickedBorderBrush
        {
            get { return (Brush)GetValue(ClickedBorderBrushProperty); }
            set { SetValue(ClickedBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ClickedBorderBrushProperty =
                DependencyProperty.Register(
            "ClickedBorderBrush",
            typeof(Brush),
            typeof(myTabItem),
            new PropertyMetadata(new SolidColorBrush(
            Color.FromArgb(255, 255, 255, 255))));
        
    }
}
