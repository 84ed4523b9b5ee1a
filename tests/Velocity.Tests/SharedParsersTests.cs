using Velocity.Shared.Support;
using Xunit;

namespace Velocity.Tests
{
    public class SharedParsersTests
    {
        [Fact]
        public void SearchTextBeforeColonIsKeyword()
        {
            var request = new BasicSearchTextParser("PHP:echo").Parse();
            Assert.Equal("echo", request.Search);
            Assert.Equal(new[] { "php" }, request.Keywords);

            var plain = new BasicSearchTextParser("array map").Parse();
            Assert.Equal("array map", plain.Search);
            Assert.Empty(plain.Keywords);
        }

        [Theory]
        [InlineData("dash://php:str%20replace", "str replace", "php")]
        [InlineData("DASH://?php:echo/", "echo/", "php")]
        [InlineData("dash:///php:echo/", "echo", "php")]
        [InlineData("dash-plugin://keys=Node,,js&query=fs%20read", "fs read", "node,js")]
        [InlineData("dash-plugin:///?keys=python&other=1&query=os", "os", "python")]
        public void DashLinksGiveSearchAndKeywords(string url, string search, string keywords)
        {
            var request = new SearchUrlParser(url).Parse();
            Assert.Equal(search, request.Search);
            Assert.Equal(keywords, string.Join(",", request.Keywords));
        }

        [Theory]
        [InlineData("")]
        [InlineData("http://php:echo")]
        [InlineData("dash:php:echo")]
        public void OtherTextIsNoDashLink(string url)
        {
            Assert.Null(new SearchUrlParser(url).Parse());
        }

        [Fact]
        public void DocsetUrlSplitsIntoDocsetAndResource()
        {
            var processor = new DocsetUrlProcessor();

            Assert.True(processor.Process("http://docset.velocity/NodeJS.docset/api/fs%20x.html#read"));
            Assert.Equal("NodeJS.docset", processor.DocsetId);
            Assert.Equal("Documents/api/fs x.html", processor.ResourcePath);
            Assert.Equal("text/html", processor.MimeType);

            Assert.True(processor.Process("http://docset.velocity/NodeJS.docset/guide/"));
            Assert.Equal("Documents/guide/index.html", processor.ResourcePath);

            Assert.True(processor.Process("http://docset.velocity/NodeJS.docset/data.bin"));
            Assert.Null(processor.MimeType);

            Assert.False(new DocsetUrlProcessor().Process("http://docset.velocity/NodeJS.docset"));
        }
    }
}
