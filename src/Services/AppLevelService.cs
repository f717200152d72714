/*
 * Makes three server calls: the run-status check, the version check and a building upload. Each
 * call opens its own HttpClient and is skipped when its configured URL does not start with "http".
 * Exceptions go to ExceptionService instead of reaching the caller. GetAppStatus writes its result
 * to the Application.Current.Properties key "shouldAppRun", and GetAppVersion sets the shared
 * ServerDetailService.ShowVersionError flag. InsertDataToSharepoint returns the response body to
 * its caller. GetAppStatus and InsertDataToSharepoint send Common.token as a bearer token, so it
 * must be set before they run.
 */
using FENRATRA.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENRATRA.Services
{
    public class AppLevelService
    {
       /// <summary>
       /// The only output is the "shouldAppRun" property, stored as a string. A 200 with a
       /// non-empty body stores that body unparsed, and an empty body or any other status stores
       /// "false". When the URL check fails or an exception is caught nothing is written, so any
       /// earlier value stays in place.
       /// </summary>
       public async Task GetAppStatus()
        {
            try
            {
                if (ServerDetailService.Path_GetShouldAppRun.StartsWith("http") || ServerDetailService.Path_GetShouldAppRun.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                        HttpResponseMessage response = await client.GetAsync(ServerDetailService.Path_GetShouldAppRun + "/ZALNERIO");     
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var jsonval = await response.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(jsonval))
                            {
                                // Add throws on a key that already exists, so later runs overwrite
                                // through the indexer instead.
                                if (!Application.Current.Properties.ContainsKey("shouldAppRun"))
                                {
                                    Application.Current.Properties.Add("shouldAppRun", jsonval);
                                }
                                else
                                {
                                    Application.Current.Properties["shouldAppRun"] = jsonval;
                                }
                            }
                            else
                            {
                                // An empty 200 body counts the same as a failed request.
                                if (!Application.Current.Properties.ContainsKey("shouldAppRun"))
                                {
                                    Application.Current.Properties.Add("shouldAppRun", "false");
                                }
                                else
                                {
                                    Application.Current.Properties["shouldAppRun"] = "false";
                                }
                            }

                        }
                        else
                        {
                            if (!Application.Current.Properties.ContainsKey("shouldAppRun"))
                            {
                                Application.Current.Properties.Add("shouldAppRun", "false");
                            }
                            else
                            {
                                Application.Current.Properties["shouldAppRun"] = "false";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[AppLevelService/GetAppStatus()]");
            }
        }

        /// <summary>
        /// Asks the server for the current versions; a version for this platform other than
        /// Common.AppVersion makes BuildingPage ask for the update.
        /// </summary>
        public async Task GetAppVersion()
        {
            try
            {
                if (ServerDetailService.Path_GetAppVersion.StartsWith("http") || ServerDetailService.Path_GetAppVersion.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        // No Authorization header is added for this call, unlike the other
                        // requests in this file.
                        HttpResponseMessage response = await client.GetAsync(ServerDetailService.Path_GetAppVersion);
                        // A non-200 reply, or a body that deserializes to null, leaves
                        // ShowVersionError at its previous value.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var jsonval = await response.Content.ReadAsStringAsync();
                            var appVersionModel = JsonConvert.DeserializeObject<AppVersionModel>(jsonval);
                            if (appVersionModel != null)
                            {
                                // iOS reads IphoneVersion, and Android and every other platform
                                // read AndroidAppVersion.
                                var serverVersion = Device.RuntimePlatform == Device.iOS ? appVersionModel.IphoneVersion : appVersionModel.AndroidAppVersion;
                                // This is an exact string match. A server value of "1.0.2" against
                                // Common.AppVersion "v1.0.2" sets the flag to true. A null or
                                // empty value for this platform sets it to false.
                                ServerDetailService.ShowVersionError = !string.IsNullOrEmpty(serverVersion) && serverVersion != Common.AppVersion;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[AppLevelService/GetAppVersion()]");
            }
        }

        /// <summary>
        /// Returns the response body on a 200 and the literal "Error" in every other case: URL
        /// check failed, non-200 status or caught exception. No connectivity check is made here.
        /// </summary>
        public async Task<string> InsertDataToSharepoint(FenratraAppBuildingModel buildingModel)
        {
            var result = "Error";
            try
            {
                if (ServerDetailService.Path_SaveBuildingHB.StartsWith("http")
                   || ServerDetailService.Path_SaveBuildingHB.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                        // The whole model becomes one JSON object, so its JsonString field is sent
                        // as an escaped string value inside it.
                        string json = JsonConvert.SerializeObject(buildingModel);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        //http post method
                        HttpResponseMessage response = await client.PostAsync(ServerDetailService.Path_SaveBuildingHB, content);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            //fetch response
                            result = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            // A 401 clears the session and switches the main page to LoginPage,
                            // and the caller still receives "Error".
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                //redirect to login page
                                var loginService = new LoginService();
                                loginService.RedirectToLoginPage();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[AppLevelService/InsertDataToSharepoint()]");
            }
            return result;
        }


    }
}
