namespace dalveRa.Core.HikVision
{
    // A Hikvision device as the client reaches it over ISAPI (HTTP).
    public class DeviceInfo
    {
        public string strUsername = string.Empty;
        public string strPassword = string.Empty;
        public string strDeviceIP = string.Empty;
        public string strHttpPort = "80";
        public string strDeviceNickName = string.Empty;
        public bool bIsLogin;
    }
}
