/*
 * Two pairs of mapping methods link the screen models with their SQLite rows: BuildingModel with
 * BuildingDBModel, and ProjectModel with ProjectDBModel. Each call builds a new object and assigns
 * every shared property. All of these are value types or strings, so changing the result never
 * changes the source. A null argument throws NullReferenceException, because the initializer reads
 * its properties.
 */
using FENRATRA.Models;

namespace FENRATRA.Helpers
{
    /// <summary>
    /// Copies the screen models to the SQLite rows and back, field by field.
    /// </summary>
    public static class SqliteModelHelper
    {
        /// <summary>
        /// Fields only BuildingModel has keep their defaults: buildingCrackImageModels is a new
        /// empty list, and Colors, StatusText and StatusColor are null. A caller that wants them
        /// set fills them afterwards.
        /// </summary>
        public static BuildingModel ConvertToBuildingModel(BuildingDBModel model)
        {
            return new BuildingModel
            {
                AutoId = model.AutoId,
                Id = model.Id,
                ProjectId = model.ProjectId,
                DBbuildingid = model.DBbuildingid,
                BuildingId = model.BuildingId,
                BuildingName = model.BuildingName,
                DateOfSurvey = model.DateOfSurvey,
                LocationChainage = model.LocationChainage,
                Address = model.Address,
                PropertyOwner = model.PropertyOwner,
                PropertyOwnerContact = model.PropertyOwnerContact,
                Length = model.Length,
                Breath = model.Breath,
                Area = model.Area,
                Height = model.Height,
                LengthUnit = model.LengthUnit,
                HeightUnit = model.HeightUnit,
                MinorCrackExternal = model.MinorCrackExternal,
                MinorCrackInternal = model.MinorCrackInternal,
                MajorCrackExternal = model.MajorCrackExternal,
                MajorCrackInternal = model.MajorCrackInternal,
                SurveyorName = model.SurveyorName,
                OwnerName = model.OwnerName,
                SignPath1 = model.SignPath1,
                SignPath2 = model.SignPath2,
                status = model.status,
                isdeleted = model.isdeleted
            };
        }

        /// <summary>
        /// The crack image list, the colours and the status display fields are not copied, so this
        /// row carries no images. AutoId is copied unchanged; it is the row's auto-increment
        /// primary key, so it decides which stored building the row stands for.
        /// </summary>
        public static BuildingDBModel ConvertToBuildingDBModel(BuildingModel model)
        {
            return new BuildingDBModel
            {
                AutoId = model.AutoId,
                Id = model.Id,
                ProjectId = model.ProjectId,
                DBbuildingid = model.DBbuildingid,
                BuildingId = model.BuildingId,
                BuildingName = model.BuildingName,
                DateOfSurvey = model.DateOfSurvey,
                LocationChainage = model.LocationChainage,
                Address = model.Address,
                PropertyOwner = model.PropertyOwner,
                PropertyOwnerContact = model.PropertyOwnerContact,
                Length = model.Length,
                Breath = model.Breath,
                Area = model.Area,
                Height = model.Height,
                LengthUnit = model.LengthUnit,
                HeightUnit = model.HeightUnit,
                MinorCrackExternal = model.MinorCrackExternal,
                MinorCrackInternal = model.MinorCrackInternal,
                MajorCrackExternal = model.MajorCrackExternal,
                MajorCrackInternal = model.MajorCrackInternal,
                SurveyorName = model.SurveyorName,
                OwnerName = model.OwnerName,
                SignPath1 = model.SignPath1,
                SignPath2 = model.SignPath2,
                status = model.status,
                isdeleted = model.isdeleted
            };
        }

        /// <summary>
        /// Id becomes the row's primary key, which has no auto-increment, so the project Id passed
        /// in identifies the row. For example, two projects that both have Id 7 map to one key.
        /// </summary>
        public static ProjectDBModel ConvertToProjectDBModel(ProjectModel model)
        {
            return new ProjectDBModel
            {
                Id = model.Id,
                ProjectName = model.ProjectName,
                ClientName = model.ClientName,
                Subject = model.Subject,
                Consultant = model.Consultant,
                UserName = model.UserName
            };
        }

        /// <summary>
        /// UserName comes back as stored. ProjectPage passes the signed-in user's name to
        /// GetProjects and converts each returned row here.
        /// </summary>
        public static ProjectModel ConvertToProjectModel(ProjectDBModel model)
        {
            return new ProjectModel
            {
                Id = model.Id,
                ProjectName = model.ProjectName,
                ClientName = model.ClientName,
                Subject = model.Subject,
                Consultant = model.Consultant,
                UserName = model.UserName
            };
        }
    }
}
