/*
 * Lists the signed-in user's projects and opens the buildings of the one tapped. The user name
 * comes from the stored credentials, not from Application.Properties. It is used both to tag saved
 * projects and to read them back.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using Plugin.Connectivity;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectPage : ContentPage
    {
        public ProjectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fetches the user's projects when connected and keeps them under the user's name, then
        /// lists what is stored, so the list also works offline.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                var credentialModel = new CredentialsDataAccess().GetCredentials();
                // Without stored credentials the name is null, so projects are saved with a null
                // UserName and read back for null.
                string userName = credentialModel?.UserName;
                ProjectDataAccessService projectDataAccessService = new ProjectDataAccessService();
                if (CrossConnectivity.Current.IsConnected)
                {
                    ProjectService projectService = new ProjectService();
                    var result = await projectService.GetProjectDataAsync();
                    // A failed fetch shows the alert but does not stop the page: the loop still
                    // runs over Item1. If Item1 is null, the loop throws and the list is left
                    // unset.
                    if (result.Item2)
                    {
                        await DisplayAlert("Error", "Oop's something went wrong while loading projects, please try again!", "OK");
                    }
                    foreach (var project in result.Item1)
                    {
                        project.UserName = userName;
                        projectDataAccessService.AddOrSave(project);
                    }
                }
                lstProjects.ItemsSource = projectDataAccessService.GetProjects(userName).Select(SqliteModelHelper.ConvertToProjectModel).ToList();
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[ProjectPage/OnAppearing]");
            }
        }

        private async void LstProjects_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises ItemSelected again with null, and this
                // return ends that second call. Clearing the selection also lets the same project
                // be tapped again.
                if (e.SelectedItem == null) return;
                ProjectModel project = (ProjectModel)e.SelectedItem;
                lstProjects.SelectedItem = null;
                await Navigation.PushAsync(new BuildingPage(project));
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[ProjectPage/LstProjects_ItemSelected]");
            }
        }
    }
}
