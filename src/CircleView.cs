/*
 * Declares a BoxView subclass that adds no behaviour; its constructor is empty.
 */
using Xamarin.Forms;
namespace FENRATRA
{
    public class CircleView : BoxView
    {
        public CircleView()
        {
        }
    }
}
