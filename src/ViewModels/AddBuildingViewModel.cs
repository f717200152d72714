/*
 * Form data for a new building. DateOfSurvey starts at DateTime.Today, which is midnight of the
 * current local date.
 */
using System;

namespace FENRATRA.ViewModels
{
    public class AddBuildingViewModel
    {
        public int ProjectId { get; set; }
        public string BuildingName { get; set; }
        public string BuildingId { get; set; }
        public DateTime DateOfSurvey { get; set; } = DateTime.Today;
        public string LocationChainage { get; set; }
        public string Address { get; set; }
        public string PropertyOwner { get; set; }
        public string PropertyOwnerContact { get; set; }
    }
}
