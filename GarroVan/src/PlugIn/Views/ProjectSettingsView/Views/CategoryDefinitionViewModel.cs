/*
 * Edits the list of Category objects passed in, which ProjectSettingsViewModel takes from the
 * copied project's Ship. CategoryList wraps each Category in a CategoryViewModel for the grid. The
 * commands add, delete and recolor entries through that collection, so the changes reach the
 * underlying list. Adding a category raises BeginGridEdit so the view can open the new row for
 * editing.
 */
using Eto.Forms;
using GarroVan.Core.Data;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class CategoryDefinitionViewModel : ViewModel
    {
        private List<Category> categories;
        private ObservableCollection<CategoryViewModel> categoryList;

        private RelayCommand<CategoryViewModel> deleteCategory;
        private RelayCommand<CategoryViewModel> openColorPicker;
        private RelayCommand addNewCategory;

        public event EventHandler<CategoryViewModel> BeginGridEdit;
        void OnBeginGridEdit(CategoryViewModel newItem)
        {
            BeginGridEdit?.Invoke(this, newItem);
        }

        public CategoryDefinitionViewModel(List<Category> categories)
        {
            // The list is held by reference and changed in place.
            this.categories = categories;
        }

        public ObservableCollection<CategoryViewModel> CategoryList
        {
            get
            {
                if (categoryList == null)
                {
                    // Built on first read from the categories present at that moment, so changes
                    // made to categories elsewhere afterwards are not reflected.
                    categoryList = new ObservableCollection<CategoryViewModel>(
                             categories.Select(c => new CategoryViewModel(c)));

                    // The lambdas given here add and remove the wrapped Category in categories;
                    // null is passed for the first handler.
                    categoryList.BindCollectionChangedHandler(
                        null,
                        c => categories.Add(c.Category),
                        c => categories.Remove(c.Category));
                }

                return categoryList;
            }
        }

        public RelayCommand<CategoryViewModel> DeleteCategory
        {
            get
            {
                if (deleteCategory == null)
                {
                    deleteCategory = new RelayCommand<CategoryViewModel>(c => {
                        // Removal goes through CategoryList, so the remove handler above also
                        // takes the Category out of the underlying list.
                        CategoryList.Remove(c);
                    });
                }

                return deleteCategory;
            }
        }

        public RelayCommand<CategoryViewModel> OpenColorPicker
        {
            get
            {
                if (openColorPicker == null)
                {
                    openColorPicker = new RelayCommand<CategoryViewModel>(c => {



                        using System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();

                        if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // All four channels, alpha included, are copied from the Windows Forms
                            // color into a WPF color. On cancel the color stays as it was.
                            c.CategoryColor = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                        }


                    });
                }

                return openColorPicker;
            }
        }


        public RelayCommand AddNewCategory
        {
            get
            {
                if (addNewCategory == null)
                {
                    addNewCategory = new RelayCommand(() => {
                        // Every new category starts with these defaults, so several added ones
                        // share CategoryId "CAT" until they are edited.
                        var catVm = new CategoryViewModel(new Category() { CategoryId = "CAT", Name = "New Category", DamagePerm = 95, MaxFillingPerc = 100 });
                        CategoryList.Add(catVm);

                        // Raised after the add, so the row already exists in the collection when
                        // the view selects it.
                        OnBeginGridEdit(catVm);
                    });
                }

                return addNewCategory;
            }
        }
    }
}
