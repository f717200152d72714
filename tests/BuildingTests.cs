/*
 * Checks the building screens end to end. It covers the list and its painted rows, adding a
 * building, the survey tabs with area and unit handling, save and submit, sleep, signatures, crack
 * photos with drawn strokes, captions and numbered files, removing photos, the fault image editor
 * and deleting a building. Buildings are written straight into the local database with Building,
 * and each test opens the screens with OpenBuildings or OpenSurvey. Results are read back from the
 * printed lines, the database, Common.crackImageModels and the image files under the phone's
 * storage. RunWithDatabaseLocked makes the app's database work fail so the error paths can be
 * checked, and DisplayListeners shows whether a closed page still listens for display changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using FENRATRA.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace FENRATRA.Tests
{
    /// <summary>
    /// The building screens, begun past the start's run-permission check (whose refusal has its
    /// own test): each opens a project's buildings as choosing the project does.
    /// </summary>
    public class BuildingTests
    {
        /// <summary>
        /// Photos are saved here as AutoId_BuildingId_n.jpg, numbered from 1, and signatures go to
        /// Signs as AutoId_BuildingId_SurveyorSign.png, as the assertions below expect.
        /// </summary>
        const string FaultImages = AppSession.Storage + "/FaultImages/";
        const string Signs = AppSession.Storage + "/Signs/";

        /// <summary>
        /// Writes the building directly through the data access service, with a fixed address and
        /// today's survey date, and returns the object that was saved.
        /// </summary>
        static BuildingDBModel Building(string buildingId, bool status = false, int projectId = 1)
        {
            var building = new BuildingDBModel { ProjectId = projectId, BuildingId = buildingId, Address = "12 Hill Road", status = status, DateOfSurvey = DateTime.Today };
            new BuildingDataAccessService().SaveBuildingDBModel(building);
            return building;
        }

        /// <summary>
        /// Reads the row again from the database, so each call sees what the app last wrote rather
        /// than the test's own object.
        /// </summary>
        static BuildingDBModel Stored(int autoId) => new BuildingDataAccessService().GetBuildingByAutoId(autoId);

        /// <summary>Opens the survey of the one building B7 on its photos tab.</summary>
        static AppSession OpenSurvey(out BuildingDBModel building)
        {
            var session = new AppSession();
            building = Building("B7");
            session.OpenBuildings();
            // Row 0 is the only building. Tab 2 is the page titled "Photos and signatures", and
            // tab 1 holds the measurements.
            session.Run("select lstBuildings 0", "tab 2");
            return session;
        }

        static string TakePhoto(AppSession session, string caption, params string[] strokes)
        {
            // Each stroke is "x1 y1 x2 y2" on the drawing grid. The camera is given a fresh 1200 x
            // 1200 picture before the snapshot is tapped, and the caption is typed before saving.
            // For example, "50 50 150 150" draws one line.
            var commands = new[] { "tap btnTakeImages", "photo " + session.Picture(), "tap payment_snapshot" }
                .Concat(strokes.Select(s => "draw gridCanvas " + s))
                .Concat(new[] { "type txtCpation " + caption, "tap btnFabSave" });
            return session.Run(commands.ToArray());
        }

        static bool IsBlue(SKBitmap bitmap, int x, int y)
        {
            // The loose limits let the check hold on JPEG output, whose colours shift slightly
            // after compression. IsRed below uses the same limits with the channels swapped.
            var pixel = bitmap.GetPixel(x, y);
            return pixel.Blue > 150 && pixel.Red < 100;
        }

        /// <summary>Runs the commands while another connection holds the app's database locked.</summary>
        static string RunWithDatabaseLocked(AppSession session, params string[] commands)
        {
            using (var other = new SQLite.SQLiteConnection(Path.Combine(session.DataFolder, "FENRATRA.db3")))
            {
                // The second connection's exclusive transaction blocks the app's own connection to
                // the same file. When the using block disposes that connection, the open
                // transaction is rolled back and the lock is released.
                other.Execute("BEGIN EXCLUSIVE");
                return session.Run(commands);
            }
        }

        /// <summary>Who listens for changes of the display (DeviceDisplay.MainDisplayInfoChanged).</summary>
        static object[] DisplayListeners() =>
            ((Delegate)typeof(Xamarin.Essentials.DeviceDisplay).GetField("MainDisplayInfoChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                ?.GetInvocationList().Select(handler => handler.Target).ToArray() ?? new object[0];

        static bool IsRed(SKBitmap bitmap, int x, int y)
        {
            var pixel = bitmap.GetPixel(x, y);
            return pixel.Red > 150 && pixel.Blue < 100;
        }

        [Fact]
        public void BuildingsAreListedNewestFirstWithTheirStatus()
        {
            var session = new AppSession();
            // B9 belongs to project 2 and so is left out. B2 was saved last but is listed first,
            // and its true status shows as SUBMITTED.
            Building("B1");
            Building("B2", status: true);
            Building("B9", projectId: 2);
            session.OpenBuildings();
            var printed = session.Run("show").Replace("\r", "");
            Assert.Contains("lstBuildings: 2 items\n    [0] Building ID: | SUBMITTED | B2", printed);
            Assert.Contains("    [1] Building ID: | NOT-SUBMITTED | B1", printed);
        }

        [Fact]
        public void EachBuildingRowIsPaintedInItsBuildingsColours()
        {
            var session = new AppSession();
            Building("B1");
            Building("B2");
            session.OpenBuildings();
            var list = session.Phone.Find<ListView>("lstBuildings");
            var buildings = list.ItemsSource.Cast<BuildingModel>().ToList();
            // The two rows must get different accents, otherwise the per-row colour checks below
            // could pass on a shared colour.
            Assert.NotEqual(buildings[0].Colors.Accent, buildings[1].Colors.Accent);
            for (var row = 0; row < 2; row++)
            {
                // Each row's template holds exactly one SKCanvasView, and Shown is set only once
                // that canvas has painted with a non-zero size.
                var canvas = ((Grid)((ViewCell)list.TemplatedItems[row]).View).Children.OfType<SKCanvasView>().Single();
                Assert.NotNull(canvas.Shown);
                using (var bitmap = SKBitmap.FromImage(canvas.Shown))
                {
                    // The bottom-right pixel carries the accent colour and pixel (1, 1) the extra
                    // dark accent.
                    Assert.Equal(buildings[row].Colors.Accent.ToSKColor(), bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1));
                    Assert.Equal(buildings[row].Colors.ExtraDarkAccent.ToSKColor(), bitmap.GetPixel(1, 1));
                }
            }
            // Painting the rows must not write the app's error log.
            Assert.False(File.Exists(ExceptionService.FilePath));
        }

        [Fact]
        public void AddBuildingStoresItAndChecksAddressAndId()
        {
            var session = new AppSession();
            // Project 3 starts with no buildings, so the Single below proves that exactly one row
            // was added.
            session.OpenBuildings(3);
            var printed = session.Run("tap imgButton", "type txtBuildingName Tower A", "type txtBuildingId B 7", "type txtLocationChainage CH 1+200",
                "type txtPropertyOwner Mr Rao", "type txtPropertyOwnerContact 555", "tap btnAddBuilding");
            // Everything but the address is filled in, so the address check is the first to fail.
            Assert.Contains("ALERT Error: Please enter building address!", printed);
            printed = session.Run("type txtAddress 12 Hill Road", "tap btnAddBuilding");
            // With the address given, the id "B 7" is refused because it contains a space.
            Assert.Contains("ALERT Error: Space are not allowed in building id, Please try again.", printed);

            // Under the lock the add fails after the confirmation is answered yes. The form keeps
            // "B7" so the user can retry.
            printed = RunWithDatabaseLocked(session, "type txtBuildingId B7", "answer yes", "tap btnAddBuilding", "show");
            Assert.Contains("ALERT Error: Oop's something went wrong while adding building, please try again!", printed);
            Assert.Contains("txtBuildingId: B7", printed);

            // Two answers are queued, the first for the add's confirmation and the second for "add
            // another". Answering yes to the second keeps the page open with the id field cleared.
            printed = session.Run("date dpDateOfSurvey 2026-11-30", "answer yes yes", "tap btnAddBuilding", "show");
            Assert.Contains("ALERT Success: Building details added successfully! Do you want to add another building", printed);
            Assert.Contains("txtBuildingId: \n", printed.Replace("\r", ""));
            var stored = Assert.Single(new BuildingDataAccessService().GetBuildingsByProjectId(3));
            // A building added on the phone is not submitted and has DBbuildingid 0.
            Assert.Equal(("Tower A", "B7", "Mr Rao", false, 0), (stored.BuildingName, stored.BuildingId, stored.PropertyOwner, stored.status.Value, stored.DBbuildingid));
            Assert.Equal(new DateTime(2026, 11, 30), stored.DateOfSurvey.Date);

            session.Run("type txtBuildingId B8", "type txtAddress 14 Hill Road", "type txtLocationChainage CH 1+300", "type txtPropertyOwnerContact 556",
                "answer yes no", "tap btnAddBuilding");
            Assert.Equal("Buildings", session.Phone.ShownPage.Title);
            Assert.Contains("[0] Building ID: | NOT-SUBMITTED | B8", session.Run("show"));
        }

        [Fact]
        public void SurveyComputesAreaFollowsUnitsRefusesBadCountsAndSaves()
        {
            var session = new AppSession();
            var building = Building("B7");
            session.OpenBuildings();
            // Choosing m for breadth also sets length and height to m. The area is length times
            // breadth, 12.5 x 8 = 100, and height is left out. "abc" is refused and leaves 0. The
            // eight-digit count is refused and keeps its first seven digits.
            var printed = session.Run("select lstBuildings 0", "tab 1", "type txtLength 12.5", "type txtBreath 8", "pick pickerBreath m",
                "type txtHeight 9", "type txtMinorCrackExternal abc", "type txtMinorCrackInternal 12345678", "type txtMajorCrackExternal 42", "show");
            Assert.Contains("ALERT Error: Please enter only number(0-9) values!", printed);
            Assert.Contains("ALERT Error: Less than 8 digit number are allowed!", printed);
            foreach (var line in new[] { "txtArea: 100", "lblAreaUnit: m sq", "pickerLength: m", "pickerHeight: m", "txtMinorCrackExternal: 0", "txtMinorCrackInternal: 1234567" })
                Assert.Contains(line, printed);
            // "8x" is not a number, so breadth stays 8. Length 3 then gives the stored area 3 x 8
            // = 24.
            Assert.Contains("ALERT Error: Please enter decimal value in Breadth!", session.Run("type txtBreath 8x", "type txtLength 3"));

            printed = session.Run("tab 2", "tap btnFabSave");
            Assert.Contains("ALERT Success: Building details saved in local database", printed);
            var stored = Stored(building.AutoId);
            // Saving on the photos tab stores the measurements and the major crack count but
            // leaves the building not submitted.
            Assert.Equal(("3", "8", "24", "m", "m", "42", false), (stored.Length, stored.Breath, stored.Area, stored.LengthUnit, stored.HeightUnit, stored.MajorCrackExternal, stored.status.Value));

            // btnSave marks the building completed. Later edits, saved when the tab changes, keep
            // that status and store the new owner.
            Assert.Contains("marked as completed", session.Run("tap btnSave"));
            Assert.True(Stored(building.AutoId).status);
            session.Run("tab 0", "type txtPropertyOwner Mr Rao", "tab 1");
            Assert.True(Stored(building.AutoId).status);
            Assert.Equal("Mr Rao", Stored(building.AutoId).PropertyOwner);

            // Answering no to the submit confirmation leaves the user on the photos page.
            printed = session.Run("answer no", "tab 2", "tap btnFabSubmit");
            Assert.Contains("ALERT Confirm: Building details will be ready for sync", printed);
            Assert.Equal("Photos and signatures", session.Phone.ShownPage.Title);
            // A submit that fails under the lock alerts, shows no success and stays on the page.
            printed = RunWithDatabaseLocked(session, "tap btnFabSubmit");
            Assert.Contains("ALERT Error: Oop's something went wrong! Please try again.", printed);
            Assert.DoesNotContain("ALERT Success", printed);
            Assert.Equal("Photos and signatures", session.Phone.ShownPage.Title);
            printed = session.Run("tap btnFabSubmit", "show");
            Assert.Contains("ALERT Success: Building details saved and ready for sync to server.", printed);
            // A successful submit returns to the list, where B7 now shows as SUBMITTED.
            Assert.Contains("[0] Building ID: | SUBMITTED | B7", printed);
        }

        [Fact]
        public void SleepSavesTheSurveyAsItStands()
        {
            var session = OpenSurvey(out var building);
            // Sleep stores the unsaved owner but does not submit the building.
            session.Run("tab 0", "type txtPropertyOwner Mr Rao", "sleep");
            Assert.Equal("Mr Rao", Stored(building.AutoId).PropertyOwner);
            Assert.False(Stored(building.AutoId).status);
        }

        [Fact]
        public void SignatureIsSavedAsPngAndShownWhileABlankPadAlerts()
        {
            var session = OpenSurvey(out var building);
            // A stroke from (10, 10) to (200, 80) is drawn on the pad. The saved PNG's path is
            // shown on the survey page, and its width of more than 190 shows that it holds the
            // stroke.
            var printed = session.Run("tap Image_Signature1", "draw signatureView 10 10 200 80", "tap SubmitButton", "show");
            var file = Signs + building.AutoId + "_B7_SurveyorSign.png";
            Assert.Contains("Image_Signature1: " + file, printed);
            using (var signature = SKBitmap.Decode(file))
                Assert.True(signature.Width > 190);

            // A blank pad gives no image, so submitting alerts and the signature page stays open.
            printed = session.Run("tap Image_Signature2", "tap SubmitButton");
            Assert.Contains("ALERT Error: Oop's something wrong, please try again!", printed);
            Assert.IsType<SignaturePage>(session.Phone.ShownPage);
            // The path is stored only once the survey is saved after going back.
            session.Run("back", "tap btnFabSave");
            Assert.Equal(file, Stored(building.AutoId).SignPath1);
        }

        [Fact]
        public void CrackPhotoGetsArrowsCaptionAndItsNumberedFile()
        {
            var session = OpenSurvey(out var building);
            var printed = TakePhoto(session, "crack near window", "50 50 150 150", "200 50 300 150");
            Assert.Contains("ALERT Success: Hurray, image saved successfully.", printed);
            var file = FaultImages + building.AutoId + "_B7_1.jpg";
            var photo = Assert.Single(Common.crackImageModels);
            // The first photo of the building is numbered 1, and its model carries the building's
            // AutoId, the file and the caption.
            Assert.Equal((file, "crack near window", building.AutoId, 1), (photo.FileName, photo.Caption, photo.AutoId, photo.Id));
            Assert.Contains("layoutFaultImages: 1 items", session.Run("show"));

            printed = session.Run("tap btnTakeImages", "photo " + session.Picture(), "tap payment_snapshot", "draw gridCanvas 50 50 150 150",
                "draw gridCanvas 200 50 300 150", "tap btnFabClear", "tap btnFabSave");
            using (var saved = SKBitmap.Decode(FaultImages + building.AutoId + "_B7_2.jpg"))
            {
                // The checked points are the two strokes' midpoints, (100, 100) and (250, 100),
                // times 10/3. The first stroke stays blue and the undone second one leaves no
                // blue.
                Assert.True(IsBlue(saved, 333, 333));
                Assert.False(IsBlue(saved, 833, 333));
            }
            // The photos become database rows only when the survey page itself is saved, which
            // stores both photos.
            session.Run("tap btnFabSave");
            Assert.Equal(2, new CrackImageDataAccessService().GetCrackImageDBModelsByAutoId(building.AutoId).Count);

            // The next photo's number follows the last stored file name, even on a new visit.
            session.Run("back", "select lstBuildings 0", "tab 2");
            TakePhoto(session, "third");
            Assert.True(File.Exists(FaultImages + building.AutoId + "_B7_3.jpg"));
        }

        [Fact]
        public void CrackPhotoPageStaysOnAFailedSaveIgnoresACancelledTouchAndUndoesOnlyTheNewPhoto()
        {
            var session = OpenSurvey(out var building);
            // Saving with no photo taken alerts, stays on the highlighter page and adds no model.
            var printed = session.Run("tap btnTakeImages", "tap btnFabSave");
            Assert.Contains("ALERT Error: Oop's something went wrong while saving image, please try again!", printed);
            var page = Assert.IsType<CrackHighlighterPage>(session.Phone.ShownPage);
            Assert.Empty(Common.crackImageModels);

            session.Run("photo " + session.Picture(), "tap payment_snapshot", "draw gridCanvas 50 50 150 150");
            var grid = session.Phone.Find<View>("gridCanvas");
            var touch = grid.Effects.OfType<TouchTracking.TouchEffect>().Single();
            // Touch id 99 is pressed and then cancelled, so no stroke must be left for it, and the
            // shown canvas has no blue at the checked point.
            session.Phone.Do(() =>
            {
                touch.OnTouchAction(grid, new TouchTracking.TouchActionEventArgs(99, TouchTracking.TouchActionType.Pressed, new Point(250, 250), true));
                touch.OnTouchAction(grid, new TouchTracking.TouchActionEventArgs(99, TouchTracking.TouchActionType.Cancelled, new Point(250, 250), false));
            });
            using (var shown = SKBitmap.FromImage(session.Phone.Find<SKCanvasView>("canvasView").Shown))
                Assert.False(IsBlue(shown, 200, 200));

            // A smaller second photo, then undo: the canvas keeps that photo, at the canvas's size.
            printed = session.Run("photo " + session.Picture(300), "tap payment_snapshot", "tap btnFabClear", "type txtCpation small", "tap btnFabSave");
            Assert.Contains("ALERT Success: Hurray, image saved successfully.", printed);
            using (var saved = SKBitmap.Decode(FaultImages + building.AutoId + "_B7_1.jpg"))
            {
                Assert.Equal((360, 360), (saved.Width, saved.Height));
                // SKColors.LightGray has red 211, so a red value above 150 at the centre shows the
                // picture itself, not a blank canvas.
                Assert.True(saved.GetPixel(180, 180).Red > 150);
            }
            // After the save closes the page, it no longer listens for display changes.
            Assert.DoesNotContain(page, DisplayListeners());
        }

        [Fact]
        public void RemovingAPhotoDeletesItsFileEntryAndRowButNotASyncedOne()
        {
            var session = OpenSurvey(out var building);
            TakePhoto(session, "first");
            TakePhoto(session, "second");
            session.Run("tap btnFabSave");
            var tag = building.AutoId + "_";
            // The removal confirmation is answered yes ahead of time. The photo's entry is named
            // AutoId_1, and tapping it removes the file, the shared model and the database row.
            var printed = session.Run("answer yes", "tap " + tag + "1", "show");
            Assert.Contains("ALERT Do you want to remove this image?:", printed);
            Assert.DoesNotContain(tag + "1:", printed);
            Assert.False(File.Exists(FaultImages + tag + "B7_1.jpg"));
            Assert.Equal("second", Assert.Single(Common.crackImageModels).Caption);
            Assert.Equal("second", Assert.Single(new CrackImageDataAccessService().GetCrackImageDBModelsByAutoId(building.AutoId)).Caption);

            var images = new CrackImageDataAccessService();
            // Photo 2 is marked as synced directly in the database, and a synced photo is refused
            // removal and keeps its file.
            images.SaveCrackImagesDBModel(new CrackImageModel { AutoId = building.AutoId, Id = 2, IsSync = true });
            printed = session.Run("tap " + tag + "2");
            Assert.Contains("ALERT Cannot Delete: This image is already synced to server", printed);
            Assert.True(File.Exists(FaultImages + tag + "B7_2.jpg"));
        }

        [Fact]
        public void FaultImageEditorSavesTheEditedImageWithThumbnailAndDeletesIt()
        {
            var session = OpenSurvey(out var building);
            TakePhoto(session, "first");
            session.Run("tap btnFabSave");
            var stored = new CrackImageDataAccessService().GetCrackImageById(building.AutoId, 1);
            // The editor's model is built from the stored row with an added thumbnail path. The
            // same path is set on the shared model, so both point at one thumbnail.
            var model = new CrackImageModel
            {
                AutoId = stored.AutoId, Id = stored.Id, ImageId = stored.ImageId, BuildingId = stored.BuildingId, FileName = stored.FileName,
                ShortFileName = stored.ShortFileName, Caption = stored.Caption, CaptionNumber = 1,
                ThumbnailShortFileName = "thumb_" + stored.ShortFileName, ThumbnailFileName = FaultImages + "thumb_" + stored.ShortFileName
            };
            Common.crackImageModels.Single().ThumbnailFileName = model.ThumbnailFileName;
            var editor = new FaultImageEditorDeletePage(model);
            session.Phone.Do(() => session.Phone.ShownPage.Navigation.PushAsync(editor));
            // Two strokes are drawn and the second is cleared before a new caption is saved. The
            // caption appears as "Caption_1" because CaptionNumber is 1.
            var printed = session.Run("show", "draw gridCanvas 50 50 150 150", "draw gridCanvas 200 50 300 150", "tap btnClear", "type txtCpation wider crack", "tap btnSave");
            Assert.Contains("lblCaption: Caption_1:", printed);
            Assert.Contains("ALERT Success: Image details saved in local database", printed);
            Assert.Equal("wider crack", new CrackImageDataAccessService().GetCrackImageById(building.AutoId, 1).Caption);
            Assert.Equal("wider crack", Common.crackImageModels.Single().Caption);
            using (var edited = SKBitmap.Decode(stored.FileName))
            {
                // The edited file has the kept stroke in red at (333, 333). The cleared stroke's
                // point and the corner pixel (3, 3) are not red.
                Assert.True(IsRed(edited, 333, 333));
                Assert.False(IsRed(edited, 833, 333));
                Assert.False(IsRed(edited, 3, 3));
            }
            Assert.DoesNotContain(editor, DisplayListeners());
            // Saving also writes an 80 x 80 thumbnail to the model's thumbnail path.
            using (var thumbnail = SKBitmap.Decode(model.ThumbnailFileName))
                Assert.Equal((80, 80), (thumbnail.Width, thumbnail.Height));

            session.Phone.Do(() => session.Phone.ShownPage.Navigation.PushAsync(new FaultImageEditorDeletePage(model)));
            // Deleting from a second editor removes the shared model, the row, the photo and its
            // thumbnail.
            printed = session.Run("tap btnDelete");
            Assert.Contains("ALERT Delete: Do you want to remove this image?", printed);
            Assert.Empty(Common.crackImageModels);
            Assert.Null(new CrackImageDataAccessService().GetCrackImageById(building.AutoId, 1));
            Assert.False(File.Exists(stored.FileName));
            Assert.False(File.Exists(model.ThumbnailFileName));
        }

        [Fact]
        public void DeletingABuildingRemovesItsPhotosSignaturesAndRow()
        {
            var session = OpenSurvey(out var building);
            TakePhoto(session, "first");
            // One photo and one signature are saved for B7 before returning to the list.
            session.Run("tap Image_Signature1", "draw signatureView 10 10 200 80", "tap SubmitButton", "tap btnFabSave", "back");
            var photo = FaultImages + building.AutoId + "_B7_1.jpg";
            var signature = Signs + building.AutoId + "_B7_SurveyorSign.png";
            Assert.True(File.Exists(photo) && File.Exists(signature));

            // With the confirmation answered no, the building stays in the database.
            session.Run("answer no", "celltap lstBuildings 0 btnDeleteBuilding");
            Assert.NotNull(Stored(building.AutoId));
            // Once the deletion is confirmed, the row, the photo rows and both files are all gone.
            var printed = session.Run("celltap lstBuildings 0 btnDeleteBuilding", "show");
            Assert.Contains("ALERT Confirm: Are you sure about deleting this building, it's not sync to server yet?", printed);
            Assert.Contains("lstBuildings: 0 items", printed);
            Assert.Null(Stored(building.AutoId));
            Assert.Empty(new CrackImageDataAccessService().GetCrackImageDBModelsByAutoId(building.AutoId));
            Assert.False(File.Exists(photo) || File.Exists(signature));
        }
    }
}
