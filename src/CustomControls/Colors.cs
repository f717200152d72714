/*
 * Holds four fixed Xamarin.Forms colors, each parsed once from a hex string into a static
 * read-only field.
 */
using Xamarin.Forms;

namespace FENRATRA.CustomControls
{
    public class Colors
    {
        public Colors()
        {
        }
        /// <summary>
        /// Shared through the type, so the instance constructor is not needed to use them.
        /// </summary>
        public static readonly Color StarRed = Color.FromHex("#E41E26");
        public static readonly Color StarOrange = Color.FromHex("#FF6817");
        public static readonly Color StarYellow = Color.FromHex("#FFDE17");
        public static readonly Color StarGreen = Color.FromHex("#3AB54A");

    }
}
