// Written by hand in place of the part that Silverlight's build generates from the XAML.
namespace VoxelSpacing
{
    public partial class MainPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        internal System.Windows.Controls.Image myImage;

        internal System.Windows.Controls.Label label1;

        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/VoxelSpacing;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.myImage = ((System.Windows.Controls.Image)(this.FindName("myImage")));
            this.label1 = ((System.Windows.Controls.Label)(this.FindName("label1")));
        }
    }
}
