/*
 * A user control exposing a string Title dependency property, empty by default, for its own XAML
 * to display.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.CustomControls
{
    /// <summary>
    /// Interaction logic for GridTitle.xaml
    /// </summary>
    public partial class GridTitle : UserControl
    {
        public GridTitle()
        {
            InitializeComponent();
            // Makes the control its own data context, so bindings inside its XAML resolve against
            // Title.
            this.DataContext = this;
        }
        
        public static readonly DependencyProperty TitleProperty =
                DependencyProperty.Register("Title", typeof(string), typeof(GridTitle), new PropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
