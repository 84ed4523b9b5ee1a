using Autofac;
using PCLStorage;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.IO;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
    /// <summary>
    /// Verifies the licence file's signature and caches the first licence that passes; failures are
    /// not cached, so each later call tries again.
    /// </summary>
    public class LicenseLoader : IStartable, ILicenseSource
    {
        readonly IFolderService _folderService;
        readonly IStartupLogoCache _logoCache;
        byte[] _cacheData;
        VelocityLicenseInfo _licenseInfo;

        public LicenseLoader(IFolderService folderService, IStartupLogoCache logoCache)
        {
            _folderService = folderService;
            _logoCache = logoCache;
        }

        /// <summary>
        /// Runs at container startup so the licence is loaded early; async void means an exception
        /// escaping here cannot be observed by the caller.
        /// </summary>
        public async void Start()
        {
            await GetLicenseAsync().ConfigureAwait(false);
        }

        public async Task<VelocityLicenseInfo> GetLicenseAsync()
        {
            // Only a verified licence is cached, so a missing or bad file is re-read on every
            // call.
            if (_licenseInfo != null)
            {
                return _licenseInfo;
            }

            var licenseFolder = _folderService.GetFolder(FolderId.Home);
            var licenseName = Path.Combine(licenseFolder.Path, "license.velocity-license");

            if (!File.Exists(licenseName))
            {
                return null;
            }

            try
            {
                // The key blob is held in a field because GetData reads it back by offset.
                _cacheData = await _logoCache.CacheDataAsync;

                var s = File.ReadAllText(licenseName);
                VelocityLicenseInfo licenseInfo = JsonConvert.DeserializeObject<VelocityLicenseInfo>(s);

                var csp = new RSACryptoServiceProvider();
                csp.ImportCspBlob(_cacheData);
                // The signature covers the encoded licence fields, not the raw JSON text, and is
                // checked with SHA-1.
                var verified = csp.VerifyData(licenseInfo.GetEncoded(), new SHA1CryptoServiceProvider(), licenseInfo.Signature);

                if (!verified)
                {
                    // After a failed check the key bytes are zeroed, so GetData returns 0 for
                    // every offset until a later call reloads them.
                    Array.Clear(_cacheData, 0, _cacheData.Length);
                    return null;
                }

                _licenseInfo = licenseInfo;
                return _licenseInfo;
            }
            catch 
            {
                // Any read, parse or key-import error counts as no licence.
                return null;
            }
        }

        /// <summary>
        /// Throws if called before GetLicenseAsync has loaded the key blob or if offset is out of
        /// range.
        /// </summary>
        public int GetData(int offset)
        {
            return _cacheData[offset];
        }

        /// <summary>
        /// Checks an arbitrary licence file without caching it or touching the stored key bytes.
        /// </summary>
        public async Task<bool> VerifyLicense(string fileName)
        {
            try
            {
                var data = await _logoCache.CacheDataAsync;

                var s = File.ReadAllText(fileName);
                VelocityLicenseInfo licenseInfo = JsonConvert.DeserializeObject<VelocityLicenseInfo>(s);

                var csp = new RSACryptoServiceProvider();
                csp.ImportCspBlob(data);
                return csp.VerifyData(licenseInfo.GetEncoded(), new SHA1CryptoServiceProvider(), licenseInfo.Signature);
            }
            catch
            {
                return false;
            }

        }
    }
}
