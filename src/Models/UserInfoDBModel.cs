/*
 * SQLite row of a user's profile keyed by Id. sqlite-net names each column after its property, so
 * renaming FisrtName changes the stored column.
 */
using SQLite;

namespace FENRATRA.Models
{
    public class UserInfoDBModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FisrtName { get; set; }
        public string LastName { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string UserId { get; set; }
    }
}
