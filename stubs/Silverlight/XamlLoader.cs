// Stand-in for Silverlight 4's XAML parser behind Application.LoadComponent: reads the XAML
// embedded in the component's assembly, creates the elements, sets the attributes from text,
// hooks event attributes to the component's methods by name and registers x:Name values for
// FindName. No styles, templates, bindings or markup extensions.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Only a name from Colors becomes a brush in this stub, unlike Silverlight, which also reads
    /// hex colour strings for a Brush.
    /// </summary>
    static class XamlLoader
    {
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        const BindingFlags Handlers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // "/Assembly;component/Path"
        internal static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(parts[0]);
            using (var stream = assembly.GetManifestResourceStream(parts[1]))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("No XAML resource " + resourceLocator);
                }
                Fill(component, XElement.Load(stream), component);
            }
        }

        static void Fill(object target, XElement element, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name.LocalName == "Class")
                {
                    continue;
                }
                if (attribute.Name.LocalName == "Name")
                {
                    ((FrameworkElement)component).names[attribute.Value] = target;
                    continue;
                }
                SetAttribute(target, attribute.Name.LocalName, attribute.Value, component);
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    // Property element, e.g. Grid.RowDefinitions: its children go into that property.
                    object property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1)).GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        ((IList)property).Add(Create(item, target, component));
                    }
                    continue;
                }
                PropertyInfo content = target.GetType().GetProperty(target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name);
                object value = Create(child, target, component);
                if (content.GetValue(target) is IList list)
                {
                    list.Add(value);
                }
                else
                {
                    content.SetValue(target, value);
                }
            }
        }

        static object Create(XElement element, object parent, object component)
        {
            string ns = element.Name.NamespaceName;
            Type type;
            if (ns.StartsWith("clr-namespace:"))
            {
                string clrNamespace = ns.Substring("clr-namespace:".Length).Split(';')[0];
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(clrNamespace + "." + element.Name.LocalName))
                    .First(t => t != null);
            }
            else
            {
                type = typeof(XamlLoader).Assembly.GetTypes().First(t => t.IsPublic && t.Name == element.Name.LocalName);
            }
            object value = Activator.CreateInstance(type);
            if (value is FrameworkElement child && parent is FrameworkElement)
            {
                child.Parent = (FrameworkElement)parent;
            }
            Fill(value, element, component);
            return value;
        }

        static void SetAttribute(object target, string name, string text, object component)
        {
            if (name.Contains('.'))
            {
                // Attached property, e.g. Grid.Row: the owner's static setter takes it.
                string owner = name.Substring(0, name.IndexOf('.'));
                MethodInfo setter = typeof(XamlLoader).Assembly.GetTypes().First(t => t.Name == owner)
                    .GetMethod("Set" + name.Substring(owner.Length + 1));
                setter.Invoke(null, new[] { target, FromText(setter.GetParameters()[1].ParameterType, text) });
                return;
            }
            EventInfo e = target.GetType().GetEvent(name);
            if (e != null)
            {
                MethodInfo handler = component.GetType().GetMethod(text, Handlers);
                e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            property.SetValue(target, FromText(property.PropertyType, text));
        }

        static object FromText(Type type, string text)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object) || type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Brush))
            {
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(text).GetValue(null));
            }
            // Only a single number becomes a uniform Thickness in this stub, unlike Silverlight,
            // which also reads two or four comma-separated values.
            if (type == typeof(Thickness))
            {
                return new Thickness(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(GridLength))
            {
                // "*" or "Auto": there is no layout here to use it.
                return new GridLength();
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
