/*
 * A lookless labeled combo box: it declares label and combo box settings as dependency properties
 * and gets its visuals from the style found under its default style key. The static constructor
 * sets that key, keeps the outer control out of focus, and orders tab navigation locally among its
 * inner parts. Nothing in the class reads these properties; they only carry values into the
 * applied template.
 */
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;

namespace GarroVan.PlugIn.CustomControls
{
    public class LabeledComboBox : Control
    {
        static LabeledComboBox()
        {
            // Makes WPF look up a default style keyed by this type, normally in the theme's
            // Generic resource dictionary, instead of using Control's.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LabeledComboBox),
                new FrameworkPropertyMetadata(
                    typeof(LabeledComboBox)));

            // The outer control never takes keyboard focus, so focus lands on the parts inside its
            // template.
            FocusableProperty.OverrideMetadata(
                typeof(LabeledComboBox),
                new FrameworkPropertyMetadata(false));

            // Local mode orders tab indexes within this control's own subtree before Tab moves on
            // to the rest of the window.
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(
                typeof(LabeledComboBox),
                 new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(LabeledComboBox), new PropertyMetadata(""));
        /// <summary>
        /// The label column defaults to one star, an equal proportional share of the available
        /// width.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(GridLength), typeof(LabeledComboBox), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        /// <summary>
        /// Bindings to SelectedItem are two-way unless a mode is given, so a choice made in the
        /// control flows back to the bound source; the other properties default to one-way.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(LabeledComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(LabeledComboBox), new PropertyMetadata(null));
        /// <summary>
        /// SelectedValue is typed string with an empty default, so a value assigned through it must
        /// be a string.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(string), typeof(LabeledComboBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(LabeledComboBox), new PropertyMetadata(string.Empty));
        
        public static readonly DependencyProperty ShowClearTextButtonProperty = DependencyProperty.Register("ShowClearTextButton", typeof(bool), typeof(LabeledComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextSearchEnabledProperty = DependencyProperty.Register("IsTextSearchEnabled", typeof(bool), typeof(LabeledComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(LabeledComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(LabeledComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LabeledComboBox), new PropertyMetadata(null));


        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. XAML and bindings set the
        /// dependency properties directly, so logic added in these setters would not run for them.
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public GridLength LabelWidth
        {
            get { return (GridLength)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }
        public string SelectedValue
        {
            get { return (string)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }


        public bool ShowClearTextButton
        {
            get { return (bool)GetValue(ShowClearTextButtonProperty); }
            set { SetValue(ShowClearTextButtonProperty, value); }
        }

        public bool IsTextSearchEnabled
        {
            get { return (bool)GetValue(IsTextSearchEnabledProperty); }
            set { SetValue(IsTextSearchEnabledProperty, value); }
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
    }
}
