namespace dalveRa.Entities
{
    /// <summary>
    /// One row of the Device table in dalveRa.sqlite.
    /// </summary>
    public class Device
    {
        public long DeviceID { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string ModelNo { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public string SerialNo { get; set; }
    }
}
