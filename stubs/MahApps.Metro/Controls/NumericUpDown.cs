// Stand-in for MahApps.Metro's NumericUpDown: a text box holding a number; Text and Value stay in step.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Typing sets Value as soon as the text reads as a number (clamped to Minimum..Maximum); the text
    /// is rewritten in StringFormat when Value is set from outside and when the box loses focus.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        /// <summary>
        /// MahApps' NumericUpDown has up and down buttons that step Value by Interval. This stub is
        /// a bare TextBox with no buttons and no Interval.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        /// <summary>A .NET format, either "N3" or "{0:N3}".</summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register(nameof(StringFormat), typeof(string), typeof(NumericUpDown), new PropertyMetadata(string.Empty, (d, e) => ((NumericUpDown)d).UpdateText()));

        /// <summary>Without the Decimal flag only whole numbers are accepted.</summary>
        public static readonly DependencyProperty NumericInputModeProperty =
            DependencyProperty.Register(nameof(NumericInputMode), typeof(NumericInput), typeof(NumericUpDown), new PropertyMetadata(NumericInput.All));

        private bool updating;

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public string StringFormat
        {
            get => (string)GetValue(StringFormatProperty);
            set => SetValue(StringFormatProperty, value);
        }

        public NumericInput NumericInputMode
        {
            get => (NumericInput)GetValue(NumericInputModeProperty);
            set => SetValue(NumericInputModeProperty, value);
        }

        private CultureInfo Culture => Language.GetSpecificCulture();

        private bool AllowsDecimals => NumericInputMode.HasFlag(NumericInput.Decimal);

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (NumericUpDown)d;
            var value = (double?)baseValue;
            if (value == null)
            {
                return null;
            }

            return Math.Max(box.Minimum, Math.Min(box.Maximum, value.Value));
        }

        /// <summary>
        /// MahApps raises a ValueChanged routed event when Value changes. This stub raises none, so
        /// only bindings on Value see the change.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericUpDown)d;
            if (!box.updating)
            {
                box.UpdateText();
            }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private void UpdateText()
        {
            var value = Value;
            string text;
            if (value == null)
            {
                text = string.Empty;
            }
            else if (string.IsNullOrEmpty(StringFormat))
            {
                text = value.Value.ToString(Culture);
            }
            else if (StringFormat.Contains("{"))
            {
                text = string.Format(Culture, StringFormat, value.Value);
            }
            else
            {
                text = value.Value.ToString(StringFormat, Culture);
            }

            updating = true;
            Text = text;
            updating = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (updating)
            {
                return;
            }

            var styles = AllowsDecimals ? NumberStyles.Number : NumberStyles.Number & ~NumberStyles.AllowDecimalPoint;
            updating = true;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (double.TryParse(Text, styles, Culture, out var number))
            {
                Value = number;
            }
            updating = false;
        }

        /// <summary>
        /// Lets through digits, signs and group separators, and the decimal separator only when
        /// NumericInputMode allows decimals.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var format = Culture.NumberFormat;
            foreach (var c in e.Text)
            {
                var s = c.ToString();
                var allowed = char.IsDigit(c) || s == format.NegativeSign || s == format.PositiveSign || s == format.NumberGroupSeparator
                    || (AllowsDecimals && s == format.NumberDecimalSeparator);
                if (!allowed)
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewTextInput(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateText();
        }
    }
}
