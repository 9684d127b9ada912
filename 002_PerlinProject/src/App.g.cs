// Written by hand in place of the part that Silverlight's build generates from the XAML.
namespace PerlinProject
{
    public partial class App
    {
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/PerlinProject;component/App.xaml", System.UriKind.Relative));
        }
    }
}
