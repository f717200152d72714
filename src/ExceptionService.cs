/*
 * Records unhandled exceptions in a single text file on device storage and uploads them to a
 * server. ToLogUnhandledException overwrites that file with the latest exception's time, user
 * name, context text and stack trace. The parameterless SaveExceptionAsync turns the file into an
 * ExceptionModel through ToSyncException, which deletes the file once read, and posts it as JSON.
 * The other overload posts a caller-built model after a connectivity check and replaces its
 * AppType with a device description. Both return "Error" unless the server answers 200 OK, in
 * which case they return the response body.
 */
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace FENRATRA
{
    public static class ExceptionService
    {
        static ISettings Settings => CrossSettings.Current;
        public static string FilePath
        {
            // Each read creates the parent folder and the Exception folder if they are absent, so
            // callers can write or check the file without preparing the folders first.
            get
            {
                string fileName = "FENRATRAFatalLog.txt";
                string folder = "/storage/emulated/0/FENRATRA/Exception";
                if (!Directory.Exists("/storage/emulated/0/FENRATRA"))
                {
                    Directory.CreateDirectory("/storage/emulated/0/FENRATRA");
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return Path.Combine(folder, fileName);
            }
        }

        /// <summary>
        /// Returns a model with every field at its default when the file is missing or empty, and
        /// callers detect this through an empty ErrorString. The file is deleted before any upload
        /// is attempted, so from then on the text exists only in the returned model.
        /// </summary>
        private static ExceptionModel ToSyncException()
        {
            ExceptionModel exception = new ExceptionModel();
            // Stays empty when no credentials are stored.
            string userName="";
            CredentialsDataAccess credentialsDataAccess = new CredentialsDataAccess();
            CredentialModel credentialModel = credentialsDataAccess.GetCredentials();
            if (credentialModel != null)
                userName = credentialModel.UserName;
            if (File.Exists(ExceptionService.FilePath))
            {
                var jsonFormattedError = File.ReadAllText(ExceptionService.FilePath);
                if (!string.IsNullOrEmpty(jsonFormattedError))
                {
                    exception.AppVersion = Common.AppVersion;
                    exception.ErrorString = jsonFormattedError;
                    exception.ErrorType = "OTHER";
                    exception.UserName = userName;
                    // AppType is set only for iOS and Android; on any other platform it stays
                    // unset.
                    if(Device.RuntimePlatform == "iOS")
                    {
                        exception.AppType = "IOS";
                    }
                    else if(Device.RuntimePlatform == "Android")
                    {
                        exception.AppType = "ANDROID";
                    }
                    File.Delete(ExceptionService.FilePath); 
                }
            }
            return exception;
        }
        /// <summary>
        /// WriteAllText replaces the file, so only the most recent exception is kept until the next
        /// upload. The empty catch means logging never throws back to the caller, even if the
        /// folders cannot be created.
        /// </summary>
        public static void ToLogUnhandledException(this Exception exception,string extraEx="")
        {
            try
            {
                string username = "";
                if (Application.Current.Properties.ContainsKey("IndexPageUsername"))
                    username = Application.Current.Properties["IndexPageUsername"].ToString();
                // When a stack trace exists it is written in place of ToString, so the exception
                // message itself is left out in that case.
                var errorMessage = string.Format("Time: {0}\r\nUserName: {1}\r\nExtra Information:{2}\r\nError: Unhandled Exception\r\n{3}",
                                                DateTime.Now,
                                                username,
                                                extraEx,
                                                string.IsNullOrEmpty(exception.StackTrace) ? exception.ToString() : exception.StackTrace);
                File.WriteAllText(FilePath, errorMessage);
            }
            catch {
            }
        }

        /// <summary>
        ///  Save Exception data into the Exception Log
        /// </summary>
        public static async Task<string> SaveExceptionAsync()
        {
            string responseData = "Error";
            try
            {
                // Any path starting with "https" also starts with "http"; a path starting with
                // neither returns "Error" without touching the log.
                if (ServerDetailService.Path_SaveException.StartsWith("http") || ServerDetailService.Path_SaveException.StartsWith("https"))
                {
                    //HttpClient Object
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "bearer " + Common.token);
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                        //Save Exception Log; with no log, or an empty one, there is nothing to send
                        var exceptionModel = ToSyncException();
                        if (string.IsNullOrEmpty(exceptionModel.ErrorString))
                        {
                            return responseData;
                        }
                        var json = JsonConvert.SerializeObject(exceptionModel);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        var response = await client.PostAsync(ServerDetailService.Path_SaveException, content);
                        // Only 200 counts as success; any other status, including other 2xx codes,
                        // returns "Error".
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            responseData = await response.Content.ReadAsStringAsync();

                        }
                        else
                        {
                            // A 401 sends the user to the login page, and the result stays
                            // "Error".
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                var loginService = new LoginService();
                                loginService.RedirectToLoginPage();
                            }
                        }
                    }
                }
            } 
            catch (Exception ex)
            {
                // Because ToSyncException has already deleted the file, this failure becomes the
                // new log content and is sent on a later call.
                ex.ToLogUnhandledException("[BuildingService/SaveExceptionAsync]");
            }
            return responseData;
        }

        /// <summary>
        /// Save APi exceptions log in the server
        /// </summary>
        public static async Task<string> SaveExceptionAsync(ExceptionModel exceptionModel)
        {
            string responseData = "Error";
            try
            {
                 
                // The caller must supply some AppType even though it is overwritten below; an
                // empty one skips the upload.
                if (string.IsNullOrEmpty(exceptionModel.AppType))
                {
                    return responseData;
                }
                //check if network is connected
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return responseData;
                }
                if (ServerDetailService.Path_SaveException.StartsWith("http") || ServerDetailService.Path_SaveException.StartsWith("https"))
                {
                    // Five device fields, each followed by "#", so the value has the form
                    // platform#model#manufacturer#name#version#.
                    exceptionModel.AppType = Xamarin.Essentials.DeviceInfo.Platform.ToString() + "#" + Xamarin.Essentials.DeviceInfo.Model + "#" + Xamarin.Essentials.DeviceInfo.Manufacturer + "#" + Xamarin.Essentials.DeviceInfo.Name + "#" + Xamarin.Essentials.DeviceInfo.VersionString + "#";
                    //HttpClient Object
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "bearer " + Common.token);
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                        //Save Exception Log
                        var json = JsonConvert.SerializeObject(exceptionModel);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        var response = await client.PostAsync(ServerDetailService.Path_SaveException, content);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            responseData = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                var loginService = new LoginService();
                                loginService.RedirectToLoginPage();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here overwrites any unsent log from ToLogUnhandledException.
                ex.ToLogUnhandledException("[BuildingService/SaveExceptionAsync]");
            }
            return responseData;
        }
    }
}
