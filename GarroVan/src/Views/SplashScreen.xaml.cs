/*
 * Login screen that checks a stored token with the license server before handing control back
 * through the loginSuccess callback. On load, a stored token is sent to the validate endpoint: a
 * valid license is saved and the callback runs, and anything else deletes the token and shows the
 * login fields. A login posts email, password and a hardware-based device id, stores the returned
 * token and email, and then runs the same validation again, so the callback fires only after a
 * valid license.
 */
namespace GarroVan.Views
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using DeviceId;
    using Newtonsoft.Json;

    public partial class SplashScreen : UserControl
    {
        /// <summary>
        /// Base address ending in a slash; the endpoint paths are appended to it.
        /// </summary>
        private readonly string apiUrl = "https://portal.example/";
        private readonly Action loginSuccess;

        public SplashScreen(Action loginSuccess)
        {
            this.InitializeComponent();
            this.Loaded += this.SplashScreen_Loaded;
            this.loginSuccess = loginSuccess;
        }

        private async void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            await this.ValidateLicense();
        }

        /// <summary>
        /// The progress area stays up while a token is checked; the login fields are shown and
        /// enabled only after a failed check or when no token is stored.
        /// </summary>
        private async Task ValidateLicense()
        {
            var jwt = LoadStationRhinoPlugIn.Instance.GetJwt();
            if (!string.IsNullOrWhiteSpace(jwt))
            {
                this.lblProgress.Content = "Validating license...";
                if (await this.MakeValidateRequest(jwt))
                    this.loginSuccess();
                else
                {
                    // A rejected or unverifiable token is deleted, so the next start asks for a
                    // login instead of trying it again.
                    LoadStationRhinoPlugIn.Instance.DeleteJwt();
                    this.lblProgress.Visibility = Visibility.Hidden;
                    this.loginControls.Visibility = Visibility.Visible;
                    this.SetControlsEnableState(true);
                    this.grdProgress.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.grdProgress.Visibility = Visibility.Hidden;
                this.SetControlsEnableState(true);
                this.loginControls.Visibility = Visibility.Visible;
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            await this.Login();
        }

        private async Task Login()
        {
            var loginRequest = new LoginRequest
            {
                Email = this.txtUsername.ContentText,
                Password = this.txtPassword.Password,
                DeviceId = new DeviceIdBuilder()
                    .OnWindows(windows => windows.AddProcessorId()
                        .AddMotherboardSerialNumber()
                        .AddSystemDriveSerialNumber())
                    .ToString()
            };
            await this.MakeLoginRequest(loginRequest);
        }

        private async Task MakeLoginRequest(LoginRequest request)
        {
            using (var httpClient = new HttpClient())
            {
                var jsonRequest = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(this.apiUrl + "api/auth/login", jsonRequest);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<LoginResponse>(contents);
                    if (result != null && !string.IsNullOrEmpty(result.Jwt))
                    {
                        // The email is stored lower-cased; validation then runs on the new token,
                        // and only a valid license leads on to loginSuccess.
                        LoadStationRhinoPlugIn.Instance.SetEmail(request.Email.ToLowerInvariant());
                        LoadStationRhinoPlugIn.Instance.SetJwt(result.Jwt);
                        await this.ValidateLicense();
                    }
                    else
                        MessageBox.Show(result.Error);
                }
                else
                {
                    MessageBox.Show("Login failed.");
                }
            }
        }

        /// <summary>
        /// Returns true only for a successful response whose body says the license is valid, and
        /// saves that response as license info. A negative answer removes stored license info, and
        /// any exception, such as a network failure, is reported and returns false.
        /// </summary>
        private async Task<bool> MakeValidateRequest(string jwt)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {jwt}");
                    var response = await httpClient.GetAsync(this.apiUrl + "api/auth/validate");
                    if (response.IsSuccessStatusCode)
                    {
                        var contents = await response.Content.ReadAsStringAsync();
                        var result = JsonConvert.DeserializeObject<LicenseResponse>(contents);
                        if (result != null && result.Valid)
                        {
                            LoadStationRhinoPlugIn.Instance.SetLicenseInfo(result);
                            return true;
                        }
                        else
                        {
                            LoadStationRhinoPlugIn.Instance.DeleteLicenseInfo();
                            MessageBox.Show(result.Error);
                        }
                    }
                    else
                        MessageBox.Show("License validation failed. Please check your internet connection.");
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("License validation failed. Please check your internet connection.");
                return false;
            }
        }

        /// <summary>
        /// The login button and both input fields are always enabled or disabled together.
        /// </summary>
        private void SetControlsEnableState(bool state)
        {
            this.btnLogin.IsEnabled = state;
            this.txtPassword.IsEnabled = state;
            this.txtUsername.IsEnabled = state;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets Windows open the sign-up page in the default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://portal.example/sign-up") { UseShellExecute = true });
        }
    }
}
