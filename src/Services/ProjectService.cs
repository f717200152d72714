/*
 * Fetches the project list from Path_GetProjects, sending Common.token as a bearer token. Returns
 * the list together with an error flag, following the same pattern as
 * BuildingService.GetBuildingDataAsync.
 */
using FENRATRA.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace FENRATRA.Services
{
    public class ProjectService
    {
        /// <summary>
        /// The flag is true after a 401, which also redirects to login, and after any other non-200
        /// status, a URL not starting with "http" or a caught exception. In each of those cases the
        /// list is the empty one created below. An empty array on a 200 gives an empty list with
        /// the flag false.
        /// </summary>
        public async Task<Tuple<List<ProjectModel>, bool>> GetProjectDataAsync()
        {
            var projectList = new List<ProjectModel>();
            var isErrorInService = false;

            try
            {
                if (ServerDetailService.Path_GetProjects.StartsWith("http") || ServerDetailService.Path_GetProjects.StartsWith("https"))
                {
                    using (var client = new HttpClient())
                    {
                        //setup HttpClient
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", $"bearer {Common.token}");
                        HttpResponseMessage response = await client.GetAsync(ServerDetailService.Path_GetProjects);
                        // The body is parsed into an untyped value and its ToString parsed again
                        // as the typed list, so a bare JSON array and a JSON string holding one
                        // both work. A "null" body makes ToString throw, and the catch turns that
                        // into the error flag.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            //fetch response
                            var jsonval = await response.Content.ReadAsStringAsync();
                            //json to Models convert
                            var projects = JsonConvert.DeserializeObject(jsonval);
                            //set it to the list  
                            projectList = JsonConvert.DeserializeObject<List<ProjectModel>>(projects.ToString());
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
                ExceptionService.ToLogUnhandledException(ex, "[ProjectService/GetProjectDataAsync]");
            }
            return new Tuple<List<ProjectModel>, bool>(projectList, isErrorInService);
        }

    }
}
