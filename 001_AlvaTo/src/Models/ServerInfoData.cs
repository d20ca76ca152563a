/*
 * Holds code, data, message and version strings together with a LockerInfo value, all as settable
 * properties.
 */
namespace AlvaTo.Models
{
    public class ServerInfoData
    {
        public string Code { get; set; }
        public string Data { get; set; }
        public string Message { get; set; }
        public string Version { get; set; }
        public LockerInfo LockerInfo { get; set; }
        public string P { get; set; }

    }
}
