using Xamarin.Forms;

namespace FENRATRA
{
    /// <summary>
    /// Gives a view's position on the screen; the platform implements it.
    /// </summary>
    public interface IViewLocationFetcher
    {
        Point GetCoordinates(VisualElement view);
    }
}
