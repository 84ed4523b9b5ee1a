/*
 * User settings serialized with Json.NET; AutoUpdateDocsets starts true from the constructor.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Velocity.Shared.Services;

namespace Velocity.Shared.Models
{
    public class Settings : IReadOnlySettings
    {
        public Settings()
        {
		    AutoUpdateDocsets = true;
        }

        /// <summary>
        /// IgnoreAndPopulate leaves false out when writing and fills it in when the value is
        /// missing on read.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool DevMode { get; set; }

        [DefaultValue(true)]
        public bool AutoUpdateDocsets { get; set; }
    }
}
