/*
 * A placeholder tree node with no title or data, flagged EmptyListItem and with its invalid mark
 * always hidden.
 */
using System.Windows;

namespace GarroVan.Views.OutlineTreeView.ViewModels;

public class EmptyItemViewModel : TreeViewItemViewModel
{
    public EmptyItemViewModel()
        : base(string.Empty, null, null)
    {
        EmptyListItem = true;
    }

    public override Visibility InvalidMarkVisibility => Visibility.Collapsed;
}
