/*
 * JSON shapes for the login and license endpoints; LicenseResponse is also kept in the plug-in
 * settings as JSON by SetLicenseInfo and read back by GetLicenseInfo.
 */
using System;

namespace GarroVan.Views
{
    public class LoginRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
    }

    public class LoginResponse
    {
        public string Jwt { get; set; }
        public string Error { get; set; }
    }

    public class LicenseResponse
    {
        public bool Valid { get; set; }
        public DateTime ExpiryDate { get; set; }
        public LoadStationLicenseType LicenseType { get; set; }
        public string Error { get; set; }
    }
}
