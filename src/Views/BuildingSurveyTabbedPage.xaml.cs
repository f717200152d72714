/*
 * Drives a three-tab survey form for one building record kept in a local SQLite store. The
 * constructor loads the stored row, or inserts the passed model when there is none, and binds the
 * page to the model. Signature paths and the crack photo list live in static fields of
 * Services.Common, shared with the pages this one pushes, and OnAppearing redraws from them.
 * SaveToLocalDB copies that shared state, the unit pickers and a status flag into the bound model,
 * then writes the building row and each photo row. It runs on every tab change and when the app
 * sleeps (both keeping the stored status), and from the save and submit buttons (each passing its
 * own status). Entry handlers compute the area from length and breadth and trim bad numeric input.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingSurveyTabbedPage : TabbedPage
    {
        /// <summary>
        /// The model being edited. It starts as the constructor argument and is replaced by a
        /// converted copy of the stored row when BindDataFromLocalBuilding finds one.
        /// </summary>
        BuildingModel buildingModel;
        /// <summary>
        /// Only assigned in BindFaultImagesDetails, where it is pointed at the shared
        /// Services.Common list rather than given a copy.
        /// </summary>
        List<CrackImageModel> crackImageModels = new List<CrackImageModel>();
        /// <summary>
        /// Last number used in a photo file name. BtnTakeImages_Clicked reloads it from the newest
        /// stored photo when there is one, then adds one.
        /// </summary>
        int imageNumber = 0;

        public BuildingSurveyTabbedPage(BuildingModel model)
        {
            InitializeComponent();
            buildingModel = model;
            // Bound before loading, so the page has a context even when no stored row exists and
            // the else branch below keeps the passed model.
            BindingContext = buildingModel;
            // May swap buildingModel and BindingContext for the stored version, so it must run
            // before anything reads them.
            BindDataFromLocalBuilding();
            // Wired once the model is loaded: the tabs added by InitializeComponent change the
            // current page before there is a building to save.
            CurrentPageChanged += BuildingSurveyTabbedPage_CurrentPageChanged;
            // When the app goes to sleep the survey is saved as it stands, with its stored status,
            // as a tab change does.
            MessagingCenter.Subscribe<App>(this, "OnSleep", (sender) => BuildingSurveyTabbedPage_CurrentPageChanged(this, EventArgs.Empty));
        }

        /// <summary>
        /// Shows the photos taken and the signatures drawn while this page was covered.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Redraws the photo list from the shared Services.Common list on every appearance,
                // so photos changed by a pushed page show after returning.
                BindFaultImagesDetails();
                // Only non-empty paths replace the image source, so a signature already shown
                // stays when the shared path is empty.
                if (!string.IsNullOrEmpty(Services.Common.Signature_Path1))
                    Image_Signature1.Source = ImageSource.FromFile(Services.Common.Signature_Path1);
                if (!string.IsNullOrEmpty(Services.Common.Signature_Path2))
                    Image_Signature2.Source = ImageSource.FromFile(Services.Common.Signature_Path2);
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/OnAppearing()]");
            }
        }

        async void Image_Signature1_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The surveyor's signature name contains "Survey", which SignaturePage reads.
                await Navigation.PushModalAsync(new SignaturePage(buildingModel.AutoId + "_" + buildingModel.BuildingId.Trim() + "_SurveyorSign.png"));
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Image_Signature1_Tapped()]");
            }
        }

        async void Image_Signature2_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Same naming scheme as the surveyor signature, with the suffix "_OwnerSign.png".
                // The page opens modally, and OnAppearing picks up the shared path once it closes.
                await Navigation.PushModalAsync(new SignaturePage(buildingModel.AutoId + "_" + buildingModel.BuildingId.Trim() + "_OwnerSign.png"));
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Image_Signature2_Tapped()]");
            }
        }

        void BindDataFromLocalBuilding()
        {
            try
            {
                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                // The lookup key is AutoId. The tab-change handler and the save paths also depend
                // on a row existing under this key.
                BuildingDBModel model = buildingDataAccessService.GetBuildingByAutoId(buildingModel.AutoId);
                if(model != null)
                {
                    // From here on, buildingModel is a new object. BindingContext still points to
                    // the constructor's model until it is reassigned near the end of this block.
                    buildingModel = SqliteModelHelper.ConvertToBuildingModel(model);
                    if (!string.IsNullOrEmpty(model.SignPath1))
                    {
                        // Stored signature paths overwrite the shared static ones, so a signature
                        // path left over in Services.Common is replaced by this building's own.
                        Services.Common.Signature_Path1 = model.SignPath1;
                        Image_Signature1.Source = ImageSource.FromFile(Services.Common.Signature_Path1);
                    }
                    if (!string.IsNullOrEmpty(model.SignPath2))
                    {
                        Services.Common.Signature_Path2 = model.SignPath2;
                        Image_Signature2.Source = ImageSource.FromFile(Services.Common.Signature_Path2);
                    }

                    CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                    var crackImageDBModels = crackImageDataAccessService.GetCrackImageDBModelsByAutoId(buildingModel.AutoId);
                    foreach (var crackImageDBModel in crackImageDBModels)
                    {
                        // IsSync is set to false on every in-memory copy, whatever the stored flag
                        // is. The delete handler checks the flag on the database row instead.
                        CrackImageModel crackImageModel = new CrackImageModel()
                        {
                            Id = crackImageDBModel.Id,
                            AutoId = crackImageDBModel.AutoId,
                            BuildingId = crackImageDBModel.BuildingId,
                            ImageId = crackImageDBModel.ImageId,
                            DBbuildingid = crackImageDBModel.DBbuildingid,
                            FileName = crackImageDBModel.FileName,
                            ShortFileName = crackImageDBModel.ShortFileName,
                            Caption = crackImageDBModel.Caption,
                            IsSync = false
                        };

                        // The photos are appended to the list on the converted model, which
                        // SaveToLocalDB later replaces with the shared list.
                        buildingModel.buildingCrackImageModels.Add(crackImageModel);
                    }
                    // The stored photos are adopted only when the shared list is empty, so photos
                    // already held there are kept. When adopted, the shared list and the model's
                    // list are the same instance.
                    if(buildingModel.buildingCrackImageModels.Count > 0 && Services.Common.crackImageModels.Count == 0)
                    {
                        Services.Common.crackImageModels = buildingModel.buildingCrackImageModels;
                    }
                    // Fills a missing stored name from the text the entry shows at this point,
                    // which comes from whatever the page was bound to before the rebind below.
                    if (string.IsNullOrEmpty(buildingModel.SurveyorName) && !string.IsNullOrEmpty(txtSurveyorName.Text))
                    {
                        buildingModel.SurveyorName = txtSurveyorName.Text;
                    }
                    if (string.IsNullOrEmpty(buildingModel.OwnerName) && !string.IsNullOrEmpty(txtOwnerName.Text))
                    {
                        buildingModel.OwnerName = txtOwnerName.Text;
                    }
                    //LENGTH & BREADTH
                    if (!string.IsNullOrEmpty(buildingModel.LengthUnit))
                    {
                        pickerLength.SelectedItem = buildingModel.LengthUnit;
                        pickerBreath.SelectedItem = buildingModel.LengthUnit;
                    }
                    else
                    {
                        pickerLength.SelectedItem = "ft";
                        pickerBreath.SelectedItem = "ft";
                    }
                    if (!string.IsNullOrEmpty(buildingModel.HeightUnit))
                    {
                        pickerHeight.SelectedItem = buildingModel.HeightUnit;
                    }
                    else
                    {
                        pickerHeight.SelectedItem = "m";
                    }
                    // Rebinding here is what makes SaveToLocalDB's cast of BindingContext return
                    // the loaded model rather than the constructor's argument.
                    BindingContext = buildingModel;

                }
                else
                {
                    // No stored row yet, so the passed model is inserted. Later lookups by AutoId
                    // then find it, and the tab-change save can run.
                    var saveBuildingModel = SqliteModelHelper.ConvertToBuildingDBModel(buildingModel);
                    buildingDataAccessService.SaveBuildingDBModel(saveBuildingModel);
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BindDataFromLocalBuilding()]");
            }
        }


        private void BuildingSurveyTabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            try
            {
                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                // The stored status is read back so that an automatic save keeps a completed
                // building completed and a draft a draft.
                BuildingDBModel model = buildingDataAccessService.GetBuildingByAutoId(buildingModel.AutoId);
                // If the stored status is null, .Value throws. That exception, like any rethrown
                // from SaveToLocalDB, is only logged here.
                if (model != null)
                    SaveToLocalDB(model.status.Value);
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BuildingSurveyTabbedPage_CurrentPageChanged()]");
            }
        }

        void BindFaultImagesDetails()
        {
            try
            {
                // Both branches clear the layout. The count cannot be negative, so the else-if
                // acts as a plain else.
                if (Services.Common.crackImageModels.Count > 0)
                {
                    layoutFaultImages.Children.Clear();

                    // The field now refers to the shared list itself, so changes made elsewhere to
                    // that list instance are visible through it.
                    crackImageModels = Services.Common.crackImageModels;
                    foreach (var crackImageModel in crackImageModels)
                    {
                        // Create sub stack that holds image & caption
                        var imageEntryStack = new StackLayout();
                        imageEntryStack.BackgroundColor = Xamarin.Forms.Color.FromHex("ECEFF1");
                        imageEntryStack.Margin = new Thickness(5);
                        imageEntryStack.Padding = new Thickness(2);
                        imageEntryStack.HorizontalOptions = LayoutOptions.FillAndExpand;

                        var imageGrid = new Grid();
                        imageGrid.ColumnDefinitions.Add(
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        // Add image to imageEntryStack
                        var photo = new Image();
                        photo.Source = ImageSource.FromFile(crackImageModel.FileName);
                        photo.HeightRequest = 250;
                        // The photo and the delete icon both go into cell (0,0). With End and
                        // Start alignment, the icon sits over the photo's top-right corner.
                        imageGrid.Children.Add(photo, 0, 0);

                        // Add delete image to imageEntryStack
                        var imageDelete = new Image();
                        imageDelete.Source = "ic_delete.png";
                        imageDelete.HeightRequest = 30;
                        imageDelete.WidthRequest = 30;
                        imageDelete.HorizontalOptions = LayoutOptions.End;
                        imageDelete.VerticalOptions = LayoutOptions.Start;
                        imageDelete.Margin = new Thickness(2, 2, 7, 2);
                        imageDelete.BackgroundColor = Xamarin.Forms.Color.Transparent;
                        // Encodes the photo's keys for the delete handler, which splits them back
                        // out. AutoId 7 and Id 3 give "7_3".
                        imageDelete.StyleId = crackImageModel.AutoId + "_" + crackImageModel.Id;

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // Xamarin.Forms passes the view that owns the recognizer as the sender of
                        // Tapped, which is why the handler can cast the sender to Image.
                        tapGestureRecognizer.Tapped += btnImageTrashTap_Clicked;
                        imageDelete.GestureRecognizers.Add(tapGestureRecognizer);
                        imageGrid.Children.Add(imageDelete, 0, 0);

                        imageEntryStack.Children.Add(imageGrid);

                        // Add caption to imageEntryStack
                        var captionStack = new StackLayout();
                        captionStack.BackgroundColor = Xamarin.Forms.Color.Transparent;
                        captionStack.Margin = new Thickness(1);
                        captionStack.Padding = new Thickness(1);
                        captionStack.Orientation = StackOrientation.Vertical;
                        var lblCaptionTitle = new Label
                        {
                            Text = "Caption = ",
                            TextColor = Xamarin.Forms.Color.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start
                        };
                        captionStack.Children.Add(lblCaptionTitle);

                        var lblCaptionText = new Label
                        {
                            Text = crackImageModel.Caption,
                            TextColor = Xamarin.Forms.Color.Black,
                            FontAttributes = FontAttributes.None,
                            FontSize = 16,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start
                        };
                        captionStack.Children.Add(lblCaptionText);

                        imageEntryStack.Children.Add(captionStack);

                        layoutFaultImages.Children.Add(imageEntryStack);


                    }

                }
                else if (Services.Common.crackImageModels.Count == 0)
                {
                    layoutFaultImages.Children.Clear();
                }
            }
            catch(Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BindFaultImagesDetails]");
            }
        }

        async void btnImageTrashTap_Clicked(object sender, EventArgs args)
        {
            try
            {
                bool result = await
                    DisplayAlert("Do you want to remove this image?", "", "YES", "CANCEL");
                if (result)
                {
                    CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                    // The sender is the delete icon built in BindFaultImagesDetails, and its
                    // StyleId carries the keys.
                    Image image = (Image)sender;
                    if (!string.IsNullOrEmpty(image.StyleId))
                    {
                        // "7_3" splits into autoId 7 and id 3. Both are needed because the photo
                        // row is found by the pair.
                        string[] idParts = image.StyleId.Split('_');
                        int autoId = Convert.ToInt32(idParts[0]);
                        int id = Convert.ToInt32(idParts[1]);
                        // If no row matches, crackImageDBModel is null and the next line throws.
                        // The exception is logged and the redraw below is skipped.
                        CrackImageDBModel crackImageDBModel = crackImageDataAccessService.GetCrackImageById(autoId, id);
                        // A photo whose database row is marked synced is kept, together with its
                        // file.
                        if(crackImageDBModel.IsSync)
                        {
                            await DisplayAlert("Cannot Delete", "This image is already synced to server", "OK");
                        }
                        else
                        {
                            // The photo is looked up in the shared list rather than the database,
                            // because its FileName there is the file to delete.
                            var crackImageModel = Services.Common.crackImageModels.ToList().Where(x => x.AutoId == autoId && x.Id == id).FirstOrDefault();
                            if (crackImageModel != null)
                            {
                                if (System.IO.File.Exists(crackImageModel.FileName))
                                {
                                    System.IO.File.Delete(crackImageModel.FileName);
                                }
                                // A new list is built, so the shared list stops being the same
                                // instance as the model's buildingCrackImageModels. SaveToLocalDB
                                // reassigns the model's list from the shared one anyway.
                                Services.Common.crackImageModels = Services.Common.crackImageModels.Where(x => !(x.AutoId == autoId && x.Id == id)).ToList();
                                // Runs only when the photo was found in the shared list. A row
                                // with no matching list entry stays in the database.
                                crackImageDataAccessService.RemoveCrackImageByBuildIdAndId(autoId, id);
                            }
                        }                        
                    }
                    // Redraws even when nothing was removed, as when the photo was synced or
                    // StyleId was empty.
                    BindFaultImagesDetails();
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/btnImageTrashTap_Clicked]");
            }

        }

        async void BtnTakeImages_Clicked(object sender, EventArgs e)
        {
            try
            {
                CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                var model = crackImageDataAccessService.Getlastimage(buildingModel.AutoId);
                if (model != null)
                {
                    // ShortFileName is taken as AutoId_BuildingId_N.ext. For "7_B12_4.jpg", part 2
                    // is "4.jpg", so imageNumber becomes 4 and the next photo is "7_B12_5.jpg".
                    var nameParts = model.ShortFileName.Split('_');
                    var numberParts = nameParts[2].Split('.');
                    imageNumber = Convert.ToInt32(numberParts[0]);
                }

                // With no stored photo, the field's value from earlier on this page is used, so
                // the first photo of a new building is numbered 1.
                imageNumber++;

                // A normal push, not a modal one, so this page's OnAppearing runs on return and
                // redraws the photo list.
                await Navigation.PushAsync(new CrackHighlighterPage(imageNumber, buildingModel.BuildingId,
                    buildingModel.AutoId.ToString() + "_" + buildingModel.BuildingId.Trim() + "_" + imageNumber.ToString() + ".jpg", buildingModel.AutoId, buildingModel.DBbuildingid));
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BtnTakeImages_Clicked()]");
            }
        }

        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Saves with status true, marking the building completed. SaveToLocalDB rethrows
                // on failure, so the catch shows the error instead of the success message.
                SaveToLocalDB(true);
                await DisplayAlert("Success", "Building details saved in local database and marked as completed successfully! \nClick on sync button to send all completed building details to server.", "OK");
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BtnSave_Clicked()]");
                await DisplayAlert("Error", "Oop's something went wrong! Please try again.", "OK");
            }
        }

        /// <summary>
        /// Defaults to false, which saves the building as a draft. Callers pass true to mark it
        /// completed.
        /// </summary>
        public void SaveToLocalDB(bool status = false)
        {
            try
            {
                // BindingContext is the stored model loaded in BindDataFromLocalBuilding, or the
                // constructor's model when no row existed.
                var saveBuildingModel = (BuildingModel)BindingContext;

                // Only non-empty shared paths overwrite the model's paths, so a path the model
                // already holds stays when no new signature was drawn.
                if (!string.IsNullOrEmpty(Services.Common.Signature_Path1) && Services.Common.Signature_Path1 != null)
                {
                    saveBuildingModel.SignPath1 = Services.Common.Signature_Path1;
                }
                if (!string.IsNullOrEmpty(Services.Common.Signature_Path2) && Services.Common.Signature_Path2 != null)
                {
                    saveBuildingModel.SignPath2 = Services.Common.Signature_Path2;
                }
                // The shared list is the source of truth for photos, so additions and deletions
                // made in the shared list are what get written.
                saveBuildingModel.buildingCrackImageModels = Services.Common.crackImageModels;
                saveBuildingModel.status = status;
                // LengthUnit is read from the breadth picker. The two picker handlers keep it
                // equal to the length picker.
                saveBuildingModel.LengthUnit = (string)pickerBreath.SelectedItem;
                saveBuildingModel.HeightUnit = (string)pickerHeight.SelectedItem;

                var saveBuildingDBModel = SqliteModelHelper.ConvertToBuildingDBModel(saveBuildingModel);
                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                // The building row is written before the photo rows. If it throws, no photo is
                // saved and the exception reaches the caller.
                buildingDataAccessService.SaveBuildingDBModel(saveBuildingDBModel);

                // save to crack images local DB
                CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                foreach (var crackImageModel in saveBuildingModel.buildingCrackImageModels)
                {
                    // Each photo in the list is passed to SaveCrackImagesDBModel, including photos
                    // loaded from the database.
                    crackImageDataAccessService.SaveCrackImagesDBModel(crackImageModel);
                }

            }
            catch (Exception ex)
            {
                // Logged, then passed on, so no caller reports a save that did not happen.
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/SaveToLocalDB()]");
                throw;
            }
        }

        void Button_Next_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Changing CurrentPage raises CurrentPageChanged, so each of these tab buttons
                // also triggers the automatic save. Index 1 is the second tab.
                CurrentPage = Children[1];
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Button_Next_Clicked()]");
            }
        }
        void Button_Previous1_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Goes back to the first tab, and the automatic save runs as well.
                CurrentPage = Children[0];
            }
            catch(Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Button_Previous1_Clicked()]");
            }
        }

        void Button_Next1_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Moves to the third tab. If the page has fewer children, the index throws and the
                // error is only logged.
                CurrentPage = Children[2];
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Button_Next1_Clicked()]");
            }
        }
        void Button_Previous2_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Back from the third tab to the second.
                CurrentPage = Children[1];
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/Button_Previous2_Clicked()]");
            }
        }
        private async void BtnFabSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                BuildingModel model = (BuildingModel)BindingContext;
                // Saving is allowed only while DBbuildingid is 0. The message shown otherwise says
                // the building is already synced.
                if (model.DBbuildingid == 0)
                {
                    // No status is passed, so the default false is stored. This saves even a
                    // previously completed building as a draft.
                    SaveToLocalDB();
                    await DisplayAlert("Success", "Building details saved in local database", "OK");
                }
                else
                {
                    await DisplayAlert("Cannot Edit", "This building is already synced to server but some images are not synced yet.", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BtnFabSave_Clicked()]");
                await DisplayAlert("Error", "Oop's something went wrong! Please try again.", "OK");
            }
        }
        private async void BtnFabSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool resultConfirm = await DisplayAlert("Confirm", "Building details will be ready for sync to server after submit. Are you sure you want to submit?", "OK", "CANCEL");
                if (resultConfirm)
                {
                    SaveToLocalDB(true);
                    await DisplayAlert("Success", "Building details saved and ready for sync to server.", "OK");
                    // The sleep subscription ends only on this path, before the page is popped, so
                    // a later sleep no longer runs this page's save.
                    MessagingCenter.Unsubscribe<App>(this, "OnSleep");
                    // Runs only after the save succeeded, because SaveToLocalDB rethrows and sends
                    // control to the catch instead.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/BtnFabSubmit_Clicked()]");
                await DisplayAlert("Error", "Oop's something went wrong! Please try again.", "OK");
            }
        }

        void txtLength_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Length is not parsed here. CalculateArea does the check and trims the length
                // text when it fails.
                if (!string.IsNullOrEmpty(txtLength.Text))
                {
                    double area = CalculateArea();
                    AssignCalculatedArea(area);
                }
            }
            catch(Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/txtLength_Unfocused()]");
            }
        }
        void txtBreath_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtBreath.Text))
                {
                    double value = 0;
                    // Breadth is parsed here and again inside CalculateArea. The alert is not
                    // awaited, so the trim runs while the alert is showing.
                    if(double.TryParse(txtBreath.Text, out value))
                    {
                        double area = CalculateArea();
                        AssignCalculatedArea(area);
                    }
                    else
                    {
                        DisplayAlert("Error", "Please enter decimal value in Breadth!", "OK");
                        // Removes only the last character. "12a" becomes "12", but "1a2" becomes
                        // "1a" and fails again on the next check.
                        txtBreath.Text = txtBreath.Text.Remove(txtBreath.Text.Length - 1, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/txtBreath_Unfocused()]");
            }
        }

        double CalculateArea()
        {
            // Stays 0 when either entry is empty or does not parse, and that 0 is what gets
            // written to txtArea.
            double area = 0;
            try
            {
                if (!string.IsNullOrEmpty(txtLength.Text) && !string.IsNullOrEmpty(txtBreath.Text))
                {
                    double valueBreadth = 0;
                    double valueLength = 0;
                    // Breadth is checked first, so when both values are bad only the breadth text
                    // is trimmed on this call.
                    if(double.TryParse(txtBreath.Text, out valueBreadth))
                    {
                        if(double.TryParse(txtLength.Text, out valueLength))
                        {
                            // Plain product in the chosen unit. Length 12.5 and breadth 4 give 50,
                            // shown with lblAreaUnit such as "ft sq".
                            area = (valueBreadth * valueLength);
                        }
                        else
                        {
                            DisplayAlert("Error", "Please enter decimal value in Length!", "OK");
                            txtLength.Text = txtLength.Text.Remove(txtLength.Text.Length - 1, 1);
                        }
                    }
                    else
                    {
                        DisplayAlert("Error", "Please enter decimal value in Breadth!", "OK");
                        txtBreath.Text = txtBreath.Text.Remove(txtBreath.Text.Length - 1, 1);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/CalculateArea()]");
            }
            return area;
        }
        void AssignCalculatedArea(double area)
        {
            try
            {
                // double.ToString uses the current culture, so the decimal separator depends on
                // the device. Invalid input shows as "0".
                txtArea.Text = area.ToString();
            }
            catch(Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/AssignCalculatedArea()]");
            }
        }

        void pickerLength_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                string unit = (string)pickerLength.SelectedItem;
                // Keeps breadth in the same unit as length. Setting the other picker to the same
                // value leaves it unchanged, so the two handlers do not loop.
                pickerBreath.SelectedItem = unit;
                // Choosing "m" shows "m sq". A null selection gives " sq".
                lblAreaUnit.Text = unit + " sq";
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/pickerLength_SelectedIndexChanged()]");
            }
        }

        void pickerBreath_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                string unit = (string)pickerBreath.SelectedItem;
                pickerLength.SelectedItem = unit;
                // Same rule as the length picker, in the other direction, so either picker can set
                // the shared unit.
                lblAreaUnit.Text = unit + " sq";
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/pickerBreath_SelectedIndexChanged()]");
            }
        }
        void txtMinorCrackExternal_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = (Entry)sender;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    var value = 0;
                    // Text that is not an integer is reset to "0". Setting Text raises TextChanged
                    // again, and "0" passes that check.
                    if (!int.TryParse(entry.Text, out value))
                    {
                        entry.Text = "0";
                        DisplayAlert("Error", "Please enter only number(0-9) values!", "OK");
                    }
                    else
                    {
                        // 9999999 is the largest seven-digit value. Typing an eighth digit, as in
                        // "12345678", drops it and leaves "1234567".
                        if(value > 9999999)
                        {
                            entry.Text = entry.Text.Remove(entry.Text.Length - 1, 1);
                            DisplayAlert("Error", "Less than 8 digit number are allowed!", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingSurveyTabbedPage/txtMinorCrackExternal_TextChanged()]");
            }
        }
    }
}
