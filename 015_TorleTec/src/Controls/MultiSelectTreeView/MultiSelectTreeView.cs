using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorleTec.Controls.MultiSelectTreeView
{
    public class MultiSelectTreeView : ItemsControl
    {
        public const int PageSize = 4;
        MultiSelectTreeViewItem lastSelectedItem;//shift seleted item start
        #region PropertiesEvents

        /// <summary>
        /// Bubbling, so handlers placed on ancestors of the tree also receive it.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged",
                                             RoutingStrategy.Bubble,
                                             typeof (SelectionChangedEventHandler),
                                             typeof (MultiSelectTreeView));

        // Using a DependencyProperty as the backing store for SelectedItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedItemsSourceProperty =
            DependencyProperty.Register("SelectedItems",
                                        typeof (IList),
                                        typeof (MultiSelectTreeView),
                                        new FrameworkPropertyMetadata(new ObservableCollection<object>(),
                                                                      FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ExtendedSelectionModeProperty =
            DependencyProperty.Register("ExtendedSelectionMode",
                                        typeof (Boolean),
                                        typeof (MultiSelectTreeView),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty DisableMultiSelectionProperty =
            DependencyProperty.Register("DisableMultiSelection",
                                        typeof (Boolean),
                                        typeof (MultiSelectTreeView),
                                        new UIPropertyMetadata(false));

        #endregion

        #region Constructor

        static MultiSelectTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiSelectTreeView),
                                                     new FrameworkPropertyMetadata(typeof (MultiSelectTreeView)));
        }

        public MultiSelectTreeView()
        {
            SetCurrentValue(SelectedItemsSourceProperty, new ObservableCollection<object>());
        }

        #endregion

        #region Events

        [Category("Behavior")]
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// The removed list comes first, matching the argument order of SelectionChangedEventArgs.
        /// </summary>
        void InvokeSelectionChanged(List<Object> unselectedItems, List<Object> selectedItems)
        {
            var selectionChangedEventArgs =
                new SelectionChangedEventArgs(SelectionChangedEvent, unselectedItems, selectedItems)
                    {
                        Source = this
                    };
            OnSelectionChanged(selectionChangedEventArgs);
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Raise the event
            RaiseEvent(e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Registered under the name "SelectedItems", which is the name that bindings and styles
        /// must use. Entries are added as headers or Items entries rather than generated
        /// containers, so Contains and Remove compare data objects.
        /// </summary>
        [Bindable(true)]
        public IList SelectedItems
        {
            get { return (IList) GetValue(SelectedItemsSourceProperty); }
            set
            {
                if( value == null )
                {
                    SyncContainerSelection(this, null);
                    ClearValue( SelectedItemsSourceProperty );
                }
                else
                {
                    SyncContainerSelection(this, value);
                    SetValue(SelectedItemsSourceProperty, value);
                }
            }
        }

        private void SyncContainerSelection(ItemsControl container, IList selected)
        {
            for (var i = 0; i < container.Items.Count; ++i)
            {
                var subNode = container.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (subNode == null)
                    continue;
                subNode.IsSelected = selected != null && selected.Contains(subNode.Header);
                SyncContainerSelection(subNode, selected);
            }
        }

        public bool ExtendedSelectionMode
        {
            get { return (Boolean) GetValue(ExtendedSelectionModeProperty); }
            set { SetValue(ExtendedSelectionModeProperty, value); }
        }

        public bool DisableMultiSelection
        {
            get { return (Boolean) GetValue(DisableMultiSelectionProperty); }
            set { SetValue(DisableMultiSelectionProperty, value); }
        }

        #endregion

        #region Methods

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem();
        }

        /// <summary>
        /// Items that already are MultiSelectTreeViewItem serve as their own containers; any other
        /// item gets a new one from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiSelectTreeViewItem;
        }

        internal void OnMultiSelectTreeItemSelectChanged(MultiSelectTreeViewItem multiSelectTreeViewItem)
        {
            if( multiSelectTreeViewItem != null )
            {
                var eventSelectedItems = new List<object>();
                var eventUnselectedItems = new List<object>();
                // Shift always selects a contiguous range between the anchor held in
                // lastSelectedItem and the clicked item, measured in flattened tree order. This
                // branch never moves the anchor, so repeated Shift-clicks all extend from the same
                // start.
                if (IsShiftPressed &&  DisableMultiSelection==false)//shift will always be multi seleciton #Not that this will cuase problem when not in Multi Select mode
                {
                    // Without an anchor there is no range, so the click is ignored and no
                    // SelectionChanged is raised.
                    if (lastSelectedItem == null)
                    {
                        return;
                    }
                    // SetNotSelected only clears IsSelected on the containers. SelectedItems is
                    // emptied separately below, and everything it held is reported as unselected.
                    SetNotSelected(this, multiSelectTreeViewItem);//this will remove all previosly seleted items from being selected. and will change selectedItems Property
                    foreach (var myItem in SelectedItems)
                        eventUnselectedItems.Add(myItem);
                    SelectedItems.Clear();
                    var flattenedTreeViewItems = FlattenTree(this);
                    var index = -1;
                    var lastIndex = -1;
                    for (var cnt = 0; cnt < flattenedTreeViewItems.Count; cnt++)
                    {
                        if (flattenedTreeViewItems[cnt].Equals(multiSelectTreeViewItem))
                            index = cnt;
                        if (flattenedTreeViewItems[cnt].Equals(lastSelectedItem))
                            lastIndex = cnt;
                        if (index != -1 && lastIndex != -1)
                            break;
                    }
                    if (lastIndex == -1)
                        lastIndex = index;
                    // Puts the two ends in order so the loop below always runs upward. Example:
                    // anchor at 5 and clicked item at 2 are swapped, and indices 2 through 5 are
                    // selected, four items in all.
                    if (index > lastIndex)
                    {
                        var i = lastIndex;
                        lastIndex = index;
                        index = i;
                    }
                    for (var i = index; i <= lastIndex; i++)
                    {
                        flattenedTreeViewItems[i].IsSelected = true;
                        eventSelectedItems.Add(flattenedTreeViewItems[i].Header);
                        if (!SelectedItems.Contains(flattenedTreeViewItems[i].Header))
                        {
                            SelectedItems.Add(flattenedTreeViewItems[i].Header);
                        }
                    }
                    //the selection should still propagate down and up the tree since partial selection means that you are only interested in some of th esubchildren
                    if (ExtendedSelectionMode)
                    {
                        // This is the highest-index item of the range. Its descendants come
                        // straight after it in flattened order, so they are pulled into the
                        // selection as well.
                        var v = flattenedTreeViewItems[lastIndex];//last selected item 
                        //child selection#A might have children selected in that case we should not seleect it but perhaps sub selected.
                        SelectChildNodes(v, eventSelectedItems, eventUnselectedItems);
                        // A range can start or end inside a subtree, so every item in it re-checks
                        // its own parent chain.
                        for (var i = index; i <= lastIndex; i++)
                        {
                            SelectOrUnselectParent(flattenedTreeViewItems[i], eventSelectedItems, eventUnselectedItems);
                        }
                    }
                }
                else if (IsControlPressed &&  DisableMultiSelection == false) //ctrl will always be multiple selection
                {
                    // IsSelected already holds the item's new state when this runs. Ctrl adds or
                    // removes only that one header and leaves the rest of the selection alone.
                    if (multiSelectTreeViewItem.IsSelected)
                    {
                        if (!SelectedItems.Contains(multiSelectTreeViewItem.Header))
                            SelectedItems.Add(multiSelectTreeViewItem.Header);
                        eventSelectedItems.Add(multiSelectTreeViewItem.Header);
                    }
                    else
                    {
                        SelectedItems.Remove(multiSelectTreeViewItem.Header);
                        eventUnselectedItems.Add(multiSelectTreeViewItem.Header);
                    }
                    if (ExtendedSelectionMode)//only extended selection mode is true only selects the parents/children if both are true #bug in WPF TreeView Control
                        SelectOrUnselectParent(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);
                    // Both Ctrl-click and a plain click move the Shift anchor to this item.
                    lastSelectedItem = multiSelectTreeViewItem;//we want to be able to shift select so we want to see that we have selcted last selected 
                }
                else
                {
                    // On a plain click every other container is cleared, and all previously held
                    // headers are reported as unselected. This includes the clicked one if it was
                    // already selected, which is then re-added and also reported as selected.
                    SetNotSelected(this, multiSelectTreeViewItem);
                    //look at unselected items so that we can add paretns that themselfs should not be unselected.
                    foreach (var myItem in SelectedItems)
                        eventUnselectedItems.Add(myItem);
                    SelectedItems.Clear();
                    if (multiSelectTreeViewItem.IsSelected)
                    {
                        if (!SelectedItems.Contains(multiSelectTreeViewItem.Header))
                            SelectedItems.Add(multiSelectTreeViewItem.Header);
                        eventSelectedItems.Add(multiSelectTreeViewItem.Header);
                    }
                    lastSelectedItem = multiSelectTreeViewItem;//we want to be able to shift select so we want to see that we have selcted last selected 
                }

                // With DisableMultiSelection, selecting a node follows only its first-child chain:
                // the first child, that child's first child, and so on down. Unselecting a node
                // still clears all of its descendants.
                if (ExtendedSelectionMode)//only extended mode is allowed to touch child items
                {
                    if (DisableMultiSelection)
                    {
                        if (multiSelectTreeViewItem.IsSelected)
                        {
                            // When selecting a node select first child
                            SelectFirstChildNode(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);
                        }
                        else
                        {
                            // When selecting a node unselect all child nodes
                            UnselectChildNodes(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);

                        }
                    }
                    else
                    {
                        if (multiSelectTreeViewItem.IsSelected)
                        {
                            SelectChildNodes(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);
                        }
                        else
                        {
                            UnselectChildNodes(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);
                        }
                    }
                    // Runs after the child pass so the parents see the children's final state.
                    SelectOrUnselectParent(multiSelectTreeViewItem, eventSelectedItems, eventUnselectedItems);
                }
                InvokeSelectionChanged(eventUnselectedItems, eventSelectedItems);
            }
        }

        /// <summary>
        /// Walks up to the top level even when a parent does not change, so that every ancestor
        /// ends up selected exactly when SomeChildSelected is true. Top-level items have no parent
        /// and end the walk.
        /// </summary>
        internal void SelectOrUnselectParent(MultiSelectTreeViewItem root, List<object> eventSelectedItems, List<object> eventUnselectedItems)
        {
            var parent = root.ParentMultiSelectTreeViewItem;
            if (parent != null)
            {
                var isSubSelected = parent.SomeChildSelected;
                if (isSubSelected && parent.IsSelected==false )
                {
                    // When some child is selected, the parent should be selected
                    parent.IsSelected = true;
                    if (!eventSelectedItems.Contains(parent.Header))
                    {
                        eventSelectedItems.Add(parent.Header);
                    }
                    if (!SelectedItems.Contains(parent.Header))
                    {
                        SelectedItems.Add(parent.Header);
                    }
                }
                if (isSubSelected==false && parent.IsSelected==true)
                {
                    // When no child is selected, the parent should be unselected
                    parent.IsSelected = false;
                    if (!eventUnselectedItems.Contains(parent.Header))
                    {
                        eventUnselectedItems.Add(parent.Header);
                    }
                    SelectedItems.Remove(parent.Header);
                }
                // Move up to parent node and recheck for selection
                SelectOrUnselectParent(parent, eventSelectedItems, eventUnselectedItems);
            }
        }

        /// <summary>
        /// Only index 0 is taken at each level; the siblings are left as they are.
        /// </summary>
        internal void SelectFirstChildNode(MultiSelectTreeViewItem root, List<object> eventSelectedItems, List<object> eventUnselectedItems)
        {
            if (root.Items.Count > 0)
            {
                // Get the selected node
                var firstSubNode = root.ItemContainerGenerator.ContainerFromIndex(0) as MultiSelectTreeViewItem;
                // Select this node
                firstSubNode.IsSelected = true;
                if (!eventSelectedItems.Contains(root.Items[0]))
                {
                    eventSelectedItems.Add(root.Items[0]);
                }
                if (!SelectedItems.Contains(root.Items[0]))
                {
                    SelectedItems.Add(root.Items[0]);
                }
                
                // Go deeper to select all children
                SelectFirstChildNode(firstSubNode, eventSelectedItems, eventUnselectedItems);
            }
        }

        /// <summary>
        /// Assumes every descendant already has a generated container. ContainerFromIndex returns
        /// null otherwise, and the IsSelected assignment then fails.
        /// </summary>
        internal void SelectChildNodes(MultiSelectTreeViewItem root, List<object> eventSelectedItems, List<object> eventUnselectedItems)
        {
            for (var i = 0; i < root.Items.Count; ++i)
            {
                // Get a child node
                var subNode = root.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                // Select this node
                subNode.IsSelected = true;
                if (!eventSelectedItems.Contains(root.Items[i]))
                {
                    eventSelectedItems.Add(root.Items[i]);
                }
                if (!SelectedItems.Contains(root.Items[i]))
                {
                    SelectedItems.Add(root.Items[i]);
                }
                // Go deeper to select all children
                SelectChildNodes(subNode, eventSelectedItems, eventUnselectedItems);
            }
        }

        internal void UnselectChildNodes(MultiSelectTreeViewItem root, List<object> eventSelectedItems, List<object> eventUnselectedItems)
        {
            for (var i = 0; i < root.Items.Count; ++i)
            {
                // Get a child node
                var subNode = root.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                // select this node
                subNode.IsSelected = false;
                if (!eventUnselectedItems.Contains(root.Items[i]))
                {
                    eventUnselectedItems.Add(root.Items[i]);
                }
                SelectedItems.Remove(root.Items[i]);
                // Go deeper to unselect all children
                UnselectChildNodes(subNode, eventSelectedItems, eventUnselectedItems);
            }
        }

        /// <summary>
        /// This code will allow the user to select or unselect all items. 
        /// The problem here is that the items that are already selected are selected for the event, 
        /// though this itteration is fast
        /// JUST during the unselect now we are also calling selected item changed for all the selected items since thay 
        /// were unseleceted before the next are going to be selected but this code is daead slow
        /// The right way is to check which items are already selected and only select the unseleected set
        /// </summary>
        /// <param name="selectAll"></param>
        public void SelectOrUnselectAll(bool selectAll)
        {
            var eventSelectedItems = new List<object>();
            var eventUnselectedItems = new List<object>();
            var mflattenedTree = FlattenTree(this);
            if (selectAll)
            {
                foreach (var melement in mflattenedTree)
                {
                    melement.IsSelected = true;
                    if (!SelectedItems.Contains(melement.Header))//now we have to do this crap and is slow for fast itertion 
                    {
                        SelectedItems.Add(melement.Header);
                        eventSelectedItems.Add(melement.Header);
                    }
                }
            }
            else
            {
                foreach (var mElement in mflattenedTree)
                {
                    mElement.IsSelected = false;
                }
                foreach (var myItem in SelectedItems)
                    eventUnselectedItems.Add(myItem);
                SelectedItems.Clear();
            }
            InvokeSelectionChanged(eventUnselectedItems, eventSelectedItems);
        }

        /// <summary>
        /// The given item keeps its own state, but its descendants are cleared like everything
        /// else. SelectedItems is not touched here, so callers must empty it themselves.
        /// </summary>
        internal void SetNotSelected(ItemsControl container, MultiSelectTreeViewItem selectedItem)
        {
            for (var i = 0; i < container.Items.Count; ++i)
            {
                // Get a node
                var subNode = container.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (subNode.Equals(selectedItem) == false)
                {
                    //again this has to be Set bceause of the DoNotLoadChildrenAtThisTime
                    subNode.IsSelected = false;
                }
                // Go deeper to unselect all children
                if (subNode.HasItems)
                    SetNotSelected(subNode, selectedItem);
            }
        }

        #region Utilities

        /// <summary>  
        /// Lists all the tree nodes from the current level to bottom   
        /// </summary>  
        /// <returns></returns>
        internal static IList<MultiSelectTreeViewItem> FlattenTree(ItemsControl container)
        {
            // Pre-order: each container is followed by all of its descendants before the next
            // sibling. Example: A with children A1 and A2, then B, flattens to A, A1, A2, B.
            var lstFlattenedTreeNodes = new List<MultiSelectTreeViewItem>();
            for (var i = 0; i < container.Items.Count; ++i)
            {
                var subNode = container.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                lstFlattenedTreeNodes.Add(subNode);
                lstFlattenedTreeNodes.AddRange(FlattenTree(subNode));
            }
            return lstFlattenedTreeNodes;
        }

        #endregion

        #endregion

        #region Selection state

        /// <summary>
        /// Reads the live keyboard state at the moment of the call, not the state at the time of
        /// the click.
        /// </summary>
        internal bool IsShiftPressed
        {
            get
            {
                return (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            }
        }
        internal bool IsControlPressed
        {
            get
            {
                return (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            }
        }

        public MultiSelectTreeViewItem LastSelectedItem
        {
            get { return lastSelectedItem; }
            set { lastSelectedItem = value; }
        }
        #endregion


        #region refresh items which in some cases are not properly refreshing

        /// <summary>
        /// Covers top-level containers only, and each recalculates its own partial-selection state.
        /// A missing container is logged and skipped so the remaining items are still refreshed.
        /// </summary>
        public void RefreshItems()
        {
            for (int i=0; i<Items.Count; i++)
            {
                MultiSelectTreeViewItem selectedItem;
                try
                {
                    selectedItem = ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                   
                    selectedItem.RecalculateOnlySomeChildSelected();
                }
                catch (NullReferenceException exception)
                {
                    //do nothing ... just try to avoid crash din needing to close and open a new program
                    System.Diagnostics.Trace.WriteLine("Null reference exception in RefreshItems: " + exception);
                }
            }
        }
        #endregion
    }
}
