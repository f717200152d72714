/*
 * Lists the buildings stored locally for one project, paints the cell and header backgrounds with
 * SkiaSharp, and uploads buildings with their crack images to the server. Sync runs in two passes.
 * First, completed buildings are posted and their server id is written into the local rows. Then
 * the unsynced images of each building from GetSavedBuilding are sent in batches, the building is
 * finalized on the server, and its local files and rows are removed. A static flag in Utils stays
 * set while syncing, so OnAppearing can restore the busy indicator if the page reappears mid-sync;
 * GetBuildingDataAsync rebuilds the list after sync, deletion and each appearance.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingPage : ContentPage
    {
        /// <summary>
        /// Project whose buildings are shown. The constructor replaces this with its argument, and
        /// its Id drives every query, sync and list refresh on the page.
        /// </summary>
        private ProjectModel projectModel = new ProjectModel();
        /// <summary>
        /// Three shades parsed from hex strings in the constructor; they are used only to build the
        /// matching paints below.
        /// </summary>
        private SKColor _accentColor;
        private SKColor _accentDarkColor;
        private SKColor _accentExtraDarkColor;
        /// <summary>
        /// Paints created once in the constructor and reused by SKCanvasView_PaintSurface: the base
        /// fill, the larger overlay and the smaller overlay.
        /// </summary>
        private SKPaint _accentPaint;
        private SKPaint _accentDarkPaint;
        private SKPaint _accentExtraDarkPaint;
        /// <summary>
        /// Platform implementation resolved through DependencyService; only its GetCoordinates is
        /// called, from the cell painter.
        /// </summary>
        private IViewLocationFetcher viewLocationFetcher;
        /// <summary>
        /// Fraction passed to styledProgressBar.ProgressTo during sync. It rises by one step per
        /// building and is reset to 0 in the sync's finally block.
        /// </summary>
        float progress = 0;
        /// <summary>
        /// Stores the project, builds the colours and paints, resolves the location service and
        /// adds the SYNC toolbar button.
        /// </summary>
        public BuildingPage(ProjectModel model)
        {
            // Any exception during setup is caught here without being logged, and the steps after
            // the failing one do not run.
            try
            {
                InitializeComponent();
                projectModel = model;

                // Each hex string becomes a Xamarin.Forms Color and is then converted to an
                // SKColor through the SkiaSharp.Views.Forms extension.
                _accentColor = Color.FromHex("#FFF571").ToSKColor();
                _accentDarkColor = Color.FromHex("#F1EE55").ToSKColor();
                _accentExtraDarkColor = Color.FromHex("#F3DD3F").ToSKColor();

                _accentPaint = new SKPaint
                {
                    Color = _accentColor
                };
                _accentDarkPaint = new SKPaint
                {
                    Color = _accentDarkColor
                };
                _accentExtraDarkPaint = new SKPaint
                {
                    Color = _accentExtraDarkColor
                };

                viewLocationFetcher = DependencyService.Get<IViewLocationFetcher>();

                AddCommand = new Command(() =>
                {
                });

                // The toolbar command calls the async void SYNC_Clicked without awaiting it.
                // Errors inside the sync are handled by that method's own try block.
                var menuItem = new ToolbarItem
                {
                    Text = "SYNC",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 1,
                    Command =  new Command(SYNC_Clicked),
                    IconImageSource = "ic_sync_white.png"
                };
                ToolbarItems.Add(menuItem);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pops this page itself and returns true, which tells Xamarin.Forms the press is handled
        /// so the default back navigation does not run as well. PopAsync is started but not
        /// awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
            }
            catch (Exception ex) { ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/OnBackButtonPressed()]"); }

            Navigation.PopAsync();

            return true;

        }

        /// <summary>
        /// Uploads this project's buildings in two passes, shows a result alert, then always resets
        /// the progress bar, reloads the list and hides the indicator. Failures are collected by
        /// BuildingId in notSavedBuildings instead of stopping the run.
        /// </summary>
        private async void SYNC_Clicked()
        {
           
            // When the key is missing, sync goes ahead. When the stored value converts to false, a
            // warning appears and MainPage is replaced by a new navigation stack on ProjectPage.
            // This check sits outside the try, so the finally block does not run after this
            // return.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
            {
                if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                {
                    await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                    Application.Current.MainPage = new NavigationPage(new ProjectPage());
                    return;
                }
            }
            try
            {
                // With no connection only an alert is shown, but the finally block still resets
                // the bar, reloads the list and clears the indicator.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Info", "No active internet connection found. Please try again.", "OK");
                }
                else
                {
                    DependencyService.Get<IWakeLockService>().WakeLock();
                    // UI changes are posted to the main thread. Utils.IsSyncInProgress is static
                    // state that OnAppearing reads to show the indicator again.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        actInd.IsRunning = true;
                        actInd.IsEnabled = true;
                        layoutIndicator.IsVisible = true;
                        Utils.IsSyncInProgress = true;
                    });
                    AppLevelService appLevelService = new AppLevelService();
                    BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                    // Input for the first pass. Its count is also used at the end to choose the
                    // wording of the result alerts.
                    List<BuildingDBModel> buildingDBModels = buildingDataAccessService.GetCompletedBuildingsByProjectId(projectModel.Id);
                    // Holds the BuildingId of each failed building. Later steps check Contains
                    // before adding, but the first pass adds without that check.
                    List<string> notSavedBuildings = new List<string>();
                    List<string> notSavedImages = new List<string>();

                    // Stays empty when no credentials are stored. It is written into the exception
                    // records and the post-sync record.
                    string userName = "";
                    CredentialsDataAccess credentialsDataAccess = new CredentialsDataAccess();
                    CredentialModel credentialModel = credentialsDataAccess.GetCredentials();
                    if (credentialModel != null)
                        userName = credentialModel.UserName;
                    // Each building has its own try, so one failure does not stop the others.
                    foreach (var item in buildingDBModels)
                {
                    try
                    {
                        BuildingModel buildingModelSave = SqliteModelHelper.ConvertToBuildingModel(item);
                        // Units are appended as text on the converted copy before upload. For
                        // example, Length "12" with LengthUnit "m" becomes "12 m", and Area "144"
                        // becomes "144 m sq". The stored row keeps the bare numbers.
                        buildingModelSave.Length = buildingModelSave.Length + " " + buildingModelSave.LengthUnit;
                        buildingModelSave.Breath = buildingModelSave.Breath + " " + buildingModelSave.LengthUnit;
                        buildingModelSave.Area = buildingModelSave.Area + " " + buildingModelSave.LengthUnit + " sq";
                        buildingModelSave.Height = buildingModelSave.Height + " " + buildingModelSave.HeightUnit;
                        BuildingService buildingService = new BuildingService();
                        // SaveBuildingAsync reports failure with the literal string "Error"; any
                        // other result is parsed as the saved building's JSON.
                        string result = await buildingService.SaveBuildingAsync(buildingModelSave);
                        if (result == "Error")
                        {
                            notSavedBuildings.Add(item.BuildingId);
                        }
                        else
                        {
                            // Blocks the current thread for 300 ms before the response is
                            // processed.
                            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(300));
                            // The server's Id for the building is written into the local row as
                            // DBbuildingid. The second pass looks up images and finalizes the
                            // building by this id.
                            Models.BuildingModel building = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.BuildingModel>(result);
                            BuildingDBModel buildingModel = buildingDataAccessService.GetBuildingByAutoId(item.AutoId);
                            buildingModel.DBbuildingid = building.Id;
                            buildingDataAccessService.SaveBuildingDBModel(buildingModel);
                            CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                            // Each crack image of the building, matched by the local AutoId, is
                            // saved again with the new DBbuildingid and its other fields
                            // unchanged. This lets GetCrackImageByIsSync(false, DBbuildingid) find
                            // them in the second pass.
                            List<CrackImageDBModel> crackImageDBModels = crackImageDataAccessService.GetCrackImageDBModelsByAutoId(item.AutoId);
                            foreach (var img in crackImageDBModels)
                            {
                                CrackImageModel crackImageModel = new CrackImageModel();
                                crackImageModel.Id = img.Id;
                                crackImageModel.ImageId = img.ImageId;
                                crackImageModel.FileName = img.FileName;
                                crackImageModel.ShortFileName = img.ShortFileName;
                                crackImageModel.Caption = img.Caption;
                                crackImageModel.DBbuildingid = building.Id;
                                crackImageModel.IsSync = img.IsSync;
                                crackImageModel.AutoId = img.AutoId;
                                crackImageDataAccessService.SaveCrackImagesDBModel(crackImageModel);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception, including a failed deserialization, marks the building as
                        // not saved. It also stores an exception record holding the whole local
                        // row as JSON, tagged with app version, user and platform. On platforms
                        // other than iOS and Android, AppType is left unset.
                        notSavedBuildings.Add(item.BuildingId);
                        ExceptionModel exceptionModel = new ExceptionModel();
                        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                        exceptionModel.AppVersion = Common.AppVersion;
                        exceptionModel.ErrorString = jsonString;
                        exceptionModel.ErrorType = "JSON";
                        exceptionModel.UserName = userName;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            exceptionModel.AppType = "IOS";
                        }
                        else if(Device.RuntimePlatform == Device.Android)
                        {
                            exceptionModel.AppType = "ANDROID";
                        }
                        await ExceptionService.SaveExceptionAsync(exceptionModel);
                    }
                }

                // Read again after the first pass. Together with buildings, it decides whether
                // there was anything to sync at all.
                List<BuildingDBModel> remainingCompletedBuildings = buildingDataAccessService.GetCompletedBuildingsByProjectId(projectModel.Id);
                List<BuildingDBModel> buildings = buildingDataAccessService.GetSavedBuilding(projectModel.Id);
                CrackImageDataAccessService crackImageDataAccessservice = new CrackImageDataAccessService();
                BuildingService buildingservice = new BuildingService();
                float progressBarIncrementValue = 0;
                // Progress step per building; for example, 4 buildings give 0.25 each. With no
                // buildings, float division yields infinity, but the loop that uses it then does
                // not run.
                progressBarIncrementValue = 1 / (float)buildings.Count;
                // The "nothing to save" alert appears only when both lists are empty. If only
                // completed buildings remain, the else branch runs an empty loop and goes straight
                // to the result alerts.
                if (buildings.Count == 0 && remainingCompletedBuildings.Count == 0)
                {
                    await DisplayAlert("Info", "No building details found to save, please create building and submit the data and then sync the buildings.", "OK");
                }
                else
                {
                    foreach (var build in buildings)
                    {
                        // Only images not yet flagged as synced for the building's server id are
                        // fetched. Images marked synced in an earlier run are therefore not sent
                        // again.
                        List<CrackImageDBModel> crackImageDBs = crackImageDataAccessservice.GetCrackImageByIsSync(false, build.DBbuildingid);

                        // i counts images in the current batch; listCount counts images not yet
                        // assigned to a sent batch.
                        int i = 0;
                        List<CrackImageModel> crackImageModels = new List<CrackImageModel>();

                        int listCount = crackImageDBs.Count;
                        int numberOfImageSent = 1;
                        foreach (var item in crackImageDBs)
                        {
                            // A fresh list starts at each batch boundary, so a request never
                            // carries images from the previous batch.
                            if (i == 0)
                            {
                                crackImageModels = new List<CrackImageModel>();
                            }

                            CrackImageModel crackImageModel = new CrackImageModel
                            {
                                Id = item.Id,
                                AutoId = item.Id,
                                BuildingId = item.DBbuildingid.ToString(),
                                ImageId = item.ImageId,
                                FileName = item.FileName,
                                ShortFileName = item.ShortFileName,
                                Caption = item.Caption,
                                IsSync = item.IsSync
                            };
                            crackImageModels.Add(crackImageModel);
                            i++;
                            numberOfImageSent++;
                            // Images go in batches of three while more than two remain, then one
                            // at a time. Trace with 5 images: at the third, i == 3 sends three and
                            // listCount drops to 2. The fourth and fifth each meet listCount < 3
                            // && i == 1 and are sent alone, leaving listCount at 0. Four images
                            // give sends of 3 then 1; two give 1 and 1.
                            if (listCount > 2 && i == 3)
                            {
                                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(300));
                                string result = await buildingservice.SaveCrackImageAsync(crackImageModels);
                                // A failed batch marks the building, and its images keep IsSync
                                // false. The count check after the loop then fails as well, so the
                                // building is not finalized.
                                if (result == "Error")
                                {
                                    if (!notSavedBuildings.Contains(build.BuildingId))
                                    {
                                        notSavedBuildings.Add(build.BuildingId);
                                    }
                                }
                                else
                                {
                                    foreach (var sentImage in crackImageModels)
                                    {
                                        // After a successful send, each image is reloaded by
                                        // ImageId and saved back with IsSync true, copying its
                                        // other stored fields.
                                        CrackImageDBModel crackImageDBModel = crackImageDataAccessservice.GetCrackImageByImageId(sentImage.ImageId);
                                        CrackImageModel crackImage = new CrackImageModel()
                                        {
                                            Id = crackImageDBModel.Id,
                                            AutoId = crackImageDBModel.AutoId,
                                            BuildingId = crackImageDBModel.BuildingId,
                                            DBbuildingid = crackImageDBModel.DBbuildingid,
                                            ImageId = crackImageDBModel.ImageId,
                                            FileName = crackImageDBModel.FileName,
                                            ShortFileName = crackImageDBModel.ShortFileName,
                                            Caption = crackImageDBModel.Caption,
                                            IsSync = true
                                        };
                                        crackImageDataAccessservice.SaveCrackImagesDBModel(crackImage);
                                    }
                                }
                                // Reset after every send, whether it succeeded or failed, so the
                                // next image starts a new batch.
                                i = 0;
                                listCount = listCount - 3;
                            }

                            else
                            {
                                // Reached only once fewer than three images remain; each is sent
                                // in a batch of its own.
                                if (listCount < 3 && i == 1)
                                {
                                    System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(300));
                                    string result = await buildingservice.SaveCrackImageAsync(crackImageModels);
                                    if (result == "Error")
                                    {
                                        if (!notSavedBuildings.Contains(build.BuildingId))
                                        {
                                            notSavedBuildings.Add(build.BuildingId);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var sentImage in crackImageModels)
                                        {
                                            CrackImageDBModel crackImageDBModel = crackImageDataAccessservice.GetCrackImageByImageId(sentImage.ImageId);
                                            CrackImageModel crackImage = new CrackImageModel()
                                            {
                                                Id = crackImageDBModel.Id,
                                                AutoId = crackImageDBModel.AutoId,
                                                BuildingId = crackImageDBModel.BuildingId,
                                                DBbuildingid = crackImageDBModel.DBbuildingid,
                                                ImageId = crackImageDBModel.ImageId,
                                                FileName = crackImageDBModel.FileName,
                                                ShortFileName = crackImageDBModel.ShortFileName,
                                                Caption = crackImageDBModel.Caption,
                                                IsSync = true
                                            };
                                            crackImageDataAccessservice.SaveCrackImagesDBModel(crackImage);
                                        }
                                    }
                                    i = 0;
                                    listCount = listCount - 1;
                                }
                            }
                        }
                        // Finalize check: compares all images of the local building (by AutoId)
                        // with those synced under its server id. A building with no images gives 0
                        // and 0 and goes on to finalization.
                        List<CrackImageDBModel> totalImagesInBuilding = crackImageDataAccessservice.GetCrackImageDBModelsByAutoId(build.AutoId);
                        List<CrackImageDBModel> totalSyncedImagesInBuilding = crackImageDataAccessservice.GetCrackImageByIsSync(true, build.DBbuildingid);
                        if (totalImagesInBuilding.Count != totalSyncedImagesInBuilding.Count)
                        {
                            if (!notSavedBuildings.Contains(build.BuildingId))
                            {
                                notSavedBuildings.Add(build.BuildingId);
                            }
                        }
                        else
                        {
                            // Uses the same "Error" result convention as the other BuildingService
                            // calls.
                            string buildingSyncResult = await buildingservice.SyncBuildingById(build.DBbuildingid);
                            if (buildingSyncResult == "Error")
                            {
                                if (!notSavedBuildings.Contains(build.BuildingId))
                                {
                                    notSavedBuildings.Add(build.BuildingId);
                                }
                            }
                            else
                            {
                                // After the server sync succeeds, a record with the building row
                                // as JSON, user, version and platform goes through
                                // InsertDataToSharepoint. Its result is not checked before the
                                // local cleanup.
                                FenratraAppBuildingModel fenratraAppBuildingModel = new FenratraAppBuildingModel()
                                {
                                    AppVersion = Common.AppVersion,
                                    JsonString = Newtonsoft.Json.JsonConvert.SerializeObject(build),
                                    Status = false,
                                    Title = "ZALNERIO",
                                    UserName = userName,
                                };
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    fenratraAppBuildingModel.AppType = "IOS";
                                }
                                else if (Device.RuntimePlatform == Device.Android)
                                {
                                    fenratraAppBuildingModel.AppType = "ANDROID";
                                }

                                await appLevelService.InsertDataToSharepoint(fenratraAppBuildingModel);
                                // Local data is removed only after the server accepted the
                                // building. Image files and rows go first, then both signature
                                // files, then the building row. File.Exists returns false for null
                                // or empty paths, so missing signatures are skipped.
                                foreach (var crackImg in totalImagesInBuilding)
                                {
                                    if (System.IO.File.Exists(crackImg.FileName))
                                    {
                                        System.IO.File.Delete(crackImg.FileName);
                                    }
                                    crackImageDataAccessservice.RemoveCrackImageByBuildIdAndId(crackImg.AutoId, crackImg.Id);
                                }
                                if (System.IO.File.Exists(build.SignPath1))
                                {
                                    System.IO.File.Delete(build.SignPath1);
                                }
                                if (System.IO.File.Exists(build.SignPath2))
                                {
                                    System.IO.File.Delete(build.SignPath2);
                                }
                                buildingDataAccessService.RemoveBuildingByAutoId(build.AutoId);
                            }
                        }
                        // Progress advances once per building whatever its outcome, animated over
                        // 500 ms.
                        progress = progress + progressBarIncrementValue;
                        await styledProgressBar.ProgressTo(progress, 500, Easing.Linear);
                    }
                    // With no failures, the singular or plural success text follows the first-pass
                    // count. When failures equal that count, the wording follows the second-pass
                    // count instead. Otherwise the failed BuildingIds are listed, joined by
                    // commas.
                    if (notSavedBuildings.Count == 0)
                    {
                        if (buildingDBModels.Count == 1)
                            await DisplayAlert("Success", "Building saved on server successfully.", "OK");
                        else
                            await DisplayAlert("Success", "All buildings saved on server successfully.", "OK");
                    }
                    else
                    {
                        if (notSavedBuildings.Count == buildingDBModels.Count)
                        {
                            if (buildings.Count == 1)
                                await DisplayAlert("Error", "Oop's something went wrong, building not saved!", "OK");
                            else
                                await DisplayAlert("Error", "Oop's something went wrong, all buildings not saved!", "OK");
                        }
                        else
                        {
                            string joined = string.Join(",", notSavedBuildings);
                            joined = joined.TrimEnd(',');
                            await DisplayAlert("Error", "Oop's something went wrong, following buildings are not saved: " + joined, "OK");
                        }
                    }
                    await ExceptionService.SaveExceptionAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-building try, such as a database failure, end the sync
                // here and are logged.
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/SYNC_Clicked]");
            }
            finally
            {
                 // Runs after every outcome inside the try. The bar animates back to 0, the list
                 // is rebuilt from the database, and the indicator and shared flag are cleared on
                 // the main thread.
                 progress = 0;
                await styledProgressBar.ProgressTo(progress, 500, Easing.Linear);
                await GetBuildingDataAsync(projectModel.Id);
                Device.BeginInvokeOnMainThread(() =>
                {
                    actInd.IsRunning = false;
                    actInd.IsEnabled = false;
                    layoutIndicator.IsVisible = false;
                    Utils.IsSyncInProgress = false;
                });
            }
        }

        /// <summary>
        /// Paints the background of each list cell using the colours of the building bound to that
        /// cell.
        /// </summary>
        private void CellBackgroundCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                // The sender is the canvas inside a cell. Its parent ViewCell's BindingContext is
                // the BuildingModel whose Colors were assigned in GetBuildingDataAsync.
                var cvs = (SKCanvasView)sender;
                var viewCell = VisualTreeHelper.GetParentForViewCell(cvs);
                var buildingModel = (BuildingModel)viewCell.BindingContext;
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                // Wipes the previous frame before the full-size Accent rectangle is drawn.
                canvas.Clear();

                var coordinates = viewLocationFetcher.GetCoordinates(viewCell.View);
                using (var paint = new SKPaint { Color = buildingModel.Colors.Accent.ToSKColor() })
                    canvas.DrawRect(info.Rect, paint);

                // Trace for a 600×200 pixel canvas: the first triangle has corners (0,0),
                // (465.54,0), (0,160) and the second (0,0), (331.08,0), (0,120). This gives two
                // stacked, darker wedges at the top-left over the base fill.
                var roofHeight = 134.4601f;
                using (var path = new SKPath())
                {
                    path.MoveTo(0, 0);
                    path.LineTo(info.Width - roofHeight, 0);
                    path.LineTo(0, info.Height * 0.8f);
                    path.Close();

                    using (var paint = new SKPaint { Color = buildingModel.Colors.DarkAccent.ToSKColor() })
                        canvas.DrawPath(path, paint);
                }

                using (var path = new SKPath())
                {
                    path.MoveTo(0, 0);
                    path.LineTo(info.Width - roofHeight * 2, 0);
                    path.LineTo(0, info.Height * 0.6f);
                    path.Close();

                    using (var paint = new SKPaint { Color = buildingModel.Colors.ExtraDarkAccent.ToSKColor() })
                        canvas.DrawPath(path, paint);
                }
            }
            catch (Exception ex) { ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/CellBackgroundCanvas_PaintSurface]"); }
        }

        /// <summary>
        /// Paints the page header with the cached paints: a base fill, then two darker shapes
        /// anchored at the top-left corner.
        /// </summary>
        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                canvas.Clear();

                canvas.DrawRect(info.Rect, _accentPaint);

                // For a 1000×300 canvas, the quadrilateral runs (0,0), (700,0), (200,300), (0,300)
                // in the dark shade. The triangle (0,0), (330,0), (0,180) is then drawn over it in
                // the extra-dark shade; draw order decides which shape shows.
                using (var path = new SKPath())
                {
                    path.MoveTo(0, 0);
                    path.LineTo(info.Width * 0.7f, 0);
                    path.LineTo(info.Width * 0.2f, info.Height);
                    path.LineTo(0, info.Height);
                    path.Close();

                    canvas.DrawPath(path, _accentDarkPaint);
                }

                using (var path = new SKPath())
                {
                    path.MoveTo(0, 0);
                    path.LineTo(info.Width * 0.33f, 0);
                    path.LineTo(0, info.Height * 0.6f);
                    path.Close();

                    canvas.DrawPath(path, _accentExtraDarkPaint);
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/SKCanvasView_PaintSurface]"); }
            
        }

        private void AddBuilding_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Set in OnAppearing to mirror whether a sync is running.
        /// </summary>
        public bool IsBusy
        {
            get;
            set;
        }

        public ICommand AddCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs each time the page is shown, including on return from pushed pages. It applies the
        /// app gates, restores the busy state and reloads the list.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
                {
                    if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                    {
                        await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                        Application.Current.MainPage = new NavigationPage(new ProjectPage());
                        return;
                    }
                }

                // A version flag held by ServerDetailService sends the user back to the project
                // page with an update alert.
                if (ServerDetailService.ShowVersionError)
                {
                    await DisplayAlert("Application update", "Kindly update the application, New version of this application is now available. The current version may not work properly.", "OK");
                    Application.Current.MainPage = new NavigationPage(new ProjectPage());
                    return;
                }

                // If a sync started earlier is still running, the indicator is shown again and
                // WakeLock is called again; otherwise the indicator is hidden.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Utils.IsSyncInProgress)
                    {
                        IsBusy = true;
                        actInd.IsRunning = true;
                        actInd.IsEnabled = true;
                        layoutIndicator.IsVisible = true;
                        DependencyService.Get<IWakeLockService>().WakeLock();
                    }
                    else
                    {
                        IsBusy = false;
                        actInd.IsRunning = false;
                        actInd.IsEnabled = false;
                        layoutIndicator.IsVisible = false;
                    }
                });
                if (projectModel != null)
                {
                    // IsRefreshing shows the list's own spinner while the data is reloaded.
                    lstBuildings.IsRefreshing = true;
                    await GetBuildingDataAsync(projectModel.Id);
                    lstBuildings.IsRefreshing = false;
                    lstBuildings.IsPullToRefreshEnabled = true;

                    lstBuildings.SelectedItem = null;
                    // The pull-to-refresh command is recreated on each appearance and reloads the
                    // same project.
                    lstBuildings.RefreshCommand = new Command(async () =>
                    {
                        lstBuildings.IsRefreshing = true;
                        await GetBuildingDataAsync(projectModel.Id);
                        lstBuildings.IsRefreshing = false;
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/OnAppearing]");
            }
        }

        /// <summary>
        /// Rebuilds the list items from the local rows. Each row is converted, given the next
        /// palette colours, and given status text and colour from its nullable status. The method
        /// has no await, so it finishes synchronously. A row with a null status makes .Value throw;
        /// the exception is logged and the previous ItemsSource stays in place.
        /// </summary>
        private async Task GetBuildingDataAsync(int projectId)
        {
            try
            {
                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                List<BuildingDBModel> buildingDBModels = buildingDataAccessService.GetBuildingsByProjectId(projectId);
                List<BuildingModel> buildingModels = new List<BuildingModel>();
                foreach (var item in buildingDBModels)
                {
                    BuildingModel buildingModel = SqliteModelHelper.ConvertToBuildingModel(item);
                    // Colours are taken from the palette in row order, so a building's colours can
                    // change between reloads.
                    buildingModel.Colors = BuildingColorPalette.GetNextColorValues();
                    buildingModel.StatusText = buildingModel.status.Value ? "SUBMITTED" : "NOT-SUBMITTED";
                    buildingModel.StatusColor = buildingModel.status.Value ? "#2E7D32" : "#C62828";

                    buildingModels.Add(buildingModel);
                }

                // Highest AutoId first.
                lstBuildings.ItemsSource = buildingModels.OrderByDescending(x => x.AutoId);
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/GetBuildingDataAsync]");
            }
        }

        /// <summary>
        /// Opens the survey page for the selected building after the app gate.
        /// </summary>
        private async void LstBuildings_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
                {
                    if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                    {
                        await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                        Application.Current.MainPage = new NavigationPage(new ProjectPage());
                        return;
                    }
                }
                // Setting SelectedItem to null below raises this event again with a null item;
                // this return ends that second call.
                if (e.SelectedItem == null) return;

                BuildingModel building = (BuildingModel)e.SelectedItem;
                if (building == null)
                {
                    await DisplayAlert("Error", "Oop's something went wrong while selecting building, please try again!", "OK");
                    ((ListView)sender).SelectedItem = null;
                    return;
                }

                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                // The row is reloaded by AutoId, so the survey page gets the stored values rather
                // than the list item with its display-only colours and status text.
                BuildingDBModel model = buildingDataAccessService.GetBuildingByAutoId(building.AutoId);

                BuildingModel buildingModel = SqliteModelHelper.ConvertToBuildingModel(model);

                ((ListView)sender).SelectedItem = null;
                // Shared Common state used by the survey pages is reset before navigation, so
                // values from a previously opened building are not carried into this one.
                Common.crackImageModels = new List<Models.CrackImageModel>();
                Common.Signature_Path1 = "";
                Common.Signature_Path2 = "";
                await Navigation.PushAsync(new BuildingSurveyTabbedPage(buildingModel));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Oop's something went wrong while selecting building, please try again!", "OK");
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/LstBuildings_ItemSelected]");
            }
        }

        /// <summary>
        /// Same flow as LstBuildings_ItemSelected, but the building comes from the tap's Parameter.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
                {
                    if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                    {
                        await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                        Application.Current.MainPage = new NavigationPage(new ProjectPage());
                        return;
                    }
                }

                var parameter = ((TappedEventArgs)e).Parameter;
                if (parameter == null) return;

                BuildingModel building = (BuildingModel)parameter;
                if (building == null)
                {
                    await DisplayAlert("Error", "Oop's something went wrong while selecting building, please try again!", "OK");
                    lstBuildings.SelectedItem = null;
                    return;
                }

                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                BuildingDBModel model = buildingDataAccessService.GetBuildingByAutoId(building.AutoId);

                BuildingModel buildingModel = SqliteModelHelper.ConvertToBuildingModel(model);

                lstBuildings.SelectedItem = null;
                Common.crackImageModels = new List<Models.CrackImageModel>();
                Common.Signature_Path1 = "";
                Common.Signature_Path2 = "";
                await Navigation.PushAsync(new BuildingSurveyTabbedPage(buildingModel));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Oop's something went wrong while selecting building, please try again!", "OK");
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/TapGestureRecognizer_Tapped]");
            }
        }

        /// <summary>
        /// Opens AddBuildingPage for this project. When that page is popped, OnAppearing reloads
        /// the list.
        /// </summary>
        private async void ImgButton_ItemTapped(object sender, EventArgs e)
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
                {
                    if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                    {
                        await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                        Application.Current.MainPage = new NavigationPage(new ProjectPage());
                        return;
                    }
                }
                if (projectModel != null)
                {
                    await Navigation.PushAsync(new AddBuildingPage(projectModel.Id));
                }
            }
            catch (Exception ex) { ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/ImgButton_ItemTapped]"); }
        }

        /// <summary>
        /// Deletes one local building after confirmation, along with its crack image files and
        /// rows, its signature files and its row, then reloads the list.
        /// </summary>
        private async void btnDeleteBuilding_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("shouldAppRun"))
                {
                    if (!Convert.ToBoolean(Application.Current.Properties["shouldAppRun"]))
                    {
                        await DisplayAlert("Warning", "Please contact to FENSANIA tech support!", "OK");
                        Application.Current.MainPage = new NavigationPage(new ProjectPage());
                        return;
                    }
                }
                var parameter = ((TappedEventArgs)e).Parameter;
                if (parameter != null)
                {
                    // The parameter must be a boxed int holding the building AutoId; any other
                    // type throws and lands in the catch. An AutoId of 0 is ignored.
                    int buildingAutoId = (int)parameter;
                    if (buildingAutoId != 0)
                    {
                        bool answer = await DisplayAlert("Confirm", "Are you sure about deleting this building, it's not sync to server yet?", "Yes", "No");
                        if (answer)
                        {
                            BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                            // If no row is found, reading SignPath1 below throws. By then the
                            // image files and rows are already removed, and the catch shows the
                            // alert.
                            BuildingDBModel buildingDBModel = buildingDataAccessService.GetBuildingByAutoId(buildingAutoId);
                            CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                            List<CrackImageDBModel> crackImageDBModels = crackImageDataAccessService.GetCrackImageDBModelsByAutoId(buildingAutoId);
                            foreach (var crackImg in crackImageDBModels)
                            {
                                if (System.IO.File.Exists(crackImg.FileName))
                                {
                                    System.IO.File.Delete(crackImg.FileName);
                                }
                                crackImageDataAccessService.RemoveCrackImageByBuildIdAndId(crackImg.AutoId, crackImg.Id);
                            }
                            if (System.IO.File.Exists(buildingDBModel.SignPath1))
                            {
                                System.IO.File.Delete(buildingDBModel.SignPath1);
                            }
                            if (System.IO.File.Exists(buildingDBModel.SignPath2))
                            {
                                System.IO.File.Delete(buildingDBModel.SignPath2);
                            }
                            buildingDataAccessService.RemoveBuildingByAutoId(buildingAutoId);
                            lstBuildings.IsRefreshing = true;
                            await GetBuildingDataAsync(projectModel.Id);
                            lstBuildings.IsRefreshing = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows a generic error alert and logs the exception with this handler's tag.
                await DisplayAlert("Error", "Error occurred while ", "OK");
                ExceptionService.ToLogUnhandledException(ex, "[BuildingPage/btnDeleteBuilding_Tapped]");
            }
        }
    }
}
