using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using PCLStorage;
using Velocity.Shared;
using Velocity.Shared.DocsetData;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Xunit;

namespace Velocity.Tests
{
    public class SharedModelsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "velocity-tests-" + Guid.NewGuid().ToString("N"));

        public SharedModelsTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AvailableDocsetsWithSameVersionAreOneKey()
        {
            Func<string, AvailableDocset> make = docsetVersion => new AvailableDocset
            {
                Provider = "DashUserContrib", Identifier = "Lodash", ApiVersion = "4.17", DocsetVersion = docsetVersion,
                ProviderData = new object()
            };
            var activities = new Dictionary<AvailableDocset, string> { { make("1"), "installing" } };

            Assert.Equal("installing", activities[make("1")]);
            Assert.False(activities.ContainsKey(make("2")));
        }

        [Theory]
        [InlineData("4.2.1/1", "4.2.1", "1")]
        [InlineData("0.12", "0.12", "")]
        [InlineData("/2", "", "2")]
        public void FeedVersionSplitsAndRebuilds(string version, string apiVersion, string docsetVersion)
        {
            var docset = new AvailableDocset
            {
                ApiVersion = DashFeedService.GetApiVersion("NodeJS", version),
                DocsetVersion = DashFeedService.GetDocsetVersion(version)
            };

            Assert.Equal(apiVersion, docset.ApiVersion);
            Assert.Equal(docsetVersion, docset.DocsetVersion);
            Assert.Equal(version, docset.GetLegacyVersion());
        }

        [Fact]
        public void FeedInfoReadsVersionUrlsAndOtherVersions()
        {
            var info = new DashOnlineFeedInfo("NodeJS", XDocument.Parse(
                "<entry><version>4.2.1/1</version>" +
                "<url>http://london.kapeli.com/feeds/NodeJS.tgz</url><url>http://newyork.kapeli.com/feeds/NodeJS.tgz</url>" +
                "<other-versions><version><name>4.2.1</name></version><version><name>0.12</name></version></other-versions></entry>"));

            Assert.Equal("4.2.1/1", info.Version);
            Assert.Null(info.Sha1);
            Assert.Equal(new[] { "london.kapeli.com", "newyork.kapeli.com" }, info.Urls.Select(u => u.Host));
            Assert.Equal(new[] { "4.2.1", "0.12" }, info.AllVersions);
            Assert.Empty(new DashOnlineFeedInfo("X", XDocument.Parse("<entry><version>1</version></entry>")).AllVersions);
        }

        [Fact]
        public async Task NewLibraryHasDefaultProfileAndIsSaved()
        {
            var library = await new DocsetLibraryAccess(new TestFolderService(_dir)).GetLibraryAsync();

            Assert.Equal(1, library.Version);
            Assert.Equal("Default", library.Profiles.Single().Name);
            Assert.Contains("\"Version\": 1", File.ReadAllText(Path.Combine(_dir, "DocsetLibrary.json")));
        }

        [Fact]
        public async Task OldLibraryKeepsLastEntryPerFolderAndNewKeysFollowTheHighest()
        {
            File.WriteAllText(Path.Combine(_dir, "DocsetLibrary.json"), @"{
  ""Docsets"": [
    { ""Key"": 3, ""Source"": ""Dash"", ""Id"": ""NodeJS.xml"", ""InstallPath"": ""old/Dash/NodeJS.docset"" },
    { ""Key"": 5, ""Source"": ""Dash"", ""Id"": ""Python.xml"", ""InstallPath"": ""old/Dash/Python.docset"" },
    { ""Key"": 7, ""Source"": ""Dash"", ""Id"": ""NodeJS.xml"", ""InstallPath"": ""new/Dash/NodeJS.docset"" }
  ],
  ""Profiles"": [ { ""Name"": ""Default"", ""Entries"": [
    { ""Key"": 3, ""Enabled"": true }, { ""Key"": 5, ""Enabled"": false }, { ""Key"": 7, ""Enabled"": true } ] } ]
}");
            var access = new DocsetLibraryAccess(new TestFolderService(_dir));
            var library = await access.GetLibraryAsync();

            Assert.Equal(1, library.Version);
            Assert.Equal(new[] { 5, 7 }, library.Docsets.Select(d => d.Key));
            Assert.Equal(new[] { 5, 7 }, library.Profiles[0].Entries.Select(e => e.Key));
            Assert.False(library.Profiles[0].GetEntryByKey(5).Enabled);

            await access.UpdateLibraryAsync(l => l.AddDocset(new DocsetLibraryEntry { Source = "Import", Id = "X.docset.tgz" }));
            Assert.Equal(8, library.Docsets.Last().Key);
            Assert.Equal(8, library.Profiles[0].Entries.Last().Key);
            Assert.Contains("\"Version\": 1", File.ReadAllText(Path.Combine(_dir, "DocsetLibrary.json")));
        }

        [Fact]
        public void DocsetIndexListsTypesAndEntriesOfAType()
        {
            string dbPath = Path.Combine(_dir, "docSet.dsidx");
            using (var db = new DocsetDatabase(dbPath))
            {
                Assert.False(db.HasSearchIndex());
                db.Execute("create table searchIndex(id integer primary key, name text, type text, path text)");
                db.Execute("insert into searchIndex(name, type, path) values ('readFile','Method','fs.html#read'),('Buffer','Class','buffer.html'),('open','Method','fs.html#open')");
            }

            using (var db = new DocsetDatabase(dbPath, SQLite.Net.Interop.SQLiteOpenFlags.ReadOnly))
            {
                Assert.True(db.HasSearchIndex());
                Assert.Equal(new[] { "Class:1", "Method:2" }, db.GetEntryTypes().Select(t => t.EntryType + ":" + t.Count).OrderBy(s => s));
                Assert.Equal(new[] { "open fs.html#open", "readFile fs.html#read" }, db.GetEntries("Method").Select(e => e.Name + " " + e.Path));
            }
        }

        [Fact]
        public void AppleDocsetOfAPlatformFamilyListsItsGuidesAndSamples()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_dir, "Koala.docset", "Contents", "Resources")).Parent.Parent.FullName;
            File.WriteAllText(Path.Combine(folder, "Contents", "Info.plist"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" +
                "<key>CFBundleIdentifier</key><string>com.example.koala.iOSLibrary</string><key>CFBundleName</key><string>Koala</string>" +
                "<key>DocSetPlatformFamily</key><string>iphoneos</string></dict></plist>");
            using (var db = new DocsetDatabase(Path.Combine(folder, "Contents", "Resources", "docSet.dsidx")))
            {
                db.Execute("create table ZAPILANGUAGE(Z_PK integer primary key, ZFULLNAME text)");
                db.Execute("create table Z_PRIMARYKEY(Z_ENT integer primary key, Z_NAME text)");
                db.Execute("insert into Z_PRIMARYKEY(Z_NAME) values ('NodeURL')");
                db.Execute("create table ZTOKENTYPE(Z_PK integer primary key, ZTYPENAME text)");
                db.Execute("create table ZTOKEN(Z_PK integer primary key, ZTOKENNAME text, ZTOKENTYPE integer, ZLANGUAGE integer)");
                db.Execute("create table ZNODE(Z_PK integer primary key, ZKNAME text, ZKDOCUMENTTYPE integer, ZKNODETYPE integer)");
                db.Execute("insert into ZNODE(Z_PK, ZKNAME, ZKDOCUMENTTYPE, ZKNODETYPE) values (1, 'Getting Started', 0, 2), (2, 'Sample App', 1, 2)");
                db.Execute("create table ZNODEURL(Z_PK integer primary key, ZNODE integer, ZPATH text)");
                db.Execute("insert into ZNODEURL(ZNODE, ZPATH) values (1, 'guides/start.html'), (2, 'samples/app.html')");
            }

            var docset = new DocsetFactory(new Velocity.Shared.WinDesktop.PListProvider()).CreateDocset(new DocsetLibraryEntry { Source = "Import", Id = "Koala.docset.tgz", InstallPath = folder });

            Assert.Equal(new[] { "Guide", "Sample" }, docset.EntryTypes.Select(t => t.EntryType).OrderBy(s => s));
            Assert.Equal(new[] { "Getting Started guides/start.html", "Sample App samples/app.html" },
                docset.EntryTypes.SelectMany(docset.GetEntriesForType).Select(e => e.Name + " " + e.Path).OrderBy(s => s));
        }

        [Fact]
        public async Task ResourcesWrittenToDocsetAreFoundAndReadBack()
        {
            var strategy = new SQLiteResourceFileStrategy();
            using (var writer = await strategy.CreateAsync(_dir))
            {
                writer.AddResource("Documents/index.html", s => s.Write(new byte[] { 1, 2, 3 }, 0, 3));
            }

            using (var reader = await strategy.OpenAsync(_dir))
            {
                Assert.Equal("INDEX.html", reader.FindFirstMatch(new[] { "missing.html", "INDEX.html" }));
                Assert.Null(reader.GetResourceReader("Documents/missing.html"));
                var content = new MemoryStream();
                reader.GetResourceReader("Documents/index.html")(content);
                Assert.Equal(new byte[] { 1, 2, 3 }, content.ToArray());
            }

            string emptyDocset = Directory.CreateDirectory(Path.Combine(_dir, "Empty.docset")).FullName;
            await Assert.ThrowsAsync<IOException>(() => strategy.OpenAsync(emptyDocset));
        }

        private class TestFolderService : IFolderService
        {
            private readonly string _path;

            public TestFolderService(string path)
            {
                _path = path;
            }

            public IFolder GetFolder(FolderId folderId) => new FileSystemFolder(_path, canDelete: true);
            public Task<IFile> GetFileFromPathAsync(string path) => throw new NotSupportedException();
            public Task<IFolder> GetFolderFromPathAsync(string path) => throw new NotSupportedException();
            public Task<IFolder> GetOrCreateFolderFromPathAsync(string path) => throw new NotSupportedException();
            public Task<bool> IsFolderEmptyAsync(string path) => throw new NotSupportedException();
            public Task DeleteFolderAsync(string path) => throw new NotSupportedException();
        }
    }
}
