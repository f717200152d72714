/*
 * Drives the whole app through an AppSession, a scripted phone that takes text commands such as
 * type, tap, select, show and back and returns what the screen printed. AppSession.ApiPrinted
 * captures the lines the server API printed while an action runs, so tests can check what was sent
 * and in what order. Helpers sign in and open project 1's buildings, then add buildings either
 * straight into the local database or by surveying one through the screens. Setting Common.token
 * to "expired" checks that a rejected call returns the user to the login page.
 */
using System;
using System.IO;
using System.Linq;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using FENRATRA.ViewModels;
using FENRATRA.Views;
using Xamarin.Forms;
using Xunit;

namespace FENRATRA.Tests
{
    /// <summary>
    /// Sync, error reports and the building calls no screen makes, against the stand-in API, begun
    /// past the start's run-permission check as the building screen tests are.
    /// </summary>
    public class SyncTests
    {
        /// <summary>Signs in through the login page, then opens the buildings of project 1.</summary>
        static AppSession SignedIn()
        {
            var session = new AppSession();
            session.Phone.Open(() => new App());
            session.Run("type txtUserName engineer@example.com", "type txtPassword Survey#2026", "tap btnLogin");
            session.OpenBuildings();
            return session;
        }

        /// <summary>
        /// Adds a completed building straight to the local database with no photos or signatures.
        /// Its Length and LengthUnit are later expected on the server joined as "10 m".
        /// </summary>
        static BuildingDBModel Completed(string buildingId)
        {
            var building = new BuildingDBModel { ProjectId = 1, BuildingId = buildingId, Address = "1 Hill Road", Length = "10", LengthUnit = "m", status = true };
            new BuildingDataAccessService().SaveBuildingDBModel(building);
            return building;
        }

        /// <summary>Surveys a new building through the app: photos, both signatures, saved as completed.</summary>
        static BuildingDBModel Surveyed(AppSession session, string buildingId, int photos)
        {
            var building = new BuildingDBModel { ProjectId = 1, BuildingId = buildingId, status = false };
            new BuildingDataAccessService().SaveBuildingDBModel(building);
            // Going back and reopening the list reloads it, so the building just added directly
            // appears.
            session.Run("back");
            session.OpenBuildings();
            // Finds the listed line containing "| B7 |" and takes the character after its opening
            // bracket as the row number. For example, "[0] Building ID: ..." gives "0".
            var row = session.Run("show").Split('\n').First(l => l.Contains("| " + buildingId + " |")).Trim().Substring(1, 1);
            session.Run("select lstBuildings " + row, "tab 2");
            for (var i = 0; i < photos; i++)
                session.Run("tap btnTakeImages", "photo " + session.Picture(), "tap payment_snapshot", "type txtCpation crack " + i, "tap btnFabSave");
            session.Run("tap Image_Signature1", "draw signatureView 10 10 200 80", "tap SubmitButton",
                "tap Image_Signature2", "draw signatureView 20 20 150 90", "tap SubmitButton", "tap btnSave", "back");
            return building;
        }

        [Fact]
        public void SyncSendsBuildingsSignaturesAndPhotoBatchesThenClearsThem()
        {
            var session = SignedIn();
            var surveyed = Surveyed(session, "B7", 4);
            var plain = Completed("B8");
            // Four photos and two signatures give the six files with the building id in their
            // names.
            var files = Directory.GetFiles(AppSession.Storage, "*_B7_*", SearchOption.AllDirectories);
            Assert.Equal(6, files.Length);

            string printed = null;
            var api = AppSession.ApiPrinted(() => printed = session.Run("tap SYNC", "show"));
            var lines = api.Split('\n');
            Assert.Matches(@"^STORED building (\d+) B7 of project 1 with 2 files: .*SurveyorSign.png .*OwnerSign.png", lines[0]);
            // The third word of "STORED building 12 B7 ..." is the server id, here "12".
            var serverId = lines[0].Split(' ')[2];
            Assert.StartsWith("STORED building", lines[1]);
            Assert.Contains(" B8 of project 1 with 0 files", lines[1]);
            // The four photos reach the server as a batch of three and then a batch of one, both
            // for B7's server id.
            Assert.StartsWith("STORED 3 images of building " + serverId + ": ", lines[2]);
            Assert.StartsWith("STORED 1 images of building " + serverId + ": ", lines[3]);
            Assert.Equal("SYNCED building " + serverId + " with 4 images", lines[4]);
            Assert.Contains("SYNCED building", lines[5]);
            // The sync ends by sending the error log; with none, nothing is sent.
            Assert.Equal(6, lines.Length);
            // B8 was stored right after B7, so its server id is one more, and the test looks its
            // row up there.
            Assert.Equal("10 m", (string)AppSession.Api.Buildings[int.Parse(serverId) + 1]["Length"]);

            // After success the list is emptied, the progress bar reset and the busy indicator
            // hidden.
            Assert.Contains("ALERT Success: All buildings saved on server successfully.", printed);
            Assert.Contains("lstBuildings: 0 items", printed);
            Assert.Contains("styledProgressBar: 0", printed);
            Assert.Contains("layoutIndicator: 1 items (hidden)", printed);
            Assert.False(FENRATRA.Helpers.Utils.IsSyncInProgress);
            Assert.True(Phone.PhoneWakeLock.Held);
            // Syncing removes B7's local image rows and its photo and signature files.
            Assert.Empty(new CrackImageDataAccessService().GetCrackImageDBModelsByAutoId(surveyed.AutoId));
            Assert.DoesNotContain(files, File.Exists);

            string sent = null;
            session.Phone.Do(async () => sent = await new AppLevelService().InsertDataToSharepoint(new FenratraAppBuildingModel { Title = "ZALNERIO" }));
            Assert.Equal("Error", sent);
        }

