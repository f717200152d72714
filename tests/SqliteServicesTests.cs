/*
 * Checks the SQLite data-access services for buildings, crack images, credentials and the user
 * profile directly against a database file, with no screens. The constructor opens a connection on
 * a file in a newly created temporary directory and creates the four tables. Each test then builds
 * its services over that connection with an empty ObservableCollection. It checks how repeated
 * saves update rows, how filtered queries pick rows and what the remove calls delete.
 */
using System.Collections.ObjectModel;
using System.IO;
using FENRATRA.Models;
using FENRATRA.SqliteServices;
using SQLite;
using Xunit;

namespace FENRATRA.Tests
{
    public class SqliteServicesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own connection and
        /// database file.
        /// </summary>
        readonly SQLiteConnection database;

        public SqliteServicesTests()
        {
            database = new SQLiteConnection(Path.Combine(Directory.CreateTempSubdirectory("fenratra-db-").FullName, "test.db3"));
            database.CreateTable<BuildingDBModel>();
            database.CreateTable<CrackImageDBModel>();
            database.CreateTable<CredentialModel>();
            database.CreateTable<UserInfoDBModel>();
        }

        [Fact]
        public void BuildingSavedTwiceIsUpdatedAndCompletedDiffersFromSaved()
        {
            var buildings = new BuildingDataAccessService(database, new ObservableCollection<BuildingDBModel>());
            var building = new BuildingDBModel { ProjectId = 7, BuildingId = "B1", status = false };
            buildings.SaveBuildingDBModel(building);
            // Saving the same object again should update its row rather than add one, so project 7
            // ends with only B1 and B2. B3 belongs to project 8.
            building.status = true;
            buildings.SaveBuildingDBModel(building);
            // B2 carries a server id (DBbuildingid 40), so it is expected among the saved
            // buildings and not among the completed ones. That leaves B1, with no server id, as
            // the only completed building.
            buildings.SaveBuildingDBModel(new BuildingDBModel { ProjectId = 7, BuildingId = "B2", status = true, DBbuildingid = 40 });
            buildings.SaveBuildingDBModel(new BuildingDBModel { ProjectId = 8, BuildingId = "B3", status = true });

            Assert.Equal(2, buildings.GetBuildingsByProjectId(7).Count);
            Assert.Equal("B1", Assert.Single(buildings.GetCompletedBuildingsByProjectId(7)).BuildingId);
            Assert.Equal("B2", Assert.Single(buildings.GetSavedBuilding(7)).BuildingId);
            Assert.NotNull(buildings.GetSavedBuildingByprojectIdandbuildId(7, "B2"));
            // This relies on the save having written the generated AutoId back onto the object.
            buildings.RemoveBuildingByAutoId(building.AutoId);
            Assert.Null(buildings.GetBuildingByAutoId(building.AutoId));
        }

        [Fact]
        public void ResavedCrackImageKeepsItsImageIdAndRemovalMatchesAutoIdAndId()
        {
            var images = new CrackImageDataAccessService(database, new ObservableCollection<CrackImageDBModel>());
            images.SaveCrackImagesDBModel(new CrackImageModel { AutoId = 1, Id = 1, FileName = "a.jpg", ShortFileName = "1_B1_1.jpg" });
            images.SaveCrackImagesDBModel(new CrackImageModel { AutoId = 2, Id = 1, FileName = "b.jpg", ShortFileName = "2_B2_1.jpg" });
            var stored = images.GetCrackImageById(1, 1);

            // The resave passes ImageId 999, yet the stored ImageId should stay unchanged. Caption
            // and IsSync take the new values.
            images.SaveCrackImagesDBModel(new CrackImageModel { AutoId = 1, Id = 1, ImageId = 999, Caption = "wall", IsSync = true });

            var resaved = images.GetCrackImageById(1, 1);
            Assert.Equal(stored.ImageId, resaved.ImageId);
            Assert.Equal("wall", resaved.Caption);
            Assert.Single(images.GetCrackImageByIsSync(true, 0));
            // No image has AutoId 2 with Id 2, since the second image has Id 1, so nothing is
            // removed and the next assertion still finds it.
            images.RemoveCrackImageByBuildIdAndId(2, 2);
            Assert.Single(images.GetCrackImageDBModelsByAutoId(2));
            images.RemoveCrackImageByBuildIdAndId(1, 1);
            Assert.Empty(images.GetCrackImageDBModelsByAutoId(1));
            Assert.Single(images.GetCrackImageDBModelsByAutoIdandIsSync(2, false));
        }

        [Fact]
        public void CredentialsAndProfileStayOneRowThatRemoveCredentialClears()
        {
            var credentials = new CredentialsDataAccess(database, new ObservableCollection<CredentialModel>());
            credentials.RememberCredential("a@example.com", "one", "token", "Mon, 28 Dec 2026 10:00:00 GMT", "Engineer", true);
            // RemoveToken is called with another user name. The table still holds a single row,
            // now for that user, with RememberMe false and Password null even though a password
            // was passed.
            credentials.RemoveToken("b@example.com", "two", "", "", "Engineer");
            var credential = credentials.GetCredentials();
            Assert.Equal(1, database.Table<CredentialModel>().Count());
            Assert.Equal("b@example.com", credential.UserName);
            Assert.False(credential.RememberMe);
            Assert.Null(credential.Password);
            credentials.RemoveCredential();
            Assert.Null(credentials.GetCredentials());

            var profile = new UserInfoDataAsccesService(database, new ObservableCollection<UserInfoDBModel>());
            profile.SaveUserInfoDBModel("Asha", "Rao", "555", "a@example.com", "u1");
            // A second save for the same user id replaces the row: one row remains, and the null
            // mobile number overwrites the earlier one.
            profile.SaveUserInfoDBModel("Asha", "Iyer", null, "a@example.com", "u1");
            Assert.Equal(1, database.Table<UserInfoDBModel>().Count());
            Assert.Equal("Iyer", profile.GetUserInfo().LastName);
            Assert.Null(profile.GetUserInfo().MobileNo);
            profile.RemoveUserInfo();
            Assert.Null(profile.GetUserInfo());
        }
    }
}
