/*
 * Checks that a BetterImage renders an img whose src points at the handler with its settings and a
 * hash that Shared accepts, both plain and with the path encrypted.
 */
using System.IO;
using System.Web;
using System.Web.UI;
using BetterImageProcessor;
using Xunit;

namespace Tests
{
    public class ControlTests
    {
        private static string RenderSrc(BetterImage image)
        {
            StringWriter text = new StringWriter();
            image.RenderControl(new HtmlTextWriter(text));
            string html = text.ToString();
            int start = html.IndexOf("src=\"") + 5;
            // The attribute is HTML-encoded, so &amp; is decoded back to & before the query is
            // compared or checked.
            return HttpUtility.HtmlDecode(html.Substring(start, html.IndexOf('"', start) - start));
        }

        [Fact]
        public void BetterImagePointsAtTheHandlerWithItsSettingsAndTheHash()
        {
            BetterImage image = new BetterImage();
            image.ImageUrl = "/images/photo.png";
            image.MaxWidth = 120;
            image.Grayscale = true;
            string src = RenderSrc(image);

            // Only the settings that were set appear, with the path URL-encoded; the hash covers
            // exactly this text.
            string query = "src=%2fimages%2fphoto.png&w=120&g=True";
            Assert.Equal("BetterImageProcessor.ashx?" + query + Shared.ComputeHashForQuery(query), src);
            Assert.True(Shared.IsQueryHashValid(src.Substring(src.IndexOf('?') + 1)));

            BetterImage encrypted = new BetterImage();
            encrypted.ImageUrl = "/images/photo.png";
            encrypted.EncryptSrc = true;
            string encryptedSrc = RenderSrc(encrypted);
            Assert.DoesNotContain("photo", encryptedSrc);
            Assert.Contains("&e=True&hash=", encryptedSrc);
        }
    }
}
