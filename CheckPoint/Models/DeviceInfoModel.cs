/*
 * Process-wide location and host text; both coordinates read "0" until something sets them.
 */
namespace CheckPoint.Models
{
    public static class DeviceInfoModel
    {
        public static string Latitude { get; set; } = "0";
        public static string Longitude { get; set; } = "0";
        public static string Host { get; set; }
    }
}
