using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Host;
using Xunit;

// The programs share the runtime's static state (Application.Current, CompositionTarget), as one
// plug-in does, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Inside
    {
        // Reads a field of the page that the program keeps to itself.
        public static T Field<T>(object page, string name)
        {
            return (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
        }

        public static WriteableBitmap Bitmap(Plugin plugin, string image)
        {
            return (WriteableBitmap)((Image)plugin.RootVisual.FindName(image)).Source;
        }
    }
}
