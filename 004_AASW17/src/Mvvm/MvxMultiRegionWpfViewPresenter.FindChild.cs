using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace AASW17.Mvvm
{
    public partial class MvxMultiRegionWpfViewPresenter
    {
        /// <summary>
        /// The first element of type T named childName below parent (depth first), or null. The
        /// visual tree is walked where it is built; an element not laid out yet (the root view
        /// just set as content) is walked through its logical children.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;

            foreach (var child in Children(parent))
            {
                if (child is T found && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                    return found;

                var inner = FindChild<T>(child, childName);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private static System.Collections.Generic.IEnumerable<DependencyObject> Children(DependencyObject parent)
        {
            int count = parent is Visual || parent is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
                return Enumerable.Range(0, count).Select(i => VisualTreeHelper.GetChild(parent, i));

            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
        }
    }
}
