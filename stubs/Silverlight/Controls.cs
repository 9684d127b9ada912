// Stand-in for Silverlight 4's controls (System.Windows.Controls and .Primitives): they hold
// their state and raise their events; there are no templates, layout or drawing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: InternalsVisibleTo("Host")]

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public object DefaultStyleKey { get; set; }
        public Brush Background { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        List<UIElement> children = new List<UIElement>();

        public Brush Background { get; set; }

        /// <summary>
        /// This is a plain list, so adding an element here does not set its Parent. In Silverlight,
        /// adding to a panel's Children makes the panel the child's parent.
        /// </summary>
        public List<UIElement> Children
        {
            get { return children; }
        }
    }

    public class GridLength
    {
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class Grid : Panel
    {
        List<RowDefinition> rowDefinitions = new List<RowDefinition>();

        public List<RowDefinition> RowDefinitions
        {
            get { return rowDefinitions; }
        }

        /// <summary>
        /// This does nothing in the stub, while Silverlight stores the Grid.Row value on the
        /// element.
        /// </summary>
        public static void SetRow(FrameworkElement element, int value)
        {
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Label : ContentControl
    {
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class TabItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class TabControl : Selector
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }

    public class ToggleButton : ButtonBase
    {
        /// <summary>
        /// This is a plain property here. In Silverlight, setting IsChecked also raises Checked or
        /// Unchecked.
        /// </summary>
        public bool? IsChecked { get; set; }
    }

    [ContentProperty("Items")]
    public class Selector : Control
    {
        List<object> items = new List<object>();
        int selectedIndex;

        public List<object> Items
        {
            get { return items; }
        }

        // As in Silverlight, a new index raises SelectionChanged.
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                {
                    return;
                }
                selectedIndex = value;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs());
                }
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}
