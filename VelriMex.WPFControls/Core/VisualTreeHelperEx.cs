using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VelriMex.WPFControls.Core
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// Lazy depth-first walk below depObj. depObj itself is never returned, and null yields an
        /// empty sequence.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(depObj);
                for (var i = 0; i < childrenCount; i++)
                {
                    var childObj = VisualTreeHelper.GetChild(depObj, i);
                    if (childObj != null && childObj is T)
                    {
                        yield return (T)childObj;
                    }

                    // A match does not stop the descent: its descendants are still searched, so
                    // nested matches are yielded too, parent first.
                    foreach (var childOfChild in FindVisualChildren<T>(childObj))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// search up the parent node
        /// </summary>
        /// <typeparam name="TParent"></typeparam>
        /// <param name="reference">Dependency Object that we start the search from</param>
        /// <param name="searchLogicalPath">if true, search in the Logical tree path</param>
        /// <returns></returns>
        public static TParent FindVisualParent<TParent>(DependencyObject reference, 
            bool searchLogicalPath = false) where TParent : DependencyObject
        {
            if (reference == null) return null;

            // The search starts at the parent, so reference is never returned even when it is a
            // TParent.
            var parentObject = VisualTreeHelper.GetParent(reference);
            if (parentObject == null && searchLogicalPath)
                //checking logical tree is the case when LogicalTreeHelper is needed to be used for some controls (e.g. in SL TabControl)
                parentObject = LogicalTreeHelper.GetParent(reference);

            if (parentObject is TParent) return parentObject as TParent;
            // Reaching the root with no match gives null.
            return parentObject != null
                ? FindVisualParent<TParent>(parentObject, searchLogicalPath)
                : default(TParent);
        }
    }
}
