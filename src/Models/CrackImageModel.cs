/*
 * Screen form of a crack photo: CrackImageDBModel's columns plus thumbnail file names and a
 * numeric caption, none of which has a column in the stored row.
 */
namespace FENRATRA.Models
{
    public class CrackImageModel
    {
        public int ImageId { get; set; }
        public int Id { get; set; }
        public int AutoId { get; set; }
        public int DBbuildingid { get; set; }
        public string BuildingId { get; set; }
        public string FileName { get; set; }
        public string ShortFileName { get; set; }
        public string ThumbnailFileName { get; set; }
        public string ThumbnailShortFileName { get; set; }
        public string Caption { get; set; }
        public int CaptionNumber { get; set; }
        public bool IsSync { get; set; }
    }
}
