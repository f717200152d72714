using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Views;
using SkiaSharp;
using Xamarin.Forms;
using FENRATRA.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENRATRA.Tests
{
    /// <summary>
    /// One test's phone: a fresh database, the app's shared state as at a start, and the stand-in
    /// API (started once, in-process, on a loopback port) that the app is pointed at.
    /// </summary>
    public sealed class AppSession
    {
        static readonly Lazy<Api.Store> api = new Lazy<Api.Store>(StartApi);
        static readonly List<string> apiLines = new List<string>();
        readonly StringWriter output = new StringWriter();

        public AppSession()
        {
            _ = api.Value;
            DataFolder = Directory.CreateTempSubdirectory("fenratra-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            // The phone's storage, where the app keeps its photos, signatures and error log.
            if (Directory.Exists(Storage))
                Directory.Delete(Storage, true);
            Common.token = null;
            Common.TokenExpireDate = null;
            Common.crackImageModels = new List<Models.CrackImageModel>();
            Common.Signature_Path1 = "";
            Common.Signature_Path2 = "";
            ServerDetailService.ShowVersionError = false;
            Utils.IsSyncInProgress = false;
            Phone = new Phone.Phone(output);
        }

        public const string Storage = "/storage/emulated/0/FENRATRA";

        public static Api.Store Api => api.Value;

        public string DataFolder { get; }

        public Phone.Phone Phone { get; }

        /// <summary>Shows the buildings of a project, as choosing it past the start's checks does.</summary>
        public void OpenBuildings(int projectId = 1)
        {
            Phone.Open(() => new App { MainPage = new NavigationPage(new BuildingPage(new ProjectModel { Id = projectId, ProjectName = "Metro Line 3" })) });
        }

        /// <summary>A picture for the phone's camera: a light grey JPEG, 1200 x 1200 unless told.</summary>
        public string Picture(int size = 1200)
        {
            var path = Path.Combine(DataFolder, "crack" + size + ".jpg");
            using (var bitmap = new SKBitmap(size, size))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.LightGray);
                File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
            return path;
        }

        /// <summary>Runs the commands and returns what the phone printed for them.</summary>
        public string Run(params string[] commands)
        {
            var from = output.GetStringBuilder().Length;
            foreach (var command in commands)
                Phone.Run(command);
            return output.ToString().Substring(from);
        }

        /// <summary>Runs the action with one of the app's server addresses (ServerDetailService) set to path.</summary>
        public static void WithServerPath(string name, string path, Action action)
        {
            var field = typeof(ServerDetailService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            var old = field.GetValue(null);
            field.SetValue(null, path);
            try
            {
                action();
            }
            finally
            {
                field.SetValue(null, old);
            }
        }

        /// <summary>What the API printed while the action ran.</summary>
        public static string ApiPrinted(Action action)
        {
            int from;
            lock (apiLines)
                from = apiLines.Count;
            action();
            lock (apiLines)
                return string.Join("\n", apiLines.Skip(from));
        }

        static Api.Store StartApi()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var app = global::Api.ApiServer.Create(new[] { "--urls", url }, line => { lock (apiLines) apiLines.Add(line); }, out var store);
            app.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("FENRATRA_API_URL", url);
            Environment.SetEnvironmentVariable("FENRATRA_STATUS_URL", url);
            return store;
        }
    }
}
