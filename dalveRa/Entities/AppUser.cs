namespace dalveRa.Entities
{
    /// <summary>
    /// The signed-in user, with the licence keys Program adds after login.
    /// </summary>
    public class AppUser
    {
        public string UserName { get; set; }
        public string ActivationKey { get; set; }
        public string AuthorizationKey { get; set; }
        public int SalesUserID { get; set; }
    }
}