        [Fact]
        public void NothingCompletedSaysSoAndAFailedBuildingIsNamedAndKept()
        {
            var session = SignedIn();
            Assert.Contains("ALERT Info: No building details found to save", session.Run("tap SYNC"));

            // B9's first signature points at a file that does not exist, and the save updates its
            // row. B9 is therefore expected to fail while B8 goes through.
            var failing = Completed("B9");
            failing.SignPath1 = Path.Combine(session.DataFolder, "gone.png");
            new BuildingDataAccessService().SaveBuildingDBModel(failing);
            Completed("B8");
            string printed = null;
            var api = AppSession.ApiPrinted(() => printed = session.Run("tap SYNC", "show"));
            Assert.Contains("ALERT Error: Oop's something went wrong, following buildings are not saved: B9", printed);
            // The failed building stays in the list, and its server id is expected to stay 0.
            Assert.Contains("[0] Building ID: | SUBMITTED | B9", printed);
            Assert.Contains("STORED error report JSON from engineer@example.com on Android#", api);
            Assert.Equal(0, new BuildingDataAccessService().GetBuildingByAutoId(failing.AutoId).DBbuildingid);
        }

        [Fact]
        public void ErrorLogKeepsTheLastErrorAndReportsAreSent()
        {
            var session = SignedIn();
            // Each logged exception replaces the previous log, so only the second remains, along
            // with the signed-in user's name.
            new InvalidOperationException("first").ToLogUnhandledException("[Test/First]");
            new InvalidOperationException("second").ToLogUnhandledException("[Test/Second]");
            var log = File.ReadAllText(ExceptionService.FilePath);
            Assert.Contains("UserName: engineer@example.com", log);
            Assert.Contains("[Test/Second]", log);
            Assert.DoesNotContain("[Test/First]", log);

            string result = null;
            // Without an argument the log file is sent as an OTHER report and then deleted. The
            // result comes back as a quoted JSON string.
            var api = AppSession.ApiPrinted(() => session.Phone.Do(async () => result = await ExceptionService.SaveExceptionAsync()));
            Assert.Equal("\"Success\"", result);
            Assert.Equal("STORED error report OTHER from engineer@example.com on ANDROID", api);
            Assert.False(File.Exists(ExceptionService.FilePath));

            // A report with no AppType yields "Error", and nothing reaches the server.
            var report = new ExceptionModel { ErrorString = "{}", ErrorType = "JSON", UserName = "engineer@example.com" };
            api = AppSession.ApiPrinted(() => session.Phone.Do(async () => result = await ExceptionService.SaveExceptionAsync(report)));
            Assert.Equal(("Error", ""), (result, api));
            report.AppType = "ANDROID";
            api = AppSession.ApiPrinted(() => session.Phone.Do(async () => result = await ExceptionService.SaveExceptionAsync(report)));
            // With AppType set, the stored app field becomes a '#'-joined description of the
            // device that includes Environment.MachineName.
            Assert.Equal("STORED error report JSON from engineer@example.com on Android#Stand-in phone#FENRATRA#" + Environment.MachineName + "#10#", api);

            Common.token = "expired";
            session.Phone.Do(async () => await ExceptionService.SaveExceptionAsync(report));
            Assert.IsType<LoginPage>(session.Phone.ShownPage);
        }

        [Fact]
        public void ABuildingAddedThroughTheServiceComesBackFromTheServer()
        {
            var session = SignedIn();
            var service = new BuildingService();
            string added = null;
            Tuple<System.Collections.Generic.List<BuildingModel>, bool> buildings = null;
            session.Phone.Do(async () =>
            {
                // On success AddBuildingAsync returns the created building as JSON, whose Id the
                // test compares with the listed building.
                added = await service.AddBuildingAsync(new AddBuildingViewModel { ProjectId = 2, BuildingId = "R1", Address = "Flyover pier 4", DateOfSurvey = new DateTime(2026, 12, 1) });
                buildings = await service.GetBuildingDataAsync(2);
            });
            Assert.NotEqual("Error", added);
            // Item2 of the result is the failure flag: false here, and true when the route is
            // missing or the token is rejected.
            Assert.False(buildings.Item2);
            var building = Assert.Single(buildings.Item1);
            Assert.Equal(("R1", "Flyover pier 4", 2), (building.BuildingId, building.Address, building.ProjectId));
            Assert.Equal(Newtonsoft.Json.JsonConvert.DeserializeObject<BuildingModel>(added).Id, building.Id);

            // Runs the call with the Path_GetBuildings setting pointed at the
            // /api/Building/Missing route, built on the FENRATRA_API_URL environment variable.
            AppSession.WithServerPath("Path_GetBuildings", Environment.GetEnvironmentVariable("FENRATRA_API_URL") + "/api/Building/Missing", () =>
                session.Phone.Do(async () => buildings = await service.GetBuildingDataAsync(2)));
            Assert.True(buildings.Item2);

            Common.token = "expired";
            session.Phone.Do(async () => buildings = await service.GetBuildingDataAsync(2));
            Assert.True(buildings.Item2);
            Assert.IsType<LoginPage>(session.Phone.ShownPage);
        }
    }
}
