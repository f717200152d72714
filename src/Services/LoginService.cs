/*
 * Checks whether the saved session is still usable and resets it on a 401. IsTokenValid reads the
 * stored credentials first and falls back to Common.TokenExpireDate. RedirectToLoginPage, called
 * by the services on a 401, clears the in-memory token and expiry, re-saves the credentials and
 * shows LoginPage.
 */
using FENRATRA.SqliteServices;
using FENRATRA.Views;
using System;
using Xamarin.Forms;

namespace FENRATRA.Services
{
    public class LoginService
    {
        /// <summary>
        /// Validity is by date only: the expiry must be later than today's midnight. An expiry
        /// exactly at midnight today compares equal and gives false, while any later time today
        /// gives true. An unparsable expiry makes DateTime.Parse throw, and nothing here catches
        /// it.
        /// </summary>
        public Boolean IsTokenValid()
        {
            var credentialsDataAccess = new CredentialsDataAccess();
            var credentialModel = credentialsDataAccess.GetCredentials();
            // A stored record missing its token or its expiry falls through to
            // Common.TokenExpireDate.
            if (credentialModel != null && !string.IsNullOrEmpty(credentialModel.token) && !string.IsNullOrEmpty(credentialModel.expirydate))
            {
                DateTime tokenExpireDate = DateTime.Parse(credentialModel.expirydate);
                DateTime todayDate = DateTime.Today;
                int result = DateTime.Compare(tokenExpireDate, todayDate);
                if (result > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                if (!string.IsNullOrEmpty(Common.TokenExpireDate))
                {
                    DateTime tokenExpireDate = DateTime.Parse(Common.TokenExpireDate);
                    DateTime todayDate = DateTime.Today;
                    int result = DateTime.Compare(tokenExpireDate, todayDate);
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Contains no await, so it finishes, page switch included, before control returns to the
        /// caller.
        /// </summary>
        public async void RedirectToLoginPage()
        {
            try
            {
                Common.token = "";
                Common.TokenExpireDate = "";

                var credentialsDataAccess = new CredentialsDataAccess();
                var credentialModel = credentialsDataAccess.GetCredentials();
                if (credentialModel != null)
                {
                    // Keeps user name, password, role and remember flag, and passes empty strings
                    // in the two middle positions.
                    credentialsDataAccess.RememberCredential(credentialModel.UserName, credentialModel.Password, "", "", credentialModel.Role, credentialModel.RememberMe);
                }

                Application.Current.MainPage = new LoginPage();
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[LoginService/RedirectToLoginPage]");
            }
        }
    }
}
