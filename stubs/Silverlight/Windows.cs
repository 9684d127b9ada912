// Stand-in for the Silverlight 4 runtime (System.Windows): Silverlight is not served by any
// registry. Plain work only: values kept per instance, no layout, no renderer.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
    }

    public class PropertyMetadata
    {
        internal object defaultValue;

        public PropertyMetadata(object defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// The callback is dropped, so SetValue never calls it. Silverlight calls it when the
        /// property's value changes.
        /// </summary>
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
            : this(defaultValue)
        {
        }
    }

    public class DependencyProperty
    {
        internal string name;
        internal PropertyMetadata metadata;

        // No duplicate check: the effects register their properties once per instance.
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty() { name = name, metadata = typeMetadata };
        }
    }

    public class DependencyObject
    {
        Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (values.TryGetValue(dp, out value))
            {
                return value;
            }
            return dp.metadata == null ? null : dp.metadata.defaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }
    }

    public struct Size
    {
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped, unlike Silverlight's Rect, which keeps its position and size.
        /// </summary>
        public Rect(double x, double y, double width, double height) : this()
        {
        }
    }

    public struct Thickness
    {
        /// <summary>
        /// The length is dropped, unlike Silverlight's Thickness, which sets all four sides to it.
        /// </summary>
        public Thickness(double uniformLength) : this()
        {
        }
    }

    public enum Visibility { Visible, Collapsed }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Effect Effect { get; set; }
        public Geometry Clip { get; set; }
        public Visibility Visibility { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;

        public void Measure(Size availableSize)
        {
        }

        public void Arrange(Rect finalRect)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> names = new Dictionary<string, object>();

        /// <summary>
        /// Width and Height start at 0 here, where Silverlight starts them at NaN (auto size).
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Cursor Cursor { get; set; }
        public FrameworkElement Parent { get; internal set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object element;
            names.TryGetValue(name, out element);
            return element;
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool isTerminating)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary
    {
    }

    public class Settings
    {
        public int MaxFrameRate { get; set; }
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        Settings settings = new Settings();

        public Settings Settings
        {
            get { return settings; }
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public class Deployment
    {
        static Deployment current = new Deployment();
        Dispatcher dispatcher = new Dispatcher();

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// The text goes to the console and nothing is returned. Silverlight shows a modal dialog
        /// and returns a MessageBoxResult.
        /// </summary>
        public static void Show(string messageText)
        {
            Console.WriteLine(messageText);
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal Queue<Action> queue = new Queue<Action>();

        /// <summary>
        /// Nothing is returned, where Silverlight returns a DispatcherOperation. The action runs
        /// only when the host empties the queue after each event.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.Windows.Ink
{
    // Named only by a using in the programs.
    class Stroke
    {
    }
}

namespace System.Windows.Documents
{
    // Named only by a using in the programs.
    class Run
    {
    }
}
