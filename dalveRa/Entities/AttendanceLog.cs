using System;

namespace dalveRa.Entities
{
    /// <summary>
    /// One attendance record read from a device's USB .dat export.
    /// </summary>
    public class AttendanceLog
    {
        public int DeviceID { get; set; }
        public int EnrollmentNo { get; set; }
        public int VerifyMode { get; set; }
        public int InOutMode { get; set; }
        public DateTime AttDateTime { get; set; }
    }
}
