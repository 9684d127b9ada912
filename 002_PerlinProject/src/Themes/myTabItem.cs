using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinProject.Themes
{
    public partial class myTabItem : TabItem
    {
        public myTabItem()
        {
            // DefaultStyleKey makes the control look up its own template under this type instead
            // of TabItem's.
            this.DefaultStyleKey = typeof(myTabItem);
        }

        /// <summary>
        /// The default border brush is opaque white.
        /// </summary>
        public static DependencyProperty ClickedBorderBrushProperty = DependencyProperty.Register("ClickedBorderBrush", typeof(Brush), typeof(myTabItem),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));


        // This is a dependency property. That means you can set it via xaml instead of manually as this. and to respond to changes. observing the changes in the brush !
        public Brush ClickedBorderBrush
        {
            get { return (Brush)GetValue(ClickedBorderBrushProperty); }
            set { SetValue(ClickedBorderBrushProperty, value); }
        }


        /// <summary>
        /// The default mouse-over colour is opaque white.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Color), typeof(myTabItem),
            new PropertyMetadata(Color.FromArgb(255, 255, 255, 255)));

        public Color MouseOverColor
        {
            get { return (Color)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
