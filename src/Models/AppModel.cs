/*
 * Holds a list of app entries, each a name paired with a link string.
 */
using System.Collections.Generic;

namespace FENRATRA.Models
{
    public class AppModel
    {
        public List<AppClass> App { get; set; }
    }

    public class AppClass
    {
        public string appName { get; set; }
        public string appLink { get; set; }
    }
}
