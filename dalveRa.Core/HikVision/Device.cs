namespace dalveRa.Core.HikVision
{
    // A Hikvision attendance terminal ("hikvision att"): log-in is the ISAPI user check.
    public class Device
    {
        public Response Login(string strDeviceIP, string strUsername, string strPassword, string strHttpPort)
        {
            var deviceInfo = new DeviceInfo();
            deviceInfo.strDeviceIP = strDeviceIP;
            deviceInfo.strUsername = strUsername;
            deviceInfo.strPassword = strPassword;
            deviceInfo.strHttpPort = strHttpPort;
            deviceInfo.strDeviceNickName = strDeviceIP;
            return dalveRa.Core.Security.Login(deviceInfo);
        }
    }
}
