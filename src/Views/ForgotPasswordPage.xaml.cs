/*
 * Runs the forgot-password screen. The constructor binds a new ForgotPasswordViewModel. The button
 * handler checks connectivity, the configured endpoint and the entered email, then posts the bound
 * view model as JSON and reads the reply. A reply body containing "Mail_Sent" counts as success
 * and replaces the app's main page with the login page. Every exit path, including both catch
 * blocks, stops the activity indicator and re-enables the button, so the button stays disabled
 * only while a request runs. A tap gesture closes the page by popping the modal stack.
 */
using FENRATRA.Services;
using FENRATRA.ViewModels;
using Newtonsoft.Json;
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
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();

            // The handler later reads this same instance back from BindingContext and serializes
            // it, so whatever the entry fields bind to is what gets posted.
            var model = new ForgotPasswordViewModel();
            BindingContext = model;
            lbl.Text = "Created by FENSANIA Solutions " + FENRATRA.Services.Common.AppVersion;
        }

        private async void BtnForgotPassword_Clicked(object sender, EventArgs e)
        {
            try
            {
                actInd.IsEnabled = true;
                actInd.IsRunning = true;

                // Disabling the button before the first await stops a second tap from starting
                // another request while this one is still running.
                btnForgotPassword.IsEnabled = false;
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Info", "No active internet connection found. Please try again.", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnForgotPassword.IsEnabled = true;
                    return;
                }
                // Only endpoint paths that start with "http" go on to the post; any other value
                // shows a generic message and ends the attempt.
                if (!ServerDetailService.Path_ForgotPassword.StartsWith("http"))
                {
                    if (!ServerDetailService.Path_ForgotPassword.StartsWith("https"))
                    {
                        await DisplayAlert("Info", "Sorry, something went wrong please try again.", "CANCEL");
                        actInd.IsEnabled = false;
                        actInd.IsRunning = false;
                        btnForgotPassword.IsEnabled = true;
                        return;
                    }
                }

                // Null or empty text returns here, so the regex below never gets null.
                if (string.IsNullOrEmpty(txtEmail.Text))
                {
                    await DisplayAlert("Error", "Please enter email!", "CANCEL");
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnForgotPassword.IsEnabled = true;
                    return;
                }


                string emailpattern = @"^[A-Z0-9a-z._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,6}$";

                if (!Regex.IsMatch(txtEmail.Text, emailpattern))
                {
                    await DisplayAlert("Error", "Please enter valid E-mail.", "OK");
                    // Focus goes back to the entry so the user can correct the address at once.
                    txtEmail.Focus();
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnForgotPassword.IsEnabled = true;
                    return;
                }

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Autherization", "Bearer " + "asdf");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                    ForgotPasswordViewModel model = (ForgotPasswordViewModel)this.BindingContext;
                    // The whole view model is serialized, so each of its public properties goes
                    // into the request body.
                    string json = JsonConvert.SerializeObject(model);

                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(ServerDetailService.Path_ForgotPassword, content);
                    // A non-success status becomes an ApiException, which the first catch below
                    // shows as a list of errors.
                    if (!response.IsSuccessStatusCode)
                    {
                        actInd.IsEnabled = false;
                        actInd.IsRunning = false;
                        btnForgotPassword.IsEnabled = true;
                        throw ApiExceptioService.CreateApiException(response);
                    }
                    string resultString = await response.Content.ReadAsStringAsync();
                    // This is a substring check, so a body containing "Mail_Sent" anywhere counts
                    // as success.
                    if (resultString.Contains("Mail_Sent"))
                    {
                        await DisplayAlert("Done", "We have sent an email to your email id. Please click on reset password link in email to reset the password.", "OK");
                        // Setting MainPage swaps the root page rather than popping this page off
                        // the modal stack.
                        Application.Current.MainPage = new LoginPage();
                    }
                    else
                    {
                        await DisplayAlert("Error", "Error occurred in forgot password ! Please try again.", "OK");
                    }

                    // Both alert branches end here, which restores the indicator and the button.
                    actInd.IsEnabled = false;
                    actInd.IsRunning = false;
                    btnForgotPassword.IsEnabled = true;
                }
            }
            catch (ApiException apiEx)
            {
                // The alert text is an "Errors:" heading with each error on its own indented line.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Errors:");
                foreach (var error in apiEx.Errors)
                {
                    sb.AppendLine("      " + error);
                }
                await DisplayAlert("Error", sb.ToString(), "OK");
                actInd.IsEnabled = false;
                actInd.IsRunning = false;
                btnForgotPassword.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Any other exception is only logged; the user sees no alert.
                ExceptionService.ToLogUnhandledException(ex, "[ForgotPasswordPage/ForgotPasswordPage]");
                actInd.IsEnabled = false;
                actInd.IsRunning = false;
                btnForgotPassword.IsEnabled = true;
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A failure to pop the modal stack is logged rather than shown to the user.
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[ForgotPasswordPage/TapGestureRecognizer_Tapped]");
            }

        }
    }
}
