/*
 * Wraps the building endpoints: listing buildings for a project, saving a building model with up
 * to two signature files, uploading crack images, adding a building and fetching one building by
 * id. Every method opens its own HttpClient and sends Common.token as a bearer token. A call is
 * made only when its configured URL starts with "http". The save, image and sync calls also
 * require CrossConnectivity to report a connection. The list fetch reports trouble through an
 * error flag, and the other methods return the string "Error". A 401 also hands off to
 * LoginService.RedirectToLoginPage, and caught exceptions go to ExceptionService. A failed
 * SaveBuildingAsync additionally reports the building through SendExceptionAsync.
 */
using FENRATRA.Models;
using FENRATRA.SqliteServices;
using FENRATRA.ViewModels;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENRATRA.Services
{
    public class BuildingService
    {
        /// <summary>
        /// Returns the parsed list with an error flag. The flag is true after a 401, any other
        /// non-200 status, a URL failing the check or a caught exception, and in each of those
        /// cases the list is the empty one created below. A 200 carrying an empty array gives an
        /// empty list with the flag false, so callers can tell "no buildings" from a failure.
        /// </summary>
        public async Task<Tuple<List<BuildingModel>, bool>> GetBuildingDataAsync(int projectId)
        {
            var buildingList = new List<BuildingModel>();
            var isErrorInService = false;

            try
            {
                if (ServerDetailService.Path_GetBuildings.StartsWith("http")
                    || ServerDetailService.Path_GetBuildings.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                        // The project id becomes a path segment, e.g. project 7 requests
                        // Path_GetBuildings + "/7".
                        HttpResponseMessage response = await client.GetAsync(ServerDetailService.Path_GetBuildings + "/" + projectId.ToString());
                        // The body is parsed twice: first into an untyped value, whose ToString is
                        // then parsed as the typed list. So a bare JSON array and a JSON string
                        // holding that array both give the same list. A body of "null" makes the
                        // first step return null, ToString then throws, and the catch sets the
                        // error flag.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            //fetch response
                            var jsonval = await response.Content.ReadAsStringAsync();
                            //json to Models convert
                            var buildings = JsonConvert.DeserializeObject(jsonval);
                            //set it to the list  
                            buildingList = JsonConvert.DeserializeObject<List<BuildingModel>>(buildings.ToString());
                        }
                        else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            //redirect to login page
                            var loginService = new LoginService();
                            loginService.RedirectToLoginPage();
                            isErrorInService = true;
                        }
                        else
                        {
                            isErrorInService = true;
                        }
                    }
                }
                else
                {
                    isErrorInService = true;
                }
            }
            catch (Exception ex)
            {
                isErrorInService = true;
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/GetProjectDataAsync]");
            }
            return new Tuple<List<BuildingModel>, bool>(buildingList, isErrorInService);
        }

        /// <summary>
        /// Returns the response body on a 200 and "Error" on every other path: no connection, URL
        /// check failed, non-200 status or caught exception.
        /// </summary>
        public async Task<string> SaveBuildingAsync(BuildingModel model)
        {
            var result = "Error";
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (ServerDetailService.Path_SaveBuilding.StartsWith("http")
                    || ServerDetailService.Path_SaveBuilding.StartsWith("https"))
                    {
                        using (var client = new HttpClient())
                        {
                            //setup HttpClient
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                            // Raised from the HttpClient default of 100 seconds, because this
                            // single request carries whole files.
                            client.Timeout = TimeSpan.FromMinutes(10);
                            using (var formData = new MultipartFormDataContent())
                            {
                                // These are written on the caller's own model before
                                // serialization, so they go out in the JSON and stay changed after
                                // the call returns.
                                model.status = true;
                                model.isdeleted = false;



                                // Each signature is optional and an empty path adds no part. Two
                                // paths add two parts, both named "file" and told apart only by
                                // file name. A missing file makes ReadAllBytes throw, which
                                // reaches the catch before any request is sent.
                                if (!string.IsNullOrEmpty(model.SignPath1))
                                {
                                    var fileNameSignature_Path1 = Path.GetFileName(model.SignPath1);
                                    var httpContentSignature_Path1 = new ByteArrayContent(File.ReadAllBytes(model.SignPath1));
                                    formData.Add(httpContentSignature_Path1, "file", fileNameSignature_Path1);
                                }
                                if (!string.IsNullOrEmpty(model.SignPath2))
                                {
                                    var fileNameSignature_Path2 = Path.GetFileName(model.SignPath2);
                                    var httpContentSignature_Path2 = new ByteArrayContent(File.ReadAllBytes(model.SignPath2));
                                    formData.Add(httpContentSignature_Path2, "file", fileNameSignature_Path2);
                                }


                                // The model part is added after the file parts, so the multipart
                                // body carries the files first and the JSON last.
                                string jsonString = JsonConvert.SerializeObject(model);
                                var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                                formData.Add(content, "model");

                                //http post method
                                HttpResponseMessage response = await client.PostAsync(ServerDetailService.Path_SaveBuilding, formData);
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    //fetch response
                                    result = await response.Content.ReadAsStringAsync();
                                }
                                else
                                {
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
                }
                return result;
            }
            catch (Exception ex)
            {
                // SendExceptionAsync is async void and is not awaited, so "Error" is returned
                // without waiting for the report. The report carries this same model, with status
                // and isdeleted already changed if execution got that far.
                SendExceptionAsync(model);
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/SaveBuildingAsync]");
            }
            return result;
        }
        /// <summary>
        /// Sends each image as a "file" part, then the whole list as JSON in a "model" part. An
        /// empty list still posts a request holding only a "[]" model part. A null list throws at
        /// the loop, and the method returns "Error". A failure here sends no building report,
        /// unlike SaveBuildingAsync.
        /// </summary>
        public async Task<string> SaveCrackImageAsync(List<CrackImageModel> crackImageModels)
        {
            var result = "Error";
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (ServerDetailService.Path_SaveCrackImages.StartsWith("http")
                    || ServerDetailService.Path_SaveCrackImages.StartsWith("https"))
                    {
                        using (var client = new HttpClient())
                        {
                            //setup HttpClient
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                            client.Timeout = TimeSpan.FromMinutes(10);
                            using (var formData = new MultipartFormDataContent())
                            {
                                foreach (var item in crackImageModels)
                                {
                                    // Each FileName is used as a full path for reading, but only
                                    // its last segment names the part: a path ending in crack1.jpg
                                    // gives a part named crack1.jpg, while the JSON below keeps
                                    // the full path.
                                    var fileName = Path.GetFileName(item.FileName);
                                    var httpContent = new ByteArrayContent(File.ReadAllBytes(item.FileName));
                                    formData.Add(httpContent, "file", fileName);
                                }

                                string jsonString = JsonConvert.SerializeObject(crackImageModels);
                                var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                                formData.Add(content, "model");

                                //http post method
                                HttpResponseMessage response = await client.PostAsync(ServerDetailService.Path_SaveCrackImages, formData);
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    //fetch response
                                    result = await response.Content.ReadAsStringAsync();
                                }
                                else
                                {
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
                }
                return result;
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/SaveCrackImageAsync]");
            }
            return result;
        }

        /// <summary>
        /// Reports a building that failed to save: its JSON goes out as an ExceptionModel with
        /// ErrorType "JSON", the app version and the stored user name. As async void it cannot be
        /// awaited, and its own failures are only logged here.
        /// </summary>
        protected async void SendExceptionAsync(BuildingModel model)
        {
            try
            {
                var exceptionModel = new ExceptionModel();
                // Stays empty when no stored credentials exist.
                var userName = "";

                var credentialsDataAccess = new CredentialsDataAccess();
                var credentialModel = credentialsDataAccess.GetCredentials();
                if (credentialModel != null)
                    userName = credentialModel.UserName;

                string jsonString = JsonConvert.SerializeObject(model);
                exceptionModel.AppVersion = Common.AppVersion;
                exceptionModel.ErrorString = jsonString;
                exceptionModel.ErrorType = "JSON";
                exceptionModel.UserName = userName;

                // Any platform other than iOS or Android leaves AppType unset.
                if (Device.RuntimePlatform == "iOS")
                {
                    exceptionModel.AppType = "IOS";
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    exceptionModel.AppType = "ANDROID";
                }
                await ExceptionService.SaveExceptionAsync(exceptionModel);
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/SendExceptionAsync]");
            }
        }

        /// <summary>
        /// Posts the view model as a JSON body without a connectivity check. Returns the body on a
        /// 200 and "Error" otherwise, and a 401 also redirects to login.
        /// </summary>
        public async Task<string> AddBuildingAsync(AddBuildingViewModel model)
        {
            var result = "Error";
            try
            {
                if (ServerDetailService.Path_AddBuilding.StartsWith("http")
                   || ServerDetailService.Path_AddBuilding.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                        string json = JsonConvert.SerializeObject(model);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        //http post method
                        HttpResponseMessage response = await client.PostAsync(ServerDetailService.Path_AddBuilding, content);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            //fetch response
                            result = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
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
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/AddBuildingAsync]");
            }
            return result;
        }

        /// <summary>
        /// Appends the id as a path segment, e.g. id 12 requests Path_SyncBuildingById + "/12".
        /// Returns the raw body unparsed, or "Error" when offline, when the URL check fails, on a
        /// non-200 status or on a caught exception.
        /// </summary>
        public async Task<string> SyncBuildingById(int buildingId)
        {
            var result = "Error";
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (ServerDetailService.Path_SyncBuildingById.StartsWith("http")
                       || ServerDetailService.Path_SyncBuildingById.StartsWith("https"))
                    {
                        using (var client = new HttpClient())
                        {
                            //setup HttpClient
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                            HttpResponseMessage response = await client.GetAsync(ServerDetailService.Path_SyncBuildingById + "/" + buildingId.ToString());
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                //fetch response
                                result = await response.Content.ReadAsStringAsync();
                            }
                            else
                            {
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
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[BuildingService/SyncBuildingById]");
            }
            return result;
        }
    }
}
