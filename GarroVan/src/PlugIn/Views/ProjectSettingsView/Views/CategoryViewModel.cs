/*
 * Wraps a Category for editing, passing each property straight through to the wrapped object, so
 * edits change it at once. The colour is kept as three byte channels on the category and shown as
 * a WPF Color and a brush built from it.
 */
using GarroVan.Core.Data;
using Rhino.UI;
using System.ComponentModel;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class CategoryViewModel : ViewModel
    {
        private Category category;
        public Category Category => category;

        public CategoryViewModel(Category category)
        {
            this.category = category;
        }

        /// <summary>
        /// Starts from a new Category, so the wrapper always has an object to pass through to.
        /// </summary>
        public CategoryViewModel()
        {
            this.category = new Category();
        }

        /// <summary>
        /// These pass-through setters raise no change notification; only CategoryColor does.
        /// </summary>
        public string CategoryId { get => category.CategoryId; set => category.CategoryId = value; }
        public string Name { get => category.Name; set => category.Name = value; }
        public double DamagePerm { get => category.DamagePerm; set => category.DamagePerm = value; }

        public double MaxFillingPerc
        {
            get => category.MaxFillingPerc;
            set => category.MaxFillingPerc = value;
        }

        public System.Windows.Media.Color CategoryColor
        {
            get
            {
                // FromRgb gives full opacity, so alpha from a colour set below is dropped: setting
                // (128, 10, 20, 30) reads back as (255, 10, 20, 30).
                return System.Windows.Media.Color.FromRgb(
                     category.R,
                     category.G,
                     category.B
                     );
            }

            set
            {
                category.R = value.R;
                category.G = value.G;
                category.B = value.B;
                RaisePropertyChanged(nameof(CategoryColor));
                // The brush is computed from the colour, so it needs its own notification to
                // refresh.
                RaisePropertyChanged(nameof(CategoryColorBrush));
            }
        }

        /// <summary>
        /// Each read creates a new brush.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CategoryColorBrush => new System.Windows.Media.SolidColorBrush(CategoryColor);
    }
}
