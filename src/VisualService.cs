/*
 * Extension helpers for the WPF visual tree: a device-independent scale factor and searches up or
 * down the tree for the first element of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace DT_195
{
    public static class VisualService
    {
        public static double GetDpiFactor(this Visual target)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(target);
            // M11 is device pixels per unit horizontally, so at 150% scaling it is 1.5 and the
            // result is about 0.667; a visual with no presentation source gets 1.
            return presentationSource == null ? 1 : (1 / presentationSource.CompositionTarget.TransformToDevice.M11);
        }
        public static T GetAncestor<T>(this DependencyObject target) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(target);
            // Returns the nearest matching ancestor, never the target itself; recursion ends with
            // null at the tree root.
            if (parent is T)
                return (T)parent;
            else if (parent != null)
                return GetAncestor<T>(parent);
            return null;
        }
        public static T GetDesendentChild<T>(this DependencyObject target) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(target);
            if (count == 0)
                return default(T);
            for (int i = 0; i < count; i++)
            {
                DependencyObject obj_child = VisualTreeHelper.GetChild(target, i);
                // Depth-first: each child is tested before its own subtree is searched, so a deep
                // match under an earlier child wins over a shallow one under a later sibling.
                if (obj_child is T)
                    return (T)obj_child;
                T obj_result = GetDesendentChild<T>(obj_child);
                if (obj_result != null)
                    return obj_result;
            }
            return default(T);
        }
    }
}
