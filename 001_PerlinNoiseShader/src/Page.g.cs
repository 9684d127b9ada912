// Written by hand in place of the part that Silverlight's build generates from the XAML.
namespace PerlinNoiseShader
{
    public partial class Page
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        internal System.Windows.Controls.TabControl myTabControl;

        internal PerlinNoiseShader.Themes.myTabItem myTabItem;

        internal System.Windows.Controls.Image myImage1;

        internal System.Windows.Controls.Image myImage2;

        internal System.Windows.Controls.Image myImage3;

        internal System.Windows.Controls.Image myImage4;

        internal System.Windows.Controls.Image myImage5;

        internal PerlinNoiseShader.Themes.myButton playButton;

        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/PerlinNoiseShader;component/Page.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.myTabControl = ((System.Windows.Controls.TabControl)(this.FindName("myTabControl")));
            this.myTabItem = ((PerlinNoiseShader.Themes.myTabItem)(this.FindName("myTabItem")));
            this.myImage1 = ((System.Windows.Controls.Image)(this.FindName("myImage1")));
            this.myImage2 = ((System.Windows.Controls.Image)(this.FindName("myImage2")));
            this.myImage3 = ((System.Windows.Controls.Image)(this.FindName("myImage3")));
            this.myImage4 = ((System.Windows.Controls.Image)(this.FindName("myImage4")));
            this.myImage5 = ((System.Windows.Controls.Image)(this.FindName("myImage5")));
            this.playButton = ((PerlinNoiseShader.Themes.myButton)(this.FindName("playButton")));
        }
    }
}
