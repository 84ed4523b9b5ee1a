using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared;
using Velocity.Shared.DocsetData;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Velocity.Shared.WinDesktop.Services;
using Xunit;

namespace Velocity.Tests
{
    public class WinDesktopTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-windesktop-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The search index may still be written in the background for a moment.
            for (int i = 0; ; i++)
                try { Directory.Delete(_root, true); break; }
                catch (IOException) when (i < 50) { Thread.Sleep(100); }
        }

        // ---- ExtractService: a .docset.tgz as the installers hand it over ----

        [Fact]
        public async Task Extract_WritesFilesRoutesNestedResourcesToTheDbAndSkipsMacFiles()
        {
            var longName = "Documents/" + new string('p', 120) + ".html";
            var archive = Tgz(tar =>
            {
                Entry(tar, "._Foo.docset", '0', "mac");
                Entry(tar, "Foo.docset/", '5');
                Entry(tar, "Foo.docset/Contents/", '5');
                Entry(tar, "Foo.docset/Contents/Info.plist", '0', "plist");
                Entry(tar, "Foo.docset/Contents/Resources/", '5');
                Entry(tar, "Foo.docset/Contents/Resources/docSet.dsidx", '0', "index");
                Entry(tar, "Foo.docset/Contents/Resources/Documents/", '5');
                Entry(tar, "PaxHeaders/page", 'x', Pax("path", "Foo.docset/Contents/Resources/" + longName));
                Entry(tar, "Foo.docset/Contents/Resources/Documents/truncated", '0', "page");
                Entry(tar, "Foo.docset/Contents/Resources/Documents/._page.html", '0', "mac");
            });
            Platform.SqlitePlatform = new SQLite.Net.Platform.Win32.SQLitePlatformWin32(); // as WinDesktopPlatform.Initialize does

            await Extract(archive);

            Assert.Equal("plist", File.ReadAllText(Path.Combine(_root, "Contents", "Info.plist")));
            Assert.Equal("index", File.ReadAllText(Path.Combine(_root, "Contents", "Resources", "docSet.dsidx")));
            Assert.Empty(Directory.GetFiles(_root, "._*", SearchOption.AllDirectories));
            Assert.False(Directory.Exists(Path.Combine(_root, "Contents", "Resources", "Documents")));
            using (var resources = await new SQLiteResourceFileStrategy().OpenAsync(_root))
            {
                var page = new MemoryStream();
                resources.GetResourceReader(longName)(page);
                Assert.Equal("page", Encoding.UTF8.GetString(page.ToArray()));
                Assert.Null(resources.GetResourceReader("Documents/._page.html"));
            }
        }

        [Fact]
        public async Task Extract_RefusesAnEntryOutsideTheDocsetFolder()
        {
            var archive = Tgz(tar =>
            {
                Entry(tar, "Foo.docset/", '5');
                Entry(tar, "Foo.docset/../evil.txt", '0', "evil");
            });

            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => Extract(archive));

            Assert.Contains("outside the docset folder", e.Message);
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(_root), "evil.txt")));
        }

        private async Task Extract(byte[] archive)
        {
            var extractService = new ExtractService(new SQLiteResourceFileStrategy());
            using (var stream = new MemoryStream(archive))
                await extractService.ExtractAsync(stream, await FileSystem.Current.GetFolderFromPathAsync(_root), new Progress<int>());
        }

        private static byte[] Tgz(Action<Stream> writeEntries)
        {
            var result = new MemoryStream();
            using (var gzip = new GZipStream(result, CompressionMode.Compress))
            {
                writeEntries(gzip);
                gzip.Write(new byte[1024], 0, 1024);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Writes one ustar entry; the name is cut at 100 characters as in the header field.
        /// </summary>
        private static void Entry(Stream tar, string name, char type, string text = "")
        {
            var data = Encoding.UTF8.GetBytes(text);
            var header = new byte[512];
            void Put(int offset, string value) => Encoding.ASCII.GetBytes(value).CopyTo(header, offset);
            Put(0, name.Length > 100 ? name.Substring(0, 100) : name);
            Put(100, "0000644\0" + "0000000\0" + "0000000\0" + Convert.ToString(data.Length, 8).PadLeft(11, '0') + "\0" + "00000000000\0" + "        " + type);
            Put(257, "ustar\0" + "00");
            Put(148, Convert.ToString(header.Sum(b => b), 8).PadLeft(6, '0') + "\0");
            tar.Write(header, 0, 512);
            tar.Write(data, 0, data.Length);
            tar.Write(new byte[511 - (data.Length + 511) % 512], 0, 511 - (data.Length + 511) % 512);
        }

        /// <summary>
        /// One PAX record, "length key=value\n", where the length counts the whole record.
        /// </summary>
        private static string Pax(string key, string value)
        {
            var body = " " + key + "=" + value + "\n";
            var length = body.Length + 1;
            while ((length.ToString() + body).Length != length)
                length++;
            return length + body;
        }

        // ---- LuceneSearchEngine: index, n-gram search, enabled docsets, keywords, removal ----

        [Fact]
        public async Task Search_FindsNGramsWithinEnabledOrKeywordDocsetsAndForgetsARemovedDocset()
        {
            var folders = Folders();
            var engine = new LuceneSearchEngine(folders);
            var one = new TestDocset(1, "one", "Array", "Dictionary");
            var two = new TestDocset(2, "two", "ArrayList");
            var docsets = new Docset[] { one, two };
            // A search before the first index is written (the first start) finds nothing.
            Assert.Empty(engine.GetResults(docsets, new SearchRequest("arr")));
            await engine.UpdateDocsetsAsync(new[] { Tuple.Create<Docset, int>(one, 0), Tuple.Create<Docset, int>(two, 4) });

            string[] Search(SearchRequest request) => engine.GetResults(docsets, request).Select(r => r.Entry.Docset.Key + ":" + r.Title).ToArray();

            Assert.Equal(new[] { "1:Array", "2:ArrayList" }, Search(new SearchRequest("arr")).Take(2).OrderBy(a => a));
            engine.SetEnabledDocsets(new[] { 2 });
            Assert.Equal(new[] { "2:ArrayList" }, Search(new SearchRequest("arr")));
            Assert.Equal(new[] { "1:Array", "1:Dictionary" }, Search(new SearchRequest("arr", new[] { "ONE" })).OrderBy(a => a));

            engine.SetEnabledDocsets(new[] { 1, 2 });
            await engine.RemoveDocsetAsync(1);
            Assert.True(SpinWait.SpinUntil(() => Search(new SearchRequest("arr")).SequenceEqual(new[] { "2:ArrayList" }), 10000));
        }

        [Fact]
        public async Task Search_IndexesADocsetQueuedAfterOneThatCannotBeRead()
        {
            var engine = new LuceneSearchEngine(Folders());
            var two = new TestDocset(2, "two", "ArrayList");
            // Written first, so the searches below never read the index while its first commit is written.
            await engine.UpdateDocsetsAsync(new Tuple<Docset, int>[0]);

            await engine.AddDocsetAsync(new TestDocset(1, "one", null));
            await engine.AddDocsetAsync(two);

            Assert.True(SpinWait.SpinUntil(() => engine.GetResults(new Docset[] { two }, new SearchRequest("arr")).Count == 1, 10000));
        }

        private class TestDocset : Docset
        {
            private readonly string[] _names;

            public TestDocset(int key, string keyword, params string[] names)
                : base(new DocsetLibraryEntry { Key = key, Source = "Dash", Id = keyword, InstallPath = keyword })
            {
                Keyword = keyword;
                _name = keyword;
                _names = names;
            }

            public override DocsetEntryType[] EntryTypes => new[] { new DocsetEntryType("Class", _names.Length) };

            public override DocsetEntry[] GetEntriesForType(DocsetEntryType entryType) =>
                _names.Select(n => new DocsetEntry(this, entryType.EntryType, n, n + ".html")).ToArray();
        }

        // ---- WinFormImageSource: where each image id prefix looks ----

        [Fact]
        public void GetImage_ReadsEachIdPrefixFromItsSource()
        {
            DpiScaleService.SetDpi(new SizeF(96, 96));
            Png(Path.Combine(_root, "DashDocsetIcons", "ruby.png"), Color.Red);
            Png(Path.Combine(_root, "DashTypeIcons", "Class.png"), Color.Lime);
            Png(Path.Combine(_root, "own.png"), Color.Yellow);
            var source = new WinFormImageSource(Folders(), new OneImageResources("open_16x16", Color.Blue));

            Color CenterOf(string imageId) => ((Bitmap)source.GetImage(imageId, 16)).GetPixel(8, 8);

            Assert.Equal(Color.Red.ToArgb(), CenterOf("DashDocsetIcon:ruby").ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), CenterOf("DashTypeIcon:Class").ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), CenterOf("AppResource:open").ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), CenterOf("Local:" + Path.Combine(_root, "own.png")).ToArgb());
            Assert.Equal(new Size(16, 16), source.GetImage("DashOtherIcon:docset", 16).Size);
            Assert.Null(source.GetImage("DashTypeIcon:Missing", 16));
            Assert.Null(source.GetImage("Other:ruby", 16));
            Assert.Null(source.GetImage("ruby", 16));
        }

        private static void Png(string path, Color color)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        private class OneImageResources : ResourceManager
        {
            private readonly string _name;
            private readonly Bitmap _bitmap = new Bitmap(16, 16);

            public OneImageResources(string name, Color color)
            {
                _name = name;
                using (var g = Graphics.FromImage(_bitmap))
                    g.Clear(color);
            }

            public override object GetObject(string name) => name == _name ? _bitmap : null;
        }

        // ---- LicenseLoader: the signature check with the shipped (placeholder) key ----

        [Fact]
        public async Task License_WithABadSignatureIsRefused()
        {
            var file = Path.Combine(_root, "license.velocity-license");
            File.WriteAllText(file, "{\"Product\":\"Velocity\",\"LicenseType\":\"Personal\",\"Name\":\"A\",\"Email\":\"a@example.com\",\"Count\":1," +
                "\"DateIssued\":\"2020-01-01\",\"Identifier\":\"" + Guid.NewGuid() + "\",\"Signature\":\"" + Convert.ToBase64String(new byte[128]) + "\"}");
            var logoCache = new StartupLogoCache();
            logoCache.Start();
            var loader = new LicenseLoader(Folders(), logoCache);

            Assert.False(await loader.VerifyLicense(file));
            Assert.Null(await loader.GetLicenseAsync());
        }

        private IFolderService Folders()
        {
            var folders = new FolderService();
            folders.AddFolder(FolderId.Local, _root);
            folders.CreateFoldersAsync();
            return folders;
        }
    }
}
