/*
 * Holds static state shared across services and pages. The bearer token and its expiry string are
 * cleared on a 401. AppVersion is compared by GetAppVersion and sent in exception reports.
 */
using FENRATRA.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FENRATRA.Services
{
    public static class Common
    {
        public static string token;
        public static string TokenExpireDate;
        public static string NumberOfNotifications
        {
            get;
            set;
        }
        public static Boolean IsAlreadyProcessing = false;
        public static Boolean StartSync = false;
        public static List<CrackImageModel> crackImageModels = new List<CrackImageModel> { };
        public static string Signature_Path1 = "";
        public static string Signature_Path2 = "";
        public static string AppVersion = "v1.0.2";
    }

}
