/*
 * Turns a JSON feed index into one UserContribDocsetMetadata per property of its "docsets" object.
 * ParseFromJson wraps each entry in successive anonymous objects, each adding one looked-up field,
 * then reads them back through nested a properties. Optional fields get defaults, while author
 * name, author link, version and archive are read without null checks.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Velocity.Shared.Dash
{
    public class UserContrib
    {
        public static UserContribDocsetMetadata[] ParseFromJson(string feedIndex)
        {
            // Each Select wraps the previous stage as a. Seven a steps therefore reach the first
            // stage (Property, Entry), six reach Name, five Author, four Aliases, three
            // SpecificVersions, two Icon and one Icon2X.
            return JObject.Parse(feedIndex)["docsets"]
                .Value<JObject>()
                .Properties()
                .Select(property => new { Property = property, Entry = property.Value })
                .Select(a => new { a, Name = a.Entry["name"] })
                .Select(a => new { a, Author = a.a.Entry["author"].Value<JObject>() })
                .Select(a => new { a, Aliases = a.a.a.Entry.Value<JObject>()["aliases"] })
                .Select(a => new { a, SpecificVersions = a.a.a.a.Entry.Value<JObject>()["specific_versions"] })
                .Select(a => new { a, Icon = a.a.a.a.a.Entry.Value<JObject>()["icon"] })
                .Select(a => new { a, Icon2X = a.a.a.a.a.a.Entry.Value<JObject>()["icon@2x"] })
                .Select(a =>
                {
                    return new UserContribDocsetMetadata
                    {
                        EntryKey = a.a.a.a.a.a.a.Property.Name,
                        Name = a.a.a.a.a.a.Name != null ? a.a.a.a.a.a.Name.Value<string>() : a.a.a.a.a.a.a.Property.Name,
                        Aliases = a.a.a.a.Aliases != null ? a.a.a.a.Aliases.Values<string>().ToArray() : new string[] { },
                        AuthorName = a.a.a.a.a.Author["name"].Value<string>(),
                        AuthorLink = a.a.a.a.a.Author["link"].Value<string>(),
                        Version = a.a.a.a.a.a.a.Entry["version"].Value<string>(),
                        ArchivePath = a.a.a.a.a.a.a.Entry["archive"].Value<string>(),
                        Versions = a.a.a.SpecificVersions != null
                            ? a.a.a.SpecificVersions.Values<JObject>()
                              .Select(specificVersion => new { specificVersion, version = specificVersion["version"] })
                              .Select(d => new { d, archive = d.specificVersion["archive"] })
                              .Where(e => e.d.version != null && e.archive != null)
                              .Select(g => new UserContribVersion { Version = g.d.version.Value<string>(), ArchivePath = g.archive.Value<string>() })
                              .ToArray()
                            : new UserContribVersion[] {},
                        Icon = a.a.Icon != null ? Convert.FromBase64String(a.a.Icon.Value<string>()) : null,
                        Icon2X = a.Icon2X != null ? Convert.FromBase64String(a.Icon2X.Value<string>()) : null
                    };
                }).ToArray();
        }
    }

    public class UserContribDocsetMetadata
    {
        public string EntryKey { get; set; }
        public string Name { get; set; }
        public string[] Aliases { get; set; }
        public string AuthorName { get; set; }
        public string AuthorLink { get; set; }
        public string Version { get; set; }
        public string ArchivePath { get; set; }
        public UserContribVersion[] Versions { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon2X { get; set; }
    }
}
