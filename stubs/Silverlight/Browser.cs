// Stand-in for Silverlight 4's browser bridge (System.Windows.Browser): there is no page, so a
// script handed to the window goes to standard error, where the browser's error display would be.
using System;

namespace System.Windows.Browser
{
    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }

    public static class HtmlPage
    {
        static HtmlWindow window = new HtmlWindow();

        public static HtmlWindow Window
        {
            get { return window; }
        }
    }
}
