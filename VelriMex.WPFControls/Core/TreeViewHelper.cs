using System.Diagnostics;
using System.Windows.Controls;

namespace VelriMex.WPFControls.Core
{
    public static class TreeViewHelper
    {
        /// <summary>
        /// Depth-first search over generated containers only; returns null when the item is missing
        /// or its container does not exist yet.
        /// </summary>
        public static TreeViewItem FindTreeViewItem(ItemsControl rootItem,
                                                  object srcItem)
        {
            // verify that we have an item container
            if (rootItem == null 
                || rootItem.ItemContainerGenerator == null 
                || srcItem == null)
                return null;

            foreach (var item in rootItem.Items)
            {
                var childItem = rootItem.ItemContainerGenerator.ContainerFromItem(item) 
                        as TreeViewItem;

                // Items without a generated container, such as those under a collapsed or
                // virtualized node, are skipped along with their whole subtree.
                if (childItem == null) continue;
                // The static Equals accepts null on either side and uses the item's own Equals
                // override.
                if (Equals(item, srcItem))
                {
                    // found it : item and childItem is target or they are the same
                    if (childItem == null)
                        Debug.WriteLine("found item, but item container is null?!");
                    return childItem;
                }

                // if we get here, we didnt find the item - search children
                if (childItem.HasItems)
                {
                    var foundChildItem = FindTreeViewItem(childItem, srcItem);
                    if (foundChildItem != null) return foundChildItem;
                }
            }
            return null;
        }
    }
}
