/*
 * Holds a list of App entries, each with a name string and a link string.
 */
using System.Collections.Generic;

namespace FENRATRA.Models
{
    public class BaseUrlModel
    {
        public List<App> App { get; set; }
    }

    public class App
    {
        public string appName { get; set; }
        public string appLink { get; set; }
    }
}
