/*
 * Stored sign-in record. App reuses its token at launch, and LoginPage refills its form from it
 * only when RememberMe is true.
 */
using SQLite;

namespace FENRATRA.Models
{
    public class CredentialModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string token { get; set; }
        public string expirydate { get; set; }
        public string Role { get; set; }
        public bool RememberMe { get; set; }
    }
}
