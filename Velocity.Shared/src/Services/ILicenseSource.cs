/*
 * Reads license info and an integer at an offset, and verifies a license file by name.
 */
using System.Threading.Tasks;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface ILicenseSource
    {
        Task<VelocityLicenseInfo> GetLicenseAsync();
        int GetData(int offset);
        Task<bool> VerifyLicense(string fileName);
    }
}
