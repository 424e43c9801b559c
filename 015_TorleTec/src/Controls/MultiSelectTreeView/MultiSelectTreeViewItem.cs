using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorleTec.Controls.MultiSelectTreeView
{
    /// <summary>
    /// A node of a MultiSelectTreeView. It keeps the look, expanding and focus of a TreeViewItem,
    /// but its selection belongs to the MultiSelectTreeView above it: a click sets IsSelected and
    /// hands the item to the tree, which applies the Ctrl, Shift and parent/child rules.
    /// </summary>
    public class MultiSelectTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// True when at least one direct child is selected. Kept up to date as the children are
        /// selected and unselected; RecalculateOnlySomeChildSelected works it out again.
        /// </summary>
        public bool SomeChildSelected { get; private set; }

        /// <summary>
        /// The tree that holds this item, however deep it is nested.
        /// </summary>
        public MultiSelectTreeView ParentMultiSelectTreeView
        {
            get
            {
                ItemsControl parent = ItemsControlFromItemContainer(this);
                while (parent is MultiSelectTreeViewItem)
                {
                    parent = ItemsControlFromItemContainer(parent);
                }
                return parent as MultiSelectTreeView;
            }
        }

        /// <summary>
        /// Null for a top-level item.
        /// </summary>
        public MultiSelectTreeViewItem ParentMultiSelectTreeViewItem
        {
            get { return ItemsControlFromItemContainer(this) as MultiSelectTreeViewItem; }
        }

        public void RecalculateOnlySomeChildSelected()
        {
            bool someChildSelected = false;
            for (int i = 0; i < Items.Count && !someChildSelected; i++)
            {
                MultiSelectTreeViewItem child = ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                someChildSelected = child != null && child.IsSelected;
            }
            SomeChildSelected = someChildSelected;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiSelectTreeViewItem;
        }

        /// <summary>
        /// In the order the tree tests the keys: Shift keeps the item's state, and the tree selects
        /// the range from its anchor; Ctrl toggles the item; any other click selects it. The state
        /// is taken before the TreeViewItem focuses the item, and the tree is told once the item
        /// holds its new state. A click already handled by a child item below is left alone.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            MultiSelectTreeView tree = ParentMultiSelectTreeView;
            bool clicked = !e.Handled && tree != null;
            bool multiSelection = clicked && !tree.DisableMultiSelection;
            bool isSelected = multiSelection && tree.IsShiftPressed ? IsSelected
                : multiSelection && tree.IsControlPressed ? !IsSelected
                : true;
            base.OnMouseLeftButtonDown(e);
            if (clicked)
            {
                IsSelected = isSelected;
                tree.OnMultiSelectTreeItemSelectChanged(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Whoever changes IsSelected, the tree or a caller, the parent item works out again
        /// whether some child of it is selected.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsSelectedProperty && ParentMultiSelectTreeViewItem != null)
            {
                ParentMultiSelectTreeViewItem.RecalculateOnlySomeChildSelected();
            }
        }
    }
}
