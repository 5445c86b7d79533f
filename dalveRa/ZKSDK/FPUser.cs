/*
 * Holds a fingerprint user's ID, name, password, privilege and enabled state; the constructor
 * starts an empty template list ready for adding.
 */
using System.Collections.Generic;

namespace dalveRa.ZKSDK
{
    public class FPUser
    {
        public FPUser()
        {
            Templates = new List<FPTemplate>();
        }

        public int UserID { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public int Privilege { get; set; }
        public bool Enabled { get; set; }
        public List<FPTemplate> Templates { get; set; }
    }
}
