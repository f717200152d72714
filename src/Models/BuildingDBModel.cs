/*
 * Stored form of one surveyed building, which SqliteModelHelper copies to and from BuildingModel.
 */
using System;
using SQLite;

namespace FENRATRA.Models
{
    public class BuildingDBModel
    {
        /// <summary>
        /// AutoId is the key the database assigns on insert. Id and DBbuildingid are plain columns
        /// with no key or unique index, so repeated values are accepted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int AutoId { get; set; }
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public int DBbuildingid { get; set; }
        public string BuildingId { get; set; }
        public string BuildingName { get; set; }
        public DateTime DateOfSurvey { get; set; }
        public string LocationChainage { get; set; }
        public string Address { get; set; }
        public string PropertyOwner { get; set; }
        public string PropertyOwnerContact { get; set; }
        /// <summary>
        /// Measurements, units and crack entries are strings, so nothing checks that they are
        /// numbers when saved.
        /// </summary>
        public string Length { get; set; }
        public string Breath { get; set; }
        public string Area { get; set; }
        public string Height { get; set; }
        public string LengthUnit { get; set; }
        public string HeightUnit { get; set; }
        public string MinorCrackExternal { get; set; }
        public string MinorCrackInternal { get; set; }
        public string MajorCrackExternal { get; set; }
        public string MajorCrackInternal { get; set; }
        public string SurveyorName { get; set; }
        public string OwnerName { get; set; }
        public string SignPath1 { get; set; }
        public string SignPath2 { get; set; }
        /// <summary>
        /// Nullable, so a row can hold true, false or no status at all.
        /// </summary>
        public bool? status { get; set; }
        public bool isdeleted { get; set; }
    }
}
