/*
 * Wraps a MahApps NumericUpDown with label, subscript and unit text in a templated control, plus a
 * toggle switch that locks the box to a default value. OnApplyTemplate finds the two named
 * template parts and wires their events. While the switch is on, the number box is disabled and
 * shows DefaultValue, and the useDefaultValue flag makes later DefaultValue changes flow into
 * Value. Each Value change re-reads the ErrorMessage binding, so a message bound to the source
 * follows the new number. Mouse wheel input over the number box is passed to its parent instead of
 * being handled by the box.
 */
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GarroVan.PlugIn.CustomControls
{
    public class LabeledNumericTextBox : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Number box found in the template. It is null until OnApplyTemplate runs, and
        /// DefaultSwitch_Checked writes to it directly.
        /// </summary>
        private NumericUpDown ntb;
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata(""));

        public static readonly DependencyProperty SubscriptTextProperty =
            DependencyProperty.Register("SubscriptText", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata(""));
        public static readonly DependencyProperty LabelText2Property =
            DependencyProperty.Register("LabelText2", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata(""));

        public static readonly DependencyProperty SubscriptText2Property =
           DependencyProperty.Register("SubscriptText2", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata(""));
        //This is the same principle as Width, but for the column that contains the label's textbox.
        public static readonly DependencyProperty LabelWidthProperty =
         DependencyProperty.Register("LabelWidth", typeof(GridLength), typeof(LabeledNumericTextBox), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary>
        /// While the switch has the control in default mode, DefaultValueChanged copies each change
        /// here into Value.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
           DependencyProperty.Register("DefaultValue", typeof(double?), typeof(LabeledNumericTextBox), new PropertyMetadata(null, DefaultValueChanged));

        /// <summary>
        /// Binds two-way by default, and every change runs ValueChanged to refresh ErrorMessage.
        /// The type is nullable, though the default is 0.0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
       DependencyProperty.Register("Value", typeof(double?), typeof(LabeledNumericTextBox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged));

        /// <summary>
        /// With the defaults of MaxValue and MinValue the whole double range is allowed, so no
        /// limit applies until one is set.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
       DependencyProperty.Register("MaxValue", typeof(double), typeof(LabeledNumericTextBox), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty MinValueProperty =
       DependencyProperty.Register("MinValue", typeof(double), typeof(LabeledNumericTextBox), new PropertyMetadata(double.MinValue));

        /// <summary>
        /// Each change recomputes UnitVisibility, so the unit part shows only for non-empty text.
        /// </summary>
        public static readonly DependencyProperty UnitTextProperty =
         DependencyProperty.Register("UnitText", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata("", UnitTextPropertyChangedCallback));

        public static readonly DependencyProperty UnitVisibilityProperty =
         DependencyProperty.Register("UnitVisibility", typeof(Visibility), typeof(LabeledNumericTextBox), new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty HasDecimalsProperty =
         DependencyProperty.Register("HasDecimals", typeof(bool), typeof(LabeledNumericTextBox), new PropertyMetadata(true));
        /// <summary>
        /// Standard .NET numeric format. The default N3 gives three decimals with group separators,
        /// e.g. 1234.5 shows as 1,234.500 in an English culture.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
           DependencyProperty.Register("StringFormat", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata("N3"));

        public static readonly DependencyProperty ErrorMessageProperty =
           DependencyProperty.Register("ErrorMessage", typeof(string), typeof(LabeledNumericTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// True while the default switch is on. DefaultValueChanged reads it to decide whether a
        /// new default replaces Value.
        /// </summary>
        private bool useDefaultValue;

        /// <summary>
        /// Makes the control take its template from the theme style keyed to this type. The wrapper
        /// itself takes no focus, and Tab continues into its inner parts, so focus lands on the
        /// number box rather than on the wrapper.
        /// </summary>
        static LabeledNumericTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabeledNumericTextBox), new FrameworkPropertyMetadata(typeof(LabeledNumericTextBox)));
            FocusableProperty.OverrideMetadata(typeof(LabeledNumericTextBox), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(LabeledNumericTextBox), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain parts named ntb and defaultSwitch of these types, or the
            // cast gives null and the event wiring below throws. If the template is applied again,
            // the new parts are wired.
            ntb = (NumericUpDown)Template.FindName("ntb", this);
            ntb.GotFocus += NumericUpDown_GotFocus;
            ntb.GotMouseCapture += NumericUpDown_GotMouseCapture;
            ntb.PreviewMouseWheel += Ntb_PreviewMouseWheel;

            var defaultSwitch = (ToggleSwitch)Template.FindName("defaultSwitch", this);
            defaultSwitch.Toggled += DefaultSwitch_Checked;
        }

        private void DefaultSwitch_Checked(object sender, RoutedEventArgs e)
        {
            var ts = sender as ToggleSwitch;

            // The box takes DefaultValue whether the switch turns on or off. When it turns off,
            // the user edits from that value onward.
            ntb.Value = DefaultValue;

            ntb.IsEnabled = !ts.IsOn;

            // Derived from the box's enabled state, so it is true exactly when the switch is on.
            useDefaultValue = !ntb.IsEnabled;
        }

        /// <summary>
        /// Marks the wheel event handled so the number box does not act on it, then raises a fresh
        /// MouseWheel event on the box's parent. An enclosing element such as a scroll viewer can
        /// then scroll the view.
        /// </summary>
        private void Ntb_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                // The number box's logical parent must be a UIElement, or the cast gives null and
                // RaiseEvent throws.
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Selecting all on focus and on mouse capture means that typing replaces the whole number
        /// instead of inserting into it.
        /// </summary>
        private void NumericUpDown_GotFocus(object sender, RoutedEventArgs e)
        {
            ((NumericUpDown)sender).SelectAll();
        }

        private void NumericUpDown_GotMouseCapture(object sender, MouseEventArgs e)
        {
            ((NumericUpDown)sender).SelectAll();
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);

            set => SetValue(LabelTextProperty, value);
        }

        public string SubscriptText
        {
            get => (string)GetValue(SubscriptTextProperty);

            set => SetValue(SubscriptTextProperty, value);
        }

        public string LabelText2
        {
            get => (string)GetValue(LabelText2Property);

            set => SetValue(LabelText2Property, value);
        }

        public string SubscriptText2
        {
            get => (string)GetValue(SubscriptText2Property);

            set => SetValue(SubscriptText2Property, value);
        }

        public GridLength LabelWidth
        {
            get => (GridLength)GetValue(LabelWidthProperty);

            set => SetValue(LabelWidthProperty, value);
        }

        public double? DefaultValue
        {
            get => (double?)GetValue(DefaultValueProperty);

            set => SetValue(DefaultValueProperty, value);
        }

        private static void DefaultValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var control = d as LabeledNumericTextBox;
            if (control != null)
            {
                if (control.useDefaultValue)
                {
                    // Assigns the Value property rather than the box, which in turn runs
                    // ValueChanged.
                    control.Value = control.DefaultValue;
                }
            }
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);

            set => SetValue(ValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);

            set => SetValue(MaxValueProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);

            set => SetValue(MinValueProperty, value);
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var control = d as LabeledNumericTextBox;
            if (control != null)
            {
                // UpdateTarget re-reads the source of a binding on ErrorMessage. The
                // null-conditional skips this when ErrorMessage is not bound.
                control.GetBindingExpression(ErrorMessageProperty)?.UpdateTarget();
            }
        }

        public string UnitText
        {
            get => (string)GetValue(UnitTextProperty);

            set => SetValue(UnitTextProperty, value);
        }

        private static void UnitTextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as LabeledNumericTextBox;
            if (control != null)
            {
                // For example, "mm" gives Visible, while null or "" gives Hidden, which keeps the
                // unit's layout space.
                control.UnitVisibility = (control.UnitText != null && control.UnitText.Length > 0) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility UnitVisibility
        {
            get => (Visibility)GetValue(UnitVisibilityProperty);

            set => SetValue(UnitVisibilityProperty, value);
        }
        public bool HasDecimals
        {
            get => (bool)GetValue(HasDecimalsProperty);

            set => SetValue(HasDecimalsProperty, value);
        }
        public string StringFormat
        {
            get => (string)GetValue(StringFormatProperty);

            set => SetValue(StringFormatProperty, value);
        }
        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);

            set => SetValue(ErrorMessageProperty, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed. Nothing
        /// is raised when there are no subscribers.
        /// </summary>
        public void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
