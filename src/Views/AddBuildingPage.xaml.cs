/*
 * Collects a new building's details for one project, checks them, asks for confirmation and saves
 * the building to the local SQLite store. The form is bound to an AddBuildingViewModel set as
 * BindingContext, so clearing the form means binding a fresh model with the same project id rather
 * than resetting each control. While the add handler works it runs the activity indicator and
 * disables its button, and each exit path, including errors, turns the indicator off and
 * re-enables the button so the user can try again.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.SqliteServices;
using FENRATRA.Services;
using FENRATRA.ViewModels;
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBuildingPage : ContentPage
    {
        /// <summary>
        /// Kept so that every fresh model bound by BindNewModelToContext carries the project this
        /// page adds buildings to.
        /// </summary>
        private int projectId = 0;

        public AddBuildingPage(int projId)
        {
            InitializeComponent();
            // Must be set before BindNewModelToContext runs, or the first model would get
            // ProjectId 0.
            this.projectId = projId;
            BindNewModelToContext();
        }

        /// <summary>
        /// Because the entries are bound to the model, binding a new, empty model empties the form;
        /// only ProjectId is carried over.
        /// </summary>
        private void BindNewModelToContext()
        {
            AddBuildingViewModel model = new AddBuildingViewModel();
            model.ProjectId = this.projectId;
            BindingContext = model;
        }

        private async void BtnAddBuilding_Clicked(object sender, EventArgs e)
        {
            try
            {
                actInd.IsEnabled = true;
                actInd.IsRunning = true;
                btnAddBuilding.IsEnabled = false;

                // The checks read the entry controls directly, in order: address, building id,
                // chainage, owner contact. The first empty one shows an alert and ends the
                // handler.
                if (string.IsNullOrEmpty(txtAddress.Text))
                {
                    await DisplayAlert("Error", "Please enter building address!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                if (string.IsNullOrEmpty(txtBuildingId.Text))
                {
                    await DisplayAlert("Error", "Please enter building id!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                if (string.IsNullOrEmpty(txtLocationChainage.Text))
                {
                    await DisplayAlert("Error", "Please enter location chainage!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                if (string.IsNullOrEmpty(txtPropertyOwnerContact.Text))
                {
                    await DisplayAlert("Error", "Please enter property owner contact!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                DateTime parsedDate;
                // Formats the picker's date to text and parses it back; only a failed parse shows
                // the alert.
                if (!DateTime.TryParse(dpDateOfSurvey.Date.ToString(), out parsedDate))
                {
                    await DisplayAlert("Error", "Please enter valid date of survey!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                // Accepts one or more ASCII letters or digits only, so "B12" passes while "B 12",
                // "B-12" or an empty id fail.
                string pattern = @"^[A-Za-z0-9]{1,}$";
                Regex rg = new Regex(pattern);
                if (!rg.IsMatch(txtBuildingId.Text))
                {
                    await DisplayAlert("Error", "Space are not allowed in building id, Please try again.", "OK");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    txtBuildingId.Focus();
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                // Choosing CANCEL leaves the form as filled in so the user can correct it.
                bool resultConfirm = await this.DisplayAlert("Confirm", "Please check all the fields before submitting information. Are you sure you want to submit?", "OK", "CANCEL");
                if (resultConfirm == false)
                {
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                BuildingService buildingService = new BuildingService();

                // The bound model already holds the values typed into the form.
                AddBuildingViewModel model = (AddBuildingViewModel)BindingContext;

                var pickedDate = dpDateOfSurvey.Date;
                var now = DateTime.Now;
                // Keeps the day picked but takes the time of day from the clock, e.g. 5 March
                // picked at 14:07:33 gives 5 March 14:07:33.
                model.DateOfSurvey = new DateTime(pickedDate.Year, pickedDate.Month, pickedDate.Day, now.Hour, now.Minute, now.Second);

                // AddToLocalDB has already logged any failure; the form is kept so nothing typed
                // is lost.
                if (!AddToLocalDB(model))
                {
                    await DisplayAlert("Error", "Oop's something went wrong while adding building, please try again!", "OK");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnAddBuilding.IsEnabled = true;
                    return;
                }

                // YES keeps this page and starts an empty form for the same project; NO returns to
                // the previous page.
                bool resultConfirmAdd = await this.DisplayAlert("Success", "Building details added successfully! Do you want to add another building to this project?", "YES", "NO");
                if (resultConfirmAdd)
                {
                    ClearForm();
                    txtBuildingName.Focus();
                }
                else
                {
                    await Navigation.PopAsync();
                }
                // Reached after either branch, so the indicator and button are reset even when the
                // page has been popped.
                actInd.IsEnabled = false;
                actInd.IsRunning = false;
                btnAddBuilding.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // The error is logged under this handler's tag and no alert is shown to the user.
                ExceptionService.ToLogUnhandledException(ex, "[AddBuildingPage/BtnAddBuilding_Clicked()]");
                actInd.IsEnabled = false;
                actInd.IsRunning = false;
                btnAddBuilding.IsEnabled = true;
            }
        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            try
            {
                ClearForm();
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[AddBuildingPage/BtnClear_Clicked()]");
            }
        }

        private void ClearForm()
        {
            BindNewModelToContext();
        }

        /// <summary>
        /// Any exception while saving is logged here; false tells the caller that nothing was
        /// stored, so the form is kept.
        /// </summary>
        private bool AddToLocalDB(AddBuildingViewModel model)
        {
            try
            {
                //save in local db
                BuildingModel buildingModel = new BuildingModel();
                // Copies the form values into a BuildingModel; the survey date already includes
                // the time set by the caller.
                buildingModel.Address = model.Address;
                buildingModel.BuildingId = model.BuildingId;
                buildingModel.BuildingName = model.BuildingName;
                buildingModel.DateOfSurvey = model.DateOfSurvey;
                buildingModel.LocationChainage = model.LocationChainage;
                buildingModel.ProjectId = model.ProjectId;
                buildingModel.PropertyOwnerContact = model.PropertyOwnerContact;
                buildingModel.PropertyOwner = model.PropertyOwner;
                buildingModel.status = false; //not synced
                buildingModel.DBbuildingid = 0;


                // Conversion and save run inside the try, so true is returned only when neither
                // throws.
                var buildingDBModel = SqliteModelHelper.ConvertToBuildingDBModel(buildingModel);
                BuildingDataAccessService buildingDataAccessService = new BuildingDataAccessService();
                buildingDataAccessService.SaveBuildingDBModel(buildingDBModel);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[AddBuildingPage/AddToLocalDB]");
                return false;
            }
        }
    }
}
