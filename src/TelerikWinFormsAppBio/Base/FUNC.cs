/*
 * Static helpers that turn a value that may be DBNull.Value into a plain .NET value, falling back
 * to a default. The defaults are "", 0, false or the current time. Each helper checks for DBNull
 * first and otherwise passes the value to ToString or the matching Convert method.
 */
using System;
using System.Data.SqlClient;

namespace TelerikWinFormsAppBio.Base
{
    class FUNC
    {
        public static string strDBNull(object temp)
        {
            // A plain null is not DBNull.Value, so it reaches temp.ToString() and throws
            // NullReferenceException.
            return DBNull.Value == temp ? "" : temp.ToString();
        }

        public static int intDBNull(object temp)
        {
            // Unlike the other helpers, this one also maps null and empty text to 0. For example,
            // "" gives 0, "12" gives 12, and "abc" throws FormatException.
            return DBNull.Value == temp ? 0 : (temp == null || temp.ToString().Length == 0 ? 0 : Convert.ToInt32(temp));
        }

        public static long LongDBNull(object temp)
        {
            return DBNull.Value == temp ? 0 : Convert.ToInt64(temp);
        }

        public static decimal decDBNull(object temp)
        {
            return DBNull.Value == temp ? 0 : Convert.ToDecimal(temp);
        }

        public static bool boolDBNull(object temp)
        {
            return DBNull.Value == temp ? false : Convert.ToBoolean(temp);
        }

        public static DateTime dtDBNull(object temp)
        {
            try
            {
                // DBNull and any unconvertible value both return the current time, so a caller
                // cannot tell a missing value from a real "now".
                return DBNull.Value == temp ? DateTime.Now : Convert.ToDateTime(temp);
            }
            catch
            {
                return DateTime.Now;
            }
        }
 
    }
}
