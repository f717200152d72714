using Xamarin.Forms;

namespace FENRATRA.Helpers
{
    public static class VisualTreeHelper
    {
        /// <summary>
        /// The ViewCell that holds the element, or null when it is not inside one.
        /// </summary>
        public static ViewCell GetParentForViewCell(Element element)
        {
            var parent = element?.Parent;
            while (parent != null && !(parent is ViewCell))
                parent = parent.Parent;
            return (ViewCell)parent;
        }
    }
}
