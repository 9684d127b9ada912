/*
 * Defines a Button subclass whose default style is looked up under its own type, adding a
 * MouseOverBackground brush property that a style or template can read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PerlinNoiseShader.Themes
{
    public class myButton : Button
    {
        public myButton()
            :base()
        {
            this.DefaultStyleKey = typeof(myButton);
        }

        public Brush MouseOverBackground
        {
            get
            {
                return (Brush)GetValue(MouseOverBackgroundProperty);
            }
            set
            {
                SetValue(MouseOverBackgroundProperty, value);
            }
        }

        /// <summary>
        /// The default is one white brush object, shared by every instance that has not set its own
        /// value.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty =
        DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(myButton),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
    }
}
