using System.Collections.Generic;

namespace dalveRa.Core.HikVision
{
    public class Response
    {
        public bool Status { get; set; }

        public string Message { get; set; }
    }

    public class AttendanceResponse
    {
        public bool Status { get; set; }

        public List<attendanceLog> attendancelog { get; set; }
    }

    // One punch: the device's employee number and the device's clock time ("yyyy-MM-dd HH:mm:ss").
    public class attendanceLog
    {
        public string UserId { get; set; }

        public string Time { get; set; }
    }
}
