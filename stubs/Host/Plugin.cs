// Stand-in for the Silverlight browser plug-in, which is not served by any registry: it starts one
// of the programs (App, Startup, Loaded on the RootVisual) and hands it the user's events, one a
// line, as the plug-in would. An exception from a handler goes to Application.UnhandledException,
// and the dispatcher's queue runs after each event.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StbImageWriteSharp;

namespace Host
{
    public class Plugin
    {
        Application app;

        public Plugin(string program)
        {
            CompositionTarget.Clear();
            app = (Application)Activator.CreateInstance(Assembly.Load(program).GetType(program + ".App"));
            Handle(delegate { Raise(app, "Startup", new StartupEventArgs()); });
            Handle(delegate { Raise(app.RootVisual, "Loaded", new RoutedEventArgs()); });
        }

        public FrameworkElement RootVisual
        {
            get { return (FrameworkElement)app.RootVisual; }
        }

        public static void Main(string[] args)
        {
            Plugin plugin = new Plugin(args[0]);
            Console.WriteLine("started " + args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(plugin.Run(line));
            }
        }

        // Plays one host event and says what it did.
        public string Run(string line)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return "";
            }
            if (w[0] == "frames")
            {
                int errors = 0;
                string first = null;
                for (int i = int.Parse(w[1]); i > 0; i--)
                {
                    // Silverlight passes a RenderingEventArgs to Rendering handlers. This stub
                    // passes EventArgs.Empty, so a handler that casts its argument to
                    // RenderingEventArgs fails here.
                    string error = Handle(delegate { Raise(typeof(CompositionTarget), "Rendering", EventArgs.Empty); });
                    errors += error == null ? 0 : 1;
                    first = first ?? error;
                }
                return w[1] + " frames" + (errors == 0 ? "" : ", " + errors + " unhandled errors, first: " + first);
            }
            if (w[0] == "key")
            {
                Key key;
                if (!Enum.TryParse(w[1], out key))
                {
                    return "unknown key " + w[1];
                }
                // The key goes only to the RootVisual's KeyDown. Silverlight raises it on the
                // element with focus and bubbles it up to the root.
                return "key " + key + Said(Handle(delegate { Raise(app.RootVisual, "KeyDown", new KeyEventArgs(key)); }));
            }
            FrameworkElement element = w.Length > 1 ? RootVisual.FindName(w[1]) as FrameworkElement : null;
            if (element == null)
            {
                return "unknown name in: " + line;
            }
            string said;
            switch (w[0])
            {
                case "select":
                    said = Handle(delegate { ((Selector)element).SelectedIndex = int.Parse(w[2]); });
                    break;
                case "click":
                    ToggleButton toggle = element as ToggleButton;
                    if (toggle != null)
                    {
                        // A toggle here never becomes null, unlike a Silverlight ToggleButton with
                        // IsThreeState. Null and false both turn to true, and true turns to false.
                        toggle.IsChecked = toggle.IsChecked != true;
                    }
                    said = Handle(delegate { Raise(element, "Click", new RoutedEventArgs()); });
                    break;
                case "down":
                    said = Route(element, "MouseLeftButtonDown", new MouseButtonEventArgs(At(w)));
                    break;
                case "up":
                    said = Route(element, "MouseLeftButtonUp", new MouseButtonEventArgs(At(w)));
                    break;
                case "move":
                    said = Route(element, "MouseMove", new MouseEventArgs(At(w)));
                    break;
                case "leave":
                    // The pointer leaves the plug-in, so it leaves the element and all that holds it.
                    said = Route(element, "MouseLeave", new MouseEventArgs(new Point()));
                    break;
                case "show":
                    return Show(w[1], element);
                case "save":
                    WriteableBitmap bitmap = ((Image)element).Source as WriteableBitmap;
                    if (bitmap == null)
                    {
                        return w[1] + " has no bitmap";
                    }
                    Save(bitmap, w[2]);
                    return "saved " + w[1] + " " + bitmap.PixelWidth + "x" + bitmap.PixelHeight + " to " + w[2];
                default:
                    return "unknown command in: " + line;
            }
            return line + Said(said) + "; " + Show(w[1], element);
        }

        static string Said(string error)
        {
            return error == null ? "" : ", unhandled error: " + error;
        }

        static Point At(string[] w)
        {
            return new Point(double.Parse(w[2], CultureInfo.InvariantCulture), double.Parse(w[3], CultureInfo.InvariantCulture));
        }

        static string Show(string name, FrameworkElement element)
        {
            string s = name + ": " + element.GetType().Name;
            if (element is ContentControl)
            {
                s += " Content=" + ((ContentControl)element).Content;
            }
            if (element is ToggleButton)
            {
                s += " IsChecked=" + ((ToggleButton)element).IsChecked;
            }
            if (element is Selector)
            {
                s += " SelectedIndex=" + ((Selector)element).SelectedIndex;
            }
            if (element is Image && ((Image)element).Source is BitmapSource)
            {
                BitmapSource source = (BitmapSource)((Image)element).Source;
                s += " image " + source.PixelWidth + "x" + source.PixelHeight;
            }
            return s + " Visibility=" + element.Visibility;
        }

        // Mouse events go to the element, then up through its parents until one handles them.
        string Route(FrameworkElement element, string name, MouseEventArgs e)
        {
            return Handle(delegate
            {
                for (; element != null && !(e is MouseButtonEventArgs && ((MouseButtonEventArgs)e).Handled); element = element.Parent)
                {
                    Raise(element, name, e);
                }
            });
        }

        static void Raise(object target, string name, EventArgs e)
        {
            Type type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    Delegate handler = (Delegate)field.GetValue(target is Type ? null : target);
                    if (handler != null)
                    {
                        handler.DynamicInvoke(target is Type ? null : target, e);
                    }
                    return;
                }
            }
        }

        // Runs a handler as the plug-in does: an exception goes to Application.UnhandledException,
        // then the dispatcher's queue runs. Returns the exception's message, if any.
        string Handle(Action action)
        {
            string error = null;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException ? ex.InnerException : ex;
                error = inner.Message;
                ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(inner, false);
                Raise(app, "UnhandledException", e);
                if (!e.Handled)
                {
                    error += " (not handled)";
                }
            }
            while (Deployment.Current.Dispatcher.queue.Count > 0)
            {
                Deployment.Current.Dispatcher.queue.Dequeue()();
            }
            return error;
        }

        // Pixels are premultiplied ARGB; PNG takes straight RGBA.
        static void Save(WriteableBitmap bitmap, string file)
        {
            byte[] data = new byte[bitmap.Pixels.Length * 4];
            for (int i = 0; i < bitmap.Pixels.Length; i++)
            {
                int p = bitmap.Pixels[i];
                int a = (p >> 24) & 0xFF;
                for (int c = 0; c < 3; c++)
                {
                    int v = (p >> (16 - 8 * c)) & 0xFF;
                    data[4 * i + c] = (byte)(a == 0 ? 0 : Math.Min(255, v * 255 / a));
                }
                data[4 * i + 3] = (byte)a;
            }
            using (Stream stream = File.Create(file))
            {
                new ImageWriter().WritePng(data, bitmap.PixelWidth, bitmap.PixelHeight, ColorComponents.RedGreenBlueAlpha, stream);
            }
        }
    }
}
