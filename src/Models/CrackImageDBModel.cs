/*
 * SQLite row for one crack photo of a building, keyed by its own auto-increment ImageId.
 */
using SQLite;

namespace FENRATRA.Models
{
    public class CrackImageDBModel
    {
        [PrimaryKey, AutoIncrement]
        public int ImageId { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// AutoId, DBbuildingid and BuildingId are plain columns; no foreign key ties them to a
        /// building row.
        /// </summary>
        public int AutoId { get; set; }
        public int DBbuildingid { get; set; }
        public string BuildingId { get; set; }
        public string FileName { get; set; }
        public string ShortFileName { get; set; }
        public string Caption { get; set; }
        public bool IsSync { get; set; }
    }
}
