using System.Text;

namespace dalveRa.Core.ZKUDisk
{
    /// <summary>
    /// Reads the attendance log that a ZK device exports to a USB disk (attlog.dat): one text line
    /// per punch, tab-separated: user id, "yyyy-MM-dd HH:mm:ss", device id, verify mode, in/out mode,
    /// work code. Fields missing from a line leave the matching value as it was.
    /// </summary>
    public class UDisk
    {
        public void GetAttLogFromDat(byte[] line, int length, ref string userId, ref string verifyTime, ref string deviceId, ref string inOutMode, ref string verifyMode, ref string datetime)
        {
            string[] fields = Encoding.ASCII.GetString(line, 0, length).Trim('\r', '\n').Split('\t');
            if (fields.Length > 0) userId = fields[0].Trim();
            if (fields.Length > 1) verifyTime = datetime = fields[1].Trim();
            if (fields.Length > 2) deviceId = fields[2].Trim();
            if (fields.Length > 3) verifyMode = fields[3].Trim();
            if (fields.Length > 4) inOutMode = fields[4].Trim();
        }
    }
}
