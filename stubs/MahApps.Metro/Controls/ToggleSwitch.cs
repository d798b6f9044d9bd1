// Stand-in for MahApps.Metro's ToggleSwitch: a check box whose IsOn follows its check mark both ways.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Unlike MahApps.Metro's ToggleSwitch, which is a HeaderedContentControl, this stub is a
    /// CheckBox, so clicks and IsChecked also drive IsOn.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnChanged));

        /// <summary>
        /// Raised when IsOn changes.
        /// </summary>
        public event RoutedEventHandler Toggled;

        static void OnIsOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toggleSwitch = (ToggleSwitch)d;
            toggleSwitch.IsChecked = (bool)e.NewValue;
            toggleSwitch.Toggled?.Invoke(toggleSwitch, new RoutedEventArgs());
        }

        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsOn = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsOn = false;
        }
    }
}
