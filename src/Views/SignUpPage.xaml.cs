/*
 * A sign-up screen that gathers the user's details into a bound view model, checks them on the
 * device and posts them as JSON to a configured sign-up address. The click handler shows the
 * activity indicator and disables the button while it works, and every exit path, including both
 * catch blocks, turns them back so the form can be sent again. A failed HTTP status becomes an
 * ApiException whose errors are listed in an alert, while other exceptions are only logged. Back
 * navigation replaces the main page with the login page, and the tap gesture pops the modal
 * instead.
 */
using FENRATRA.Models;
using FENRATRA.Services;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        public SignUpPage()
        {
            InitializeComponent();
            lbl.Text = "Created by FENSANIA Solutions " + Common.AppVersion;
            // The entries fill this model through binding, and the click handler later casts
            // BindingContext back to this type to serialize it, so setting a different binding
            // context would make that cast throw into the general catch.
            var model = new SignUpViewModel();
            BindingContext = model;
        }
        private async void BtnSignUp_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling the button before the first await keeps a second tap from starting a
                // parallel submission.
                actInd.IsEnabled = true; actInd.IsRunning = true; btnSignUp.IsEnabled = false;
                if(!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Info", "No active internet connection found. Please try again.", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                    return;
                }
                if (!ServerDetailService.SignUpUrl.StartsWith("http") && !ServerDetailService.SignUpUrl.StartsWith("https"))
                {
                    await DisplayAlert("Info", "Sorry, something went wrong please try again.", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                    return;
                }
                // All five fields must be non-empty, though text made only of spaces still passes
                // this test.
                if (!String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(txtPassword.Text) && !String.IsNullOrEmpty(txtFirstName.Text) && !String.IsNullOrEmpty(txtLastName.Text) && !String.IsNullOrEmpty(txtRePassword.Text))
                {
                    var emailpattern = @"^[A-Z0-9a-z._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,6}$";
                    if (!Regex.IsMatch(txtEmail.Text, emailpattern))
                    {
                        await DisplayAlert("Error", "Please enter valid E-mail.", "OK");
                        txtEmail.Focus();
                        actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                        return;
                    }
                    // The comparison is exact, so a difference in case or a trailing space counts
                    // as a mismatch.
                    if (txtPassword.Text != txtRePassword.Text)
                    {
                        await DisplayAlert("Error", "Password and confirm password must be same!", "OK");
                        txtRePassword.Focus();
                        actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                        return;
                    }
                    // The two-button alert returns true only when OK is chosen.
                    var resultConfirm = await DisplayAlert("Confirm", "Please check all the fields before submitting information. Are you sure you want to submit?", "OK","CANCEL");
                    if(resultConfirm)
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Autherization", "Bearer asdf");
                            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                            var model = (SignUpViewModel)BindingContext;
                            // The role is set just before serializing so that it always goes into
                            // the JSON body, whatever the form bound.
                            model.role = "Engineer";
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                            var content = new StringContent(json, Encoding.UTF8, "application/json");
                            HttpResponseMessage response = await client.PostAsync(ServerDetailService.SignUpUrl, content);
                            // The controls are restored before throwing because the throw skips
                            // the reset at the end of the block.
                            if(!response.IsSuccessStatusCode)
                            {
                                actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                                throw ApiExceptioService.CreateApiException(response);
                            }
                            string resultString = await response.Content.ReadAsStringAsync();
                            // The outcome is found by substring search on the raw body, and
                            // "Success" is tested first, so a body containing both markers counts
                            // as success.
                            if (resultString.Contains("Success"))
                            {
                                await DisplayAlert("Done", "Thank you for registering with FENRATRA. We will send you mail to your email id. Please authenticate to activate the account and then login.", "OK");
                                // After the pop, execution returns here and the control reset
                                // below still runs on this page.
                                await Navigation.PopModalAsync();
                            }
                            else
                            {
                                if (resultString.Contains("ALREADY_TAKEN"))
                                {
                                    await DisplayAlert("Error", "Your email id is already registered. Please try to login using same email id.", "OK");
                                    txtEmail.Focus();
                                }
                                else
                                {
                                    await DisplayAlert("Error", "Error occurred while registering the user! Please try again.", "OK");
                                }
                            }
                            actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                        }
                    }
                    else
                    {
                        actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                    }
                }
                else
                {
                    await DisplayAlert("Info", "All fields are mandatory!", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
                    return;
                }
            }
            catch(ApiException apiEx)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Errors:");
                foreach (var error in apiEx.Errors)
                {
                    sb.AppendLine("      " + error);
                }
                await DisplayAlert("Error", sb.ToString(), "OK");
                actInd.IsEnabled = false; actInd.IsRunning = false; btnSignUp.IsEnabled = true;
            }
            catch(Exception ex)
            {
                // No alert is shown on this path, so the user sees only the button coming back.
                ExceptionService.ToLogUnhandledException(ex, "[SignUpPage/BtnSignUp_Clicked]");
                actInd.IsEnabled = false;
                actInd.IsRunning = false;
                btnSignUp.IsEnabled = true;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // The login page becomes the new main page before the base handling runs, and the base
            // result is returned unchanged.
            Application.Current.MainPage = new LoginPage();
            return base.OnBackButtonPressed();
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A failure while closing the modal is logged rather than shown.
                await Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[SignUpPage/TapGestureRecognizer_Tapped]");
            }
        }
    }
}
