// Stand-in for the app's web API and its status server, which can't be had here. Sign-in,
// sign-up and the password mail are a plain stand-in (no mail goes out); projects, buildings,
// images, sync and error reports do the real work in memory. The status server stands in for a
// run-permission (licence) server and always refuses. Each stored item is printed as one line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Api
{
    public class User
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string role { get; set; }
    }

    public class Project
    {
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public string ClientName { get; set; }
        public string Subject { get; set; }
        public string Consultant { get; set; }
        public List<string> Users { get; set; } = new List<string>();
    }

    public class Versions
    {
        public int ID { get; set; }
        public string AndroidAppVersion { get; set; }
        public string IphoneVersion { get; set; }
    }

    /// <summary>What the API keeps: the seed data from data.json and everything sent since the start.</summary>
    public class Store
    {
        public List<User> Users { get; set; } = new List<User>();
        public List<Project> Projects { get; set; } = new List<Project>();
        public Versions Versions { get; set; } = new Versions();
        public ConcurrentDictionary<string, (string user, DateTime expires)> Tokens = new ConcurrentDictionary<string, (string, DateTime)>();
        public ConcurrentDictionary<int, JObject> Buildings = new ConcurrentDictionary<int, JObject>();
        public ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        public ConcurrentBag<JObject> Images = new ConcurrentBag<JObject>();
        public ConcurrentBag<JObject> Exceptions = new ConcurrentBag<JObject>();
        public ConcurrentBag<int> Synced = new ConcurrentBag<int>();
        int lastBuildingId;

        public int NextBuildingId() => Interlocked.Increment(ref lastBuildingId);
    }

    public static class ApiServer
    {
        /// <summary>Builds the API on the address given with --urls, with the data of data.json.</summary>
        public static WebApplication Create(string[] args, Action<string> print, out Store store)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            var app = builder.Build();
            store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            Map(app, store, print);
            return app;
        }

        static string Json(object value) => JsonConvert.SerializeObject(value);

        static IResult Text(string text) => Results.Text(text, "application/json");

        /// <summary>The signed-in user's email for a known, unexpired bearer token, else null.</summary>
        static string UserOf(HttpRequest request, Store store)
        {
            var header = request.Headers["Authorization"].ToString();
            var token = header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : "";
            return store.Tokens.TryGetValue(token, out var entry) && entry.expires > DateTime.UtcNow ? entry.user : null;
        }

        static void Map(WebApplication app, Store store, Action<string> print)
        {
            app.MapPost("/api/Account/Token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var user = store.Users.FirstOrDefault(u => string.Equals(u.email, form["username"], StringComparison.OrdinalIgnoreCase) && u.password == form["password"]);
                if (form["grant_type"] != "password" || user == null)
                    return Results.Json(new Dictionary<string, string> { { "error", "invalid_grant" }, { "error_description", "The user name or password is incorrect." } }, statusCode: 400);
                var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
                var issued = DateTime.UtcNow;
                var expires = issued.AddDays(14);
                store.Tokens[token] = (user.email, expires);
                return Text(Json(new Dictionary<string, object>
                {
                    { "access_token", token }, { "token_type", "bearer" }, { "expires_in", (int)(expires - issued).TotalSeconds },
                    { "userName", user.email }, { "role", user.role }, { ".issued", issued.ToString("R") }, { ".expires", expires.ToString("R") }
                }));
            });

            app.MapPost("/api/Account/CreateUser", async (HttpRequest request) =>
            {
                var user = JsonConvert.DeserializeObject<User>(await new StreamReader(request.Body).ReadToEndAsync());
                lock (store.Users)
                {
                    if (store.Users.Any(u => string.Equals(u.email, user.email, StringComparison.OrdinalIgnoreCase)))
                        return Text(Json("ALREADY_TAKEN"));
                    store.Users.Add(user);
                }
                print("STORED user " + user.email + " (" + user.role + ")");
                return Text(Json("Success"));
            });

            app.MapPost("/api/Account/ForgotPassword", async (HttpRequest request) =>
            {
                var email = (string)JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync())["Email"];
                return Text(Json(store.Users.Any(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase)) ? "Mail_Sent" : "USER_NOT_FOUND"));
            });

            app.MapGet("/api/Account/GetAppVersion", () => Text(Json(store.Versions)));

            app.MapGet("/api/Project/GetProjectByUser", (HttpRequest request) =>
            {
                var user = UserOf(request, store);
                if (user == null)
                    return Results.Unauthorized();
                return Text(Json(store.Projects.Where(p => p.Users.Contains(user, StringComparer.OrdinalIgnoreCase))
                    .Select(p => new { p.Id, p.ProjectName, p.ClientName, p.Subject, p.Consultant })));
            });

            app.MapPost("/api/Account/SaveException", async (HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                var report = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                store.Exceptions.Add(report);
                print("STORED error report " + report["ErrorType"] + " from " + report["UserName"] + " on " + report["AppType"]);
                return Text(Json("Success"));
            });

            app.MapGet("/api/Building/GetBuildingsByProjectid/{id:int}", (int id, HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                return Text(Json(store.Buildings.Values.Where(b => (int?)b["ProjectId"] == id).OrderBy(b => (int)b["Id"])));
            });

            app.MapPost("/api/Building/SaveBuildingNew", async (HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                var building = JObject.Parse(form["model"]);
                building["Id"] = store.NextBuildingId();
                var files = KeepFiles(form, store);
                store.Buildings[(int)building["Id"]] = building;
                print("STORED building " + building["Id"] + " " + building["BuildingId"] + " of project " + building["ProjectId"] + " with " + files.Count + " files: " + string.Join(", ", files));
                return Text(Json(building));
            });

            app.MapPost("/api/Building/SaveBuildingNewImages", async (HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                var images = JArray.Parse(form["model"]).Cast<JObject>().ToList();
                if (images.Any(i => !int.TryParse((string)i["BuildingId"], out var id) || !store.Buildings.ContainsKey(id)))
                    return Results.NotFound();
                var files = KeepFiles(form, store);
                foreach (var image in images)
                    store.Images.Add(image);
                print("STORED " + images.Count + " images of building " + images[0]["BuildingId"] + ": " + string.Join(", ", files));
                return Text(Json("Success"));
            });

            app.MapPost("/api/Building/AddBuilding", async (HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                var building = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                building["Id"] = store.NextBuildingId();
                store.Buildings[(int)building["Id"]] = building;
                print("STORED building " + building["Id"] + " " + building["BuildingId"] + " of project " + building["ProjectId"]);
                return Text(Json(building));
            });

            app.MapGet("/api/Building/SyncBuildingById/{id:int}", (int id, HttpRequest request) =>
            {
                if (UserOf(request, store) == null)
                    return Results.Unauthorized();
                if (!store.Buildings.ContainsKey(id))
                    return Results.NotFound();
                store.Synced.Add(id);
                print("SYNCED building " + id + " with " + store.Images.Count(i => (string)i["BuildingId"] == id.ToString()) + " images");
                return Text(Json("Success"));
            });

            // The status server: a run-permission (licence) server, whose stand-in always refuses.
            app.MapGet("/api/values/GetStatus/{project}", (string project) => Results.StatusCode(403));
            app.MapPost("/api/values/SaveBuilding", () => Results.StatusCode(403));
        }

        static List<string> KeepFiles(IFormCollection form, Store store)
        {
            var names = new List<string>();
            foreach (var file in form.Files.Where(f => f.Name == "file"))
            {
                using (var memory = new MemoryStream())
                {
                    file.CopyTo(memory);
                    store.Files[file.FileName] = memory.ToArray();
                }
                names.Add(file.FileName + " (" + file.Length + " bytes)");
            }
            return names;
        }
    }
}
