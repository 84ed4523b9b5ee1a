/*
 * License record with a Signature byte array. GetEncoded concatenates the fields into one byte
 * sequence in a fixed order, with no separators or length prefixes.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Velocity.Shared.Models
{
    public class VelocityLicenseInfo
    {
        public string Product { get; set; }
        public string LicenseType { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int Count { get; set; }
        public string DateIssued { get; set; }
        public Guid Identifier { get; set; }

        /// <summary>
        /// Only the DateIssued string is serialized; this property parses it, and its setter writes
        /// the form yyyy-MM-dd.
        /// </summary>
        [JsonIgnore]
        public DateTime DateIssuedAsDateTime
        {
            get { return DateTime.Parse(DateIssued); }
            set { DateIssued = value.ToString("yyyy'-'MM'-'dd"); }
        }

        public byte[] Signature { get; set; }

        /// <summary>
        /// The byte order is product, license type, name, email, Count as 4 bytes from BitConverter
        /// in machine byte order, the date string, then the Guid's 16 bytes. Reordering changes the
        /// output. A null string field makes Encoding.GetBytes throw ArgumentNullException.
        /// </summary>
        public byte[] GetEncoded()
        {
            var productBytes = Encoding.UTF8.GetBytes(Product);
            var licenseTypeBytes = Encoding.UTF8.GetBytes(LicenseType);
            var nameBytes = Encoding.UTF8.GetBytes(Name);
            var emailBytes = Encoding.UTF8.GetBytes(Email);
            var countBytes = BitConverter.GetBytes(Count);
            var dateIssuedBytes = Encoding.UTF8.GetBytes(DateIssued);
            var identifierBytes = Identifier.ToByteArray();
            return MergeByteArrays(productBytes, licenseTypeBytes, nameBytes, emailBytes, countBytes, dateIssuedBytes,
                identifierBytes);
        }

        /// <summary>
        /// The total length is summed first, then each array is copied at a running offset. For
        /// example, arrays of 2 and 3 bytes give 5 bytes, with the second copied at offset 2.
        /// </summary>
        public byte[] MergeByteArrays(params byte[][] byteArrays)
        {
            var bytes = new byte[byteArrays.Sum(a => a.Length)];
            var index = 0;
            for (var i = 0; i < byteArrays.Length; i++)
            {
                Buffer.BlockCopy(byteArrays[i], 0, bytes, index, byteArrays[i].Length);
                index += byteArrays[i].Length;
            }
            return bytes;
        }
    }
}
