/*
 * Drives the app from its start to the projects list: login with and without a stored token,
 * sign-up, forgot password, the login errors and remembered credentials, the per-user project
 * list, the refused run permission, a server version mismatch and an expired token. Each test
 * makes a fresh AppSession, starts or opens an App on its phone, types and taps controls by name
 * through Run, and then checks several things. These are the printed ALERT and PAGE lines, the
 * shown page, the rows kept by the local data access services and Common's shared fields. The
 * accounts and projects come from the API that AppSession starts in-process.
 */
using System;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using FENRATRA.Views;
using Xamarin.Forms;
using Xunit;

namespace FENRATRA.Tests
{
    public class AccountTests
    {
        const string User = "engineer@example.com";
        const string Password = "Survey#2026";

        /// <summary>
        /// Types the test account's name and password and taps login, returning what the phone
        /// printed; callers expect the projects list to follow.
        /// </summary>
        static string LogIn(AppSession session) =>
            session.Run("type txtUserName " + User, "type txtPassword " + Password, "tap btnLogin");

        [Fact]
        public void StartShowsLoginWithoutTokenAndProjectsWithAValidOne()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            Assert.IsType<LoginPage>(session.Phone.ShownPage);
            LogIn(session);
            var token = Common.token;

            // Only the in-memory token is cleared, so the second start has just what the login
            // stored. RememberMe was never switched on here, yet the start lands on ProjectPage
            // with the same token, so the token was stored and reused.
            Common.token = null;
            session.Phone.Start(() => new App());
            Assert.IsType<ProjectPage>(session.Phone.ShownPage);
            Assert.Equal(token, Common.token);
        }

        [Fact]
        public void SignUpRegistersAndMismatchedPasswordsAlert()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            // A random address is used because the API lives for the whole test process and keeps
            // every user registered by earlier tests.
            var email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // Pass#1 and Pass#2 differ, so the page alerts and stays open without registering.
            var printed = session.Run("tap lblSignUp", "type txtFirstName Ravi", "type txtLastName Kumar", "type txtEmail " + email,
                "type txtPassword Pass#1", "type txtRePassword Pass#2", "tap btnSignUp");
            Assert.Contains("ALERT Error: Password and confirm password must be same!", printed);
            Assert.IsType<SignUpPage>(session.Phone.ShownPage);

            // ApiPrinted collects the API's own printed lines during the action, which shows the
            // server storing the new user with the Engineer role.
            var api = AppSession.ApiPrinted(() => printed = session.Run("type txtRePassword Pass#1", "tap btnSignUp"));
            Assert.Contains("ALERT Done: Thank you for registering", printed);
            Assert.Contains("STORED user " + email + " (Engineer)", api);
            Assert.IsType<LoginPage>(session.Phone.ShownPage);

