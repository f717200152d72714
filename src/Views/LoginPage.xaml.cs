/*
 * Signs the user in. The constructor refills the form from remembered credentials. The login
 * button checks the connection, the token address and both fields, then posts a password grant. On
 * success, Common, the stored credentials and MainPage are set to the same state App builds at
 * launch for a valid token. Server refusals are listed in an alert. Two labels open the sign-up
 * and password-reset pages modally.
 */
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            lbl.Text = "Created by FENSANIA Solutions " + Common.AppVersion;
            try
            {
                // Remembered credentials fill the form again.
                var credentialModel = new CredentialsDataAccess().GetCredentials();
                // Both fields and the switch are set only when a record exists and its RememberMe
                // is true.
                if (credentialModel != null && credentialModel.RememberMe)
                {
                    txtUserName.Text = credentialModel.UserName;
                    txtPassword.Text = credentialModel.Password;
                    switchRememberMe.IsToggled = true;
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the stored credentials is logged, and the page opens
                // anyway.
                ExceptionService.ToLogUnhandledException(ex, "[LoginPage/LoginPage()]");
            }
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The spinner runs and the button stays disabled so a second tap cannot send a
                // second request. Each early return and both catch blocks turn them back.
                actInd.IsEnabled = true; actInd.IsRunning = true; btnLogin.IsEnabled = false;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Info", "No active internet connection found. Please try again.", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
                    return;
                }
                if (!ServerDetailService.gettoken.StartsWith("http") && !ServerDetailService.gettoken.StartsWith("https"))
                {
                    await DisplayAlert("Info", "Sorry, something went wrong please try again.", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
                    return;
                }
                // Only null or empty text is refused, so a user name made of spaces is still sent.
                if (string.IsNullOrEmpty(txtUserName.Text) || string.IsNullOrEmpty(txtPassword.Text))
                {
                    await DisplayAlert("Info", "Please enter user name and password!", "CANCEL");
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
                    return;
                }
                using (HttpClient client = new HttpClient())
                {
                    // The body is a form-encoded OAuth 2.0 password grant: grant_type=password
                    // plus the typed user name and password.
                    var content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "password" },
                        { "username", txtUserName.Text },
                        { "password", txtPassword.Text }
                    });
                    HttpResponseMessage response = await client.PostAsync(ServerDetailService.gettoken, content);
                    if (!response.IsSuccessStatusCode)
                    {
                        actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
                        // The exception is built from the failed response. When it is an
                        // ApiException, the catch below lists its Errors; otherwise the general
                        // catch logs it.
                        throw ApiExceptioService.CreateApiException(response);
                    }
                    // A key missing from the reply gives null through these string casts rather
                    // than an exception, so Common can end up holding null.
                    var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                    Common.token = (string)answer["access_token"];
                    Common.TokenExpireDate = (string)answer[".expires"];
                    var credentialsDataAccess = new CredentialsDataAccess();
                    // The switch value goes along as the remember flag, which the constructor
                    // reads back as RememberMe before refilling the form.
                    credentialsDataAccess.RememberCredential(txtUserName.Text, txtPassword.Text, Common.token, Common.TokenExpireDate, (string)answer["role"], switchRememberMe.IsToggled);
                    Application.Current.Properties["IndexPageUsername"] = txtUserName.Text;
                    actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
                    // MainPage is replaced rather than pushed, so the back button cannot return to
                    // this page.
                    Application.Current.MainPage = new NavigationPage(new ProjectPage());
                }
            }
            catch (ApiException apiEx)
            {
                // Each error becomes one indented line under an "Errors:" heading, so two errors
                // give three lines.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Errors:");
                foreach (var error in apiEx.Errors)
                {
                    sb.AppendLine("      " + error);
                }
                await DisplayAlert("Error", sb.ToString(), "OK");
                actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Other failures, such as a network error or a reply that is not JSON, are only
                // logged; this page shows no alert for them.
                ExceptionService.ToLogUnhandledException(ex, "[LoginPage/BtnLogin_Clicked]");
                actInd.IsEnabled = false; actInd.IsRunning = false; btnLogin.IsEnabled = true;
            }
        }

        private async void LblSignUp_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync(new SignUpPage());
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[LoginPage/LblSignUp_Tapped]");
            }
        }

        private async void LblForgotPassword_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync(new ForgotPasswordPage());
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[LoginPage/LblForgotPassword_Tapped]");
            }
        }
    }
}
