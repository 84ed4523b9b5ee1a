using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.ViewModels
{
    public class AboutViewModel : IViewModel
    {
        private readonly ILicenseSource _licenseSource;

        public AboutViewModel(ILicenseSource licenseSource)
        {
            _licenseSource = licenseSource;
        }

        public void Initialize()
        {
            // System Info
            var ti = typeof (AboutViewModel).GetTypeInfo();
            Version v = ti.Assembly.GetName().Version;
            var nov = new Version(v.Major, v.Minor, v.Build);
            var config = ti.Assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute)).FirstOrDefault() as AssemblyConfigurationAttribute;
            // A Release build adds nothing, and any other configuration is appended in
            // parentheses, e.g. " (Debug)". When the attribute is missing, " (Unknown)" is
            // appended.
            var buildConfig = config == null ? " (Unknown)" : config.Configuration == "Release" ? "" : " (" + config.Configuration + ")";
            Version = "Velocity " + nov + buildConfig;

            var copyright = ti.Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute)).FirstOrDefault() as AssemblyCopyrightAttribute;
            CopyrightNotice = copyright != null ? copyright.Copyright : string.Format("Copyright © {0} Brinedex Software LLC. All Rights Reserved.", DateTime.Now.Year);

            // License info
            var license = Task.Run(() => _licenseSource.GetLicenseAsync()).Result;
            // Trial text is shown when there is no license or when the source's GetData check does
            // not return the value tested here.
            if (license == null || _licenseSource.GetData(111) != 67)
            {
                Licensed = "TRIAL - NO LICENSE";
                Licensee = "If you find Velocity useful, please consider buying a license.";
                LicenseType = "";
            }
            else
            {
                if (license.LicenseType == "Personal")
                {
                    Licensed = "Licensed To:";
                    Licensee = license.Name;
                    LicenseType = "Personal License";
                }
                else
                {
                    Licensed = "Licensed To:";
                    Licensee = license.Name;
                    // Any license type other than Personal is shown as a business license with its
                    // seat count, pluralised only above one, e.g. Count 1 gives "1 user" and Count
                    // 5 gives "5 users".
                    LicenseType = "Business License - " + license.Count + " user" + (license.Count > 1 ? "s" : "");
                }
            }
        }

        public string Version { get; private set; }
        public string CopyrightNotice { get; private set; }

        public string Licensed { get; private set; }
        public string Licensee { get; private set; }
        public string LicenseType { get; private set; }
    }
}