            // The same address a second time is refused as already registered.
            printed = session.Run("tap lblSignUp", "type txtFirstName Ravi", "type txtLastName Kumar", "type txtEmail " + email,
                "type txtPassword Pass#1", "type txtRePassword Pass#1", "tap btnSignUp");
            Assert.Contains("ALERT Error: Your email id is already registered.", printed);
        }

        [Fact]
        public void ForgotPasswordSendsMailAndRefusesAMalformedEmail()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            // A text without the form of an email is refused with an alert, and the page stays.
            var printed = session.Run("tap lblForgotPassword", "type txtEmail not-an-email", "tap btnForgotPassword");
            Assert.Contains("ALERT Error: Please enter valid E-mail.", printed);
            Assert.IsType<ForgotPasswordPage>(session.Phone.ShownPage);

            // A well-formed address that has no account gives the forgot-password error.
            printed = session.Run("type txtEmail nobody@example.com", "tap btnForgotPassword");
            Assert.Contains("ALERT Error: Error occurred in forgot password ! Please try again.", printed);

            // Only the registered account gets the mail, and the app then returns to the login
            // page.
            printed = session.Run("type txtEmail " + User, "tap btnForgotPassword");
            Assert.Contains("ALERT Done: We have sent an email", printed);
            Assert.IsType<LoginPage>(session.Phone.ShownPage);
        }

        [Fact]
        public void LoginShowsProjectsAndStoresCredentialsOrShowsTheErrors()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            // With the password still empty, login alerts for both fields and goes no further.
            var printed = session.Run("type txtUserName " + User, "tap btnLogin");
            Assert.Contains("ALERT Info: Please enter user name and password!", printed);

            printed = session.Run("type txtPassword wrong", "tap btnLogin");
            // The API's error lines are listed under "Errors:", each on its own indented line.
            // Removing "\r" lets the check pass whatever line endings the alert uses.
            Assert.Contains("ALERT Error: Errors:\n      invalid_grant\n      The user name or password is incorrect.", printed.Replace("\r", ""));
            Assert.IsType<LoginPage>(session.Phone.ShownPage);

            // Switching RememberMe on before a good login stores the name, role, token and the
            // flag itself, and puts the user name in the app's properties.
            printed = session.Run("type txtPassword " + Password, "tap switchRememberMe", "tap btnLogin");
            Assert.Contains("PAGE Projects", printed);
            var credential = new CredentialsDataAccess().GetCredentials();
            Assert.Equal(User, credential.UserName);
            Assert.Equal("Engineer", credential.Role);
            Assert.True(credential.RememberMe);
            Assert.Equal(Common.token, credential.token);
            Assert.Equal(User, Application.Current.Properties["IndexPageUsername"]);

            // On a fresh App, the redirect to login fills the user name field from what was
            // remembered.
            session.Phone.Open(() => new App());
            new LoginService().RedirectToLoginPage();
            session.Phone.Do(() => { });
            Assert.Contains("txtUserName: " + User, session.Run("show"));

            // A failure answered with a page that is not JSON still comes back as the API's error.
            var page = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.BadGateway) { Content = new System.Net.Http.StringContent("<html><body>Bad Gateway</body></html>") };
            // Only the page's text is kept, giving the single error "Bad Gateway".
            Assert.Equal(new[] { "Bad Gateway" }, ApiExceptioService.CreateApiException(page).Errors);
        }

        [Fact]
        public void ProjectsAreListedKeptPerUserAndOpenTheirBuildings()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            LogIn(session);
            var printed = session.Run("show");
            // Only this user's two projects are listed, and Harbour Wall is not among them. The
            // local store keeps them under the user name, so another user gets none.
            Assert.Contains("[0] Metro Line 3 | City Transit | Crack survey along the tunnel | Ground Works Ltd", printed);
            Assert.Contains("[1] Ring Road Flyover", printed);
            Assert.DoesNotContain("Harbour Wall", printed);
            Assert.Equal(2, new ProjectDataAccessService().GetProjects(User).Count);
            Assert.Empty(new ProjectDataAccessService().GetProjects("someone.else@example.com"));

            // The app is opened straight on the projects page. Row 1 is chosen because choosing
            // row 0 is refused with the run-permission warning, as the next test shows.
            session.Phone.Open(() => new App { MainPage = new NavigationPage(new ProjectPage()) });
            session.Run("select lstProjects 1");
            Assert.Equal("Buildings", session.Phone.ShownPage.Title);

            var url = Environment.GetEnvironmentVariable("FENRATRA_API_URL");
            // Going back reloads the projects. Path_GetProjects is pointed at a path the load
            // fails on, which gives the error alert, and WithServerPath restores the address
            // afterwards.
            AppSession.WithServerPath("Path_GetProjects", url + "/api/Project/Missing", () =>
                printed = session.Run("back"));
            Assert.Contains("ALERT Error: Oop's something went wrong while loading projects, please try again!", printed);
        }

        [Fact]
        public void RefusedRunPermissionWarnsAndReturnsToProjects()
        {
            var session = new AppSession();
            session.Phone.Start(() => new App());
            LogIn(session);
            var printed = session.Run("select lstProjects 0");
            // Choosing project 0 first shows Buildings, then warns and goes back to Projects. It
            // also stores shouldAppRun as the string "false", not a bool.
            Assert.Contains("PAGE Buildings\nALERT Warning: Please contact to FENSANIA tech support!\nPAGE Projects", printed.Replace("\r", ""));
            Assert.Equal("false", Application.Current.Properties["shouldAppRun"]);
        }

        [Fact]
        public void ADifferentServerVersionAsksForTheUpdate()
        {
            var session = new AppSession();
            session.Phone.Open(() => new App());
            LogIn(session);
            // The API is shared by the whole process, so the changed version is always put back in
            // finally. Fetching it while it differs from Common.AppVersion sets the state that
            // blocks choosing a project.
            AppSession.Api.Versions.AndroidAppVersion = "v1.0.3";
            try
            {
                session.Phone.Do(async () => await new AppLevelService().GetAppVersion());
            }
            finally
            {
                AppSession.Api.Versions.AndroidAppVersion = Common.AppVersion;
            }
            // Blocked by the version check, choosing a project asks for the update and the page
            // stays on Projects.
            var printed = session.Run("select lstProjects 0");
            Assert.Contains("ALERT Application update: Kindly update the application", printed);
            Assert.Equal("Projects", session.Phone.ShownPage.Title);

            // With the server version equal to the app's again, fetching it clears
            // ShowVersionError.
            session.Phone.Do(async () => await new AppLevelService().GetAppVersion());
            Assert.False(ServerDetailService.ShowVersionError);
        }

        [Fact]
        public void AnExpiredSessionClearsTheTokenAndShowsLogin()
        {
            var session = new AppSession();
            // The token was never issued by the API, and its expiry, in RFC 1123 form, lies three
            // days ahead. The start still shows login and blanks the stored and shared token to
            // empty strings rather than null.
            new CredentialsDataAccess().RememberCredential(User, Password, "unknown-token", DateTime.Today.AddDays(3).ToString("R"), "Engineer", true);
            session.Phone.Start(() => new App());
            Assert.IsType<LoginPage>(session.Phone.ShownPage);
            Assert.Equal("", new CredentialsDataAccess().GetCredentials().token);
            Assert.Equal("", Common.token);
        }
    }
}
