/*
 * Plain holder for a sign-in's username, password and first-time flag.
 */
namespace dalveRa.Core
{
    public class SignIn
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string IsFirst { get; set; }
    }
}
