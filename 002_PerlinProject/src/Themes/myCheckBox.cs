using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PerlinProject.Themes
{

    public partial class myCheckBox : CheckBox
    {

        // Registering a Dependency Property
        public static readonly DependencyProperty oCheckedBrushProperty = DependencyProperty.Register("CheckedBrush", typeof(Brush), typeof(myCheckBox),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0))));

        /// <summary>
        /// Both brushes default to opaque red.
        /// </summary>
        public static readonly DependencyProperty oFocusBorderBrushProperty = DependencyProperty.Register("FocusBorderBrush", typeof(Brush), typeof(myCheckBox),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0))));


        // This is a dependency property. That means you can set it via xaml instead of manually as this. and to respond to changes. observing the changes in the brush !
        public Brush CheckedBrush
        {
            get { return (Brush)this.GetValue(oCheckedBrushProperty); }
            set { this.SetValue(oCheckedBrushProperty, value); }
        }
        public Brush FocusBorderBrush
        {
            get { return (Brush)this.GetValue(oFocusBorderBrushProperty); }
            set { this.SetValue(oFocusBorderBrushProperty, value); }
        }

        public myCheckBox()
        {
            // This makes the control take the myCheckBox style from the theme instead of
            // CheckBox's.
            this.DefaultStyleKey = typeof(myCheckBox);
        }
    }
}
