/*
 * Chooses the first screen at launch. If LoginService reports the saved token valid, the stored
 * credentials are copied into Common and the project list opens in a NavigationPage. Otherwise, or
 * when any step throws, the login page opens. OnStart awaits the app status check and then the
 * version check, and OnSleep sends "OnSleep" through MessagingCenter to any subscriber.
 */
using System;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using FENRATRA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            try
            {
                var loginService = new LoginService();
                if (loginService.IsTokenValid())
                {
                    // The stored token is used again, so a remembered user goes straight to the
                    // projects.
                    var credentialModel = new CredentialsDataAccess().GetCredentials();
                    if (credentialModel != null)
                    {
                        Common.token = credentialModel.token;
                        Common.TokenExpireDate = credentialModel.expirydate;
                        // Same key LoginPage sets after a fresh sign-in.
                        Properties["IndexPageUsername"] = credentialModel.UserName;
                    }
                    // The projects open even when no credentials row is found; in that case Common
                    // and the user name stay unset.
                    MainPage = new NavigationPage(new ProjectPage());
                }
                else
                {
                    MainPage = new LoginPage();
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[App/App()]");
                MainPage = new LoginPage();
            }
        }

        protected override async void OnStart()
        {
            AppLevelService appLevelService = new AppLevelService();
            await appLevelService.GetAppStatus();
            await appLevelService.GetAppVersion();
        }

        protected override void OnSleep()
        {
            MessagingCenter.Send(this, "OnSleep");
        }
    }
}
