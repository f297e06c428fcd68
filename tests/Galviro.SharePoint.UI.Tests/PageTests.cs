/*
 * Checks the configuration pages end to end over HTTP through the shared host fixture. Each test
 * saves values under its own key by posting the edit form on the administration web application.
 * It then finds them on a listing page as three adjacent HTML-encoded table cells: category, key
 * and value.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Galviro.SharePoint.UI.Tests
{
    public class PageTests : IClassFixture<SharePointHostFixture>
    {
        private readonly SharePointHostFixture _host;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh key: a space and
        /// 32 hex digits. It holds no regex metacharacters, so the edit-link pattern can embed it
        /// unescaped.
        /// </summary>
        private readonly string _key = "Key " + Guid.NewGuid().ToString("N");

        public PageTests(SharePointHostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Returns the page the save answers with, which the tests read as the configuration
        /// listing.
        /// </summary>
        private string Save(string target, string key, string value)
        {
            return _host.Post(_host.AdminUrl, "Edit.aspx", "btnSave", new NameValueCollection { { "ddlTarget", target }, { "tbKey", key }, { "tbSetValue", value } });
        }

        private static bool Lists(string page, string category, string key, string value)
        {
            // The cells are compared encoded, so the value a & b must appear as a &amp; b in the
            // markup.
            string cell = "<td>{0}</td><td>{1}</td><td>{2}</td>";
            return page.Contains(string.Format(cell, HttpUtility.HtmlEncode(category), HttpUtility.HtmlEncode(key), HttpUtility.HtmlEncode(value)));
        }

        [Fact]
        public void ConfigListsEveryValueOnTheAdministrationWebApplicationAndOnlyItsOwnOnAContentOne()
        {
            Save("Farm", _key, "farm value");
            Save(_host.ContentUrl, _key, "content value");

            string admin = _host.Get(_host.AdminUrl, "Config.aspx");
            Assert.True(Lists(admin, "Farm", _key, "farm value"), admin);
            Assert.True(Lists(admin, _host.ContentUrl, _key, "content value"), admin);

            string content = _host.Get(_host.ContentUrl, "Config.aspx");
            Assert.True(Lists(content, _host.ContentUrl, _key, "content value"), content);
            Assert.False(Lists(content, "Farm", _key, "farm value"), content);
        }

        [Fact]
        public void EditSavesOpensAndDeletesAValue()
        {
            string config = Save(_host.ContentUrl, _key, "a & b");
            Assert.True(Lists(config, _host.ContentUrl, _key, "a & b"), config);

            // Captures the Edit link's href in the row whose key cell matches, skipping the value
            // cell in between. The href is HTML-decoded because attribute text arrives encoded.
            string editLink = HttpUtility.HtmlDecode(Regex.Match(config, "<td>" + _key + "</td><td>[^<]*</td><td><a href=\"([^\"]+)\">Edit</a>").Groups[1].Value);
            string edit = _host.Get(_host.ContentUrl, editLink);
            Assert.Contains("value=\"" + _key + "\"", edit);
            // The textarea shows the value encoded, and the pattern lets whitespace come before
            // it.
            Assert.Matches(">\\s*a &amp; b</textarea>", edit);

            // Opened as a web application's value, then saved and deleted at Farm on the administration web application.
            config = _host.Post(_host.AdminUrl, editLink, "btnSave", new NameValueCollection { { "ddlTarget", "Farm" }, { "tbKey", _key }, { "tbSetValue", "a & b" } });
            Assert.True(Lists(config, "Farm", _key, "a & b"), config);
            config = _host.Post(_host.AdminUrl, editLink, "btnDelete", new NameValueCollection { { "ddlTarget", "Farm" }, { "tbKey", _key } });
            Assert.False(Lists(config, "Farm", _key, "a & b"), config);
            // Deleting at Farm leaves the content web application's value under the same key in
            // place.
            Assert.True(Lists(config, _host.ContentUrl, _key, "a & b"), config);

            config = _host.Post(_host.ContentUrl, editLink, "btnDelete", new NameValueCollection { { "ddlTarget", _host.ContentUrl }, { "tbKey", _key } });
            Assert.DoesNotContain(_key, config);
        }
    }
}
