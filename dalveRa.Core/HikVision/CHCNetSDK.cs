namespace dalveRa.Core.HikVision
{
    // The error of the client's last ISAPI request: 0 = none, the HTTP status the device answered
    // with, or NetworkFailConnect when the device could not be reached.
    public static class CHCNetSDK
    {
        internal const uint NetworkFailConnect = 7;

        private static uint lastError;

        public static uint NET_DVR_GetLastError()
        {
            return lastError;
        }

        internal static void SetLastError(uint error)
        {
            lastError = error;
        }
    }
}
