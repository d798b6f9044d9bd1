/*
 * Lookless control that passes a label, an editable text, a unit text and a label column width to
 * its template through dependency properties. It has no logic beyond registering them. ContentText
 * binds two-way by default, so edits made in the template flow back to the bound source without
 * Mode=TwoWay in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GarroVan.PlugIn.CustomControls
{
    public class LabeledTextBox : Control
    {
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabeledTextBox), new PropertyMetadata(""));

        /// <summary>
        /// Defaults to null, unlike the other text properties, which default to an empty string.
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty =
          DependencyProperty.Register("ContentText", typeof(string), typeof(LabeledTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Plain text for the template. Unlike the numeric variant, there is no callback that hides
        /// the unit when the text is empty.
        /// </summary>
        public static readonly DependencyProperty UnitTextProperty =
            DependencyProperty.Register("UnitText", typeof(string), typeof(LabeledTextBox), new PropertyMetadata(""));

        //This is the same principle as Width, but for the column that contains the label's textbox.
        public static readonly DependencyProperty LabelWidthProperty =
         DependencyProperty.Register("LabelWidth", typeof(GridLength), typeof(LabeledTextBox), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary>
        /// Picks up the theme style keyed to this type. The wrapper itself takes no focus, and Tab
        /// moves on into its inner parts.
        /// </summary>
        static LabeledTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabeledTextBox), new FrameworkPropertyMetadata(typeof(LabeledTextBox)));
            FocusableProperty.OverrideMetadata(typeof(LabeledTextBox), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(LabeledTextBox), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
         
            set => SetValue(LabelTextProperty, value);
        }
        public string ContentText
        {
            get => (string)GetValue(ContentTextProperty);

            set => SetValue(ContentTextProperty, value);
        }

        public string UnitText
        {
            get => (string)GetValue(UnitTextProperty);

            set => SetValue(UnitTextProperty, value);
        }

        public GridLength LabelWidth
        {
            get => (GridLength)GetValue(LabelWidthProperty);

            set => SetValue(LabelWidthProperty, value);
        }
    }
}
