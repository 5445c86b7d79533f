using System;

namespace dalveRa.Common
{
    /// <summary>
    /// What a verified licence grants: its expiry date and the keys the licence server issued it
    /// for.
    /// </summary>
    public class ActivationResult
    {
        public DateTime ExpiryDate { get; set; }
        public string AuthorizationKey { get; set; }
        public int SalesUserID { get; set; }
    }
}
