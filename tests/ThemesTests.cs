using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class ThemesTests
    {
        // Silverlight looks up the style of a control whose DefaultStyleKey is its own type in
        // its assembly's Themes/generic.xaml.
        [Theory]
        [InlineData("PerlinNoiseShader", "myButton", "myTabItem")]
        [InlineData("PerlinProject", "myCheckBox", "myTabItem")]
        public void ThemedControlsHaveAStyle(string assembly, params string[] controls)
        {
            XElement themes = XElement.Load(Assembly.Load(assembly).GetManifestResourceStream("Themes/generic.xaml"));
            string[] targets = themes.Elements().Select(style => (string)style.Attribute("TargetType")).ToArray();
            Assert.Equal(controls.Select(c => "themes:" + c).OrderBy(c => c), targets.OrderBy(c => c));
            Assert.Equal(assembly + ".Themes", themes.GetNamespaceOfPrefix("themes").NamespaceName.Split(':')[1]);
        }
    }
}
