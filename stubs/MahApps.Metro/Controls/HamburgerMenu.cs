// Stand-in for MahApps.Metro's HamburgerMenu: a list of items beside the content; picking an item raises ItemInvoked.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The look is Themes/Generic.xaml: the list (ItemsSource shown with ItemTemplate) on the left and
    /// Content, shown with ContentTemplate, on the right. The pane is always shown in full.
    /// </summary>
    [TemplatePart(Name = ButtonsListViewPart, Type = typeof(ListBox))]
    public class HamburgerMenu : ContentControl
    {
        private const string ButtonsListViewPart = "PART_ButtonsListView";

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(HamburgerMenu), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(HamburgerMenu), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(HamburgerMenu), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private ListBox buttonsListView;

        static HamburgerMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
        }

        public event EventHandler<HamburgerMenuItemInvokedEventArgs> ItemInvoked;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsPaneOpen
        {
            get => (bool)GetValue(IsPaneOpenProperty);
            set => SetValue(IsPaneOpenProperty, value);
        }

        /// <summary>
        /// An item already selected when the template is applied (SelectedIndex set in XAML) is
        /// invoked once, so its content shows from the start.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (buttonsListView != null)
            {
                buttonsListView.SelectionChanged -= ButtonsListView_SelectionChanged;
            }

            base.OnApplyTemplate();

            buttonsListView = GetTemplateChild(ButtonsListViewPart) as ListBox;
            if (buttonsListView != null)
            {
                buttonsListView.SelectionChanged += ButtonsListView_SelectionChanged;
                if (buttonsListView.SelectedItem != null)
                {
                    RaiseItemInvoked(buttonsListView.SelectedItem);
                }
            }
        }

        private void ButtonsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes inside an item template bubble up here too; only the list's own count.
            if (e.OriginalSource == buttonsListView && buttonsListView.SelectedItem != null)
            {
                RaiseItemInvoked(buttonsListView.SelectedItem);
            }
        }

        private void RaiseItemInvoked(object item)
        {
            ItemInvoked?.Invoke(this, new HamburgerMenuItemInvokedEventArgs { InvokedItem = item, IsItemOptions = false });
        }
    }

    /// <summary>
    /// IsItemOptions tells an options item from a main item; this menu has only main items.
    /// </summary>
    public class HamburgerMenuItemInvokedEventArgs : EventArgs
    {
        public object InvokedItem { get; internal set; }

        public bool IsItemOptions { get; internal set; }
    }

    /// <summary>
    /// A menu entry: Label is listed, Tag carries what the content shows (e.g. a view).
    /// </summary>
    public class HamburgerMenuItem
    {
        public string Label { get; set; }

        public object Tag { get; set; }

        public override string ToString() => Label;
    }

    public class HamburgerMenuItemCollection : System.Collections.ObjectModel.ObservableCollection<HamburgerMenuItem>
    {
    }
}
