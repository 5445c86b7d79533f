/*
 * Holds one attendance record from a device, with its date and time kept as text and as DateTime.
 */
using System;

public class Attendance
{
    public int DeviceId;
    public int EnrollNumber;
    public int VerifyMode;
    public int InOutMode;
    public string SignInDate;
    public string SignInTime;
    public DateTime SignInDateTime;
    public string IpAddress;
    public int BranchId;
    
}
