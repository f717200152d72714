/*
 * Holds the email address for a password reset request.
 */
namespace FENRATRA.ViewModels
{
    public class ForgotPasswordViewModel
    {
        public string Email { get; set; }
    }
}
