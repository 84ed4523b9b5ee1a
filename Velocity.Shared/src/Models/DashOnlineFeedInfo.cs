/*
 * Reads a docset feed's XML into a name, a version, an optional checksum, download URLs and other
 * version names. It hands the name and version to DashFeedService to derive the API and docset
 * version strings.
 */
using System.Xml.Linq;
using Velocity.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velocity.Shared.Models
{
	public class DashOnlineFeedInfo
	{
		public DashOnlineFeedInfo(string name, XDocument doc)
		{
			this.Name = name;
			// The version element is required, while sha1 is optional and left null when absent.
			this.Version = doc.Root.Element("version").Value;
			this.Sha1 = doc.Root.Element("sha1")?.Value;
			this.Urls = doc.Root.Elements("url").Select(a => new Uri(a.Value)).ToList();
			var versions = doc.Root.Element("other-versions");
			// A missing other-versions element gives an empty list instead of null, and each
			// listed version must have a name child.
			this.AllVersions = versions?.Elements("version").Select(e => e.Element("name").Value).ToList() ?? new List<string>();
		}

		public string Name { get; private set; }
		public string Version { get; private set; }
		public string Sha1 { get; private set; }
		public List<Uri> Urls { get; private set; }
		public List<string> AllVersions { get; private set; }

		public string GetApiVersion()
		{
			return DashFeedService.GetApiVersion(this.Name, this.Version);
		}

		public string GetDocsetVersion()
		{
			return DashFeedService.GetDocsetVersion(this.Version);
		}
	}
}
