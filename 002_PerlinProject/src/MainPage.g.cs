// Written by hand in place of the part that Silverlight's build generates from the XAML.
namespace PerlinProject
{
    public partial class MainPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        internal System.Windows.Controls.TabControl TabControl1;

        internal System.Windows.Controls.Image myImage1;

        internal System.Windows.Controls.Image myImage2;

        internal System.Windows.Controls.Image myImage3;

        internal System.Windows.Controls.Image myImage4;

        internal System.Windows.Controls.Image myImage5;

        internal PerlinProject.Themes.myCheckBox checkBox1;

        internal PerlinProject.Themes.myCheckBox checkBox2;

        internal PerlinProject.Themes.myCheckBox checkBox3;

        internal PerlinProject.Themes.myCheckBox checkBox4;

        internal PerlinProject.Themes.myCheckBox checkBox5;

        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/PerlinProject;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TabControl1 = ((System.Windows.Controls.TabControl)(this.FindName("TabControl1")));
            this.myImage1 = ((System.Windows.Controls.Image)(this.FindName("myImage1")));
            this.myImage2 = ((System.Windows.Controls.Image)(this.FindName("myImage2")));
            this.myImage3 = ((System.Windows.Controls.Image)(this.FindName("myImage3")));
            this.myImage4 = ((System.Windows.Controls.Image)(this.FindName("myImage4")));
            this.myImage5 = ((System.Windows.Controls.Image)(this.FindName("myImage5")));
            this.checkBox1 = ((PerlinProject.Themes.myCheckBox)(this.FindName("checkBox1")));
            this.checkBox2 = ((PerlinProject.Themes.myCheckBox)(this.FindName("checkBox2")));
            this.checkBox3 = ((PerlinProject.Themes.myCheckBox)(this.FindName("checkBox3")));
            this.checkBox4 = ((PerlinProject.Themes.myCheckBox)(this.FindName("checkBox4")));
            this.checkBox5 = ((PerlinProject.Themes.myCheckBox)(this.FindName("checkBox5")));
        }
    }
}
