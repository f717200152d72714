/*
 * Holds one answer choice: its text, a color string and a selected flag.
 */
namespace FENRATRA.Models
{
    public class Option
    {
        public int? ID { get; set; }
        public string OptionText { get; set; }
        public string OptionColor { get; set; }
        public bool IsSelected { get; set; }
    }
}
