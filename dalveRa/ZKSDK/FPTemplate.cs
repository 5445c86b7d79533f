/*
 * Holds one fingerprint template with its index, length and flag.
 */
namespace dalveRa.ZKSDK
{
    public class FPTemplate
    {
        public int FPIndex { get; set; }
        public string Template { get; set; }
        public int TplLength { get; set; }
        public int Flag { get; set; }
    }

}
