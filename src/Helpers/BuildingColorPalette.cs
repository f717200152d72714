using Xamarin.Forms;

namespace FENRATRA.Helpers
{
    /// <summary>
    /// The colours of one building cell: its text and the three shades of its background.
    /// </summary>
    public class BuildingColors
    {
        public Color TitleColor { get; set; }
        public Color Accent { get; set; }
        public Color DarkAccent { get; set; }
        public Color ExtraDarkAccent { get; set; }
    }

    /// <summary>
    /// Hands out the colour sets in turn, starting again after the last one.
    /// </summary>
    public static class BuildingColorPalette
    {
        static readonly BuildingColors[] palette =
        {
            new BuildingColors { TitleColor = Color.FromHex("#263859"), Accent = Color.FromHex("#FFF571"), DarkAccent = Color.FromHex("#F1EE55"), ExtraDarkAccent = Color.FromHex("#F3DD3F") },
            new BuildingColors { TitleColor = Color.FromHex("#FFFFFF"), Accent = Color.FromHex("#52437B"), DarkAccent = Color.FromHex("#463A6B"), ExtraDarkAccent = Color.FromHex("#3A305A") },
            new BuildingColors { TitleColor = Color.FromHex("#FFFFFF"), Accent = Color.FromHex("#263859"), DarkAccent = Color.FromHex("#1F2E4A"), ExtraDarkAccent = Color.FromHex("#18243B") }
        };
        static int next;

        public static BuildingColors GetNextColorValues()
        {
            var colors = palette[next];
            next = (next + 1) % palette.Length;
            return colors;
        }
    }
}
