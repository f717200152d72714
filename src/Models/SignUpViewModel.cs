/*
 * Sign-up form data: the new account's names, email, password and role.
 */
namespace FENRATRA.Models
{
    public class SignUpViewModel
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string role { get; set; }
    }
}
