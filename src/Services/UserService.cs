/*
 * Declares a service class that has no members.
 */
namespace FENRATRA.Services
{
    public class UserService
    {
    }
}
