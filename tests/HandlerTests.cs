/*
 * Fetches images and scripts from BetterImageProcessor.ashx through the example site's
 * Default.aspx, whose tags carry handler URLs with settings and hashes. Each test reads a src or
 * href from that page, requests it and checks the status, size, pixels, palette or headers that
 * come back. The expected numbers follow the handler's resizing and colour matrices on the 160 by
 * 120 sample.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ExampleSite : Site
    {
        public ExampleSite() : base("exec ./start-site.sh 001_BetterImageProcessor/example")
        {
        }
    }

    /// <summary>
    /// The image handler BetterImageProcessor.ashx, through the library's example site.
    /// </summary>
    public class HandlerTests : IClassFixture<ExampleSite>
    {
        private readonly ExampleSite site;
        private readonly string page;

        public HandlerTests(ExampleSite site)
        {
            this.site = site;
            // Read anew for each test, since xUnit builds a class instance per test while the site
            // fixture is shared.
            page = site.Get("Default.aspx");
        }

        private string Src(string id)
        {
            return Site.Attribute(Regex.Match(page, "<[^>]* id=\"" + id + "\"[^>]*>").Value, "src");
        }

        private HttpResponseMessage Fetch(string url)
        {
            // Passes the site's own page as the second argument, which the leech-protection test
            // contrasts with a foreign address and with none.
            return site.Send(url, site.Url + "Default.aspx");
        }

        private static Bitmap Image(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return new Bitmap(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result));
        }

        private static void AssertColour(int red, int green, int blue, Color colour)
        {
            Assert.InRange(colour.R, red - 3, red + 3);
            Assert.InRange(colour.G, green - 3, green + 3);
            Assert.InRange(colour.B, blue - 3, blue + 3);
        }

        [Fact]
        public void ProcessedImageComesBackResizedAndFiltered()
        {
            // The sample is 160 by 120: red, green, blue and white quarters.
            using (Bitmap image = Image(Fetch(Src("imgGrayscale"))))
            {
                Assert.Equal(new Size(80, 60), image.Size);
                // A width limit of 80 halves both sides. Red gives 255 × 0.299 = 76 at the top
                // left, and the blue quarter gives 255 × 0.114 = 29 at the bottom left.
                AssertColour(76, 76, 76, image.GetPixel(10, 10));
                AssertColour(29, 29, 29, image.GetPixel(10, 50));
            }
        }

        [Fact]
        public void ChangedQueryIsRefused()
        {
            string src = Src("imgGrayscale");
            Assert.Equal(HttpStatusCode.Forbidden, Fetch(src.Replace("w=80", "w=160")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, Fetch(src.Replace("&g=True", "")).StatusCode);
            // Any change to the hashed text, or a missing hash piece, fails the check before the
            // file is looked up.
            Assert.Equal(HttpStatusCode.Forbidden, Fetch(src.Substring(0, src.IndexOf("&hash="))).StatusCode);
        }

        [Fact]
        public void EncryptedSrcIsServed()
        {
            string src = Src("imgEncrypted");
            Assert.DoesNotContain("sample", src);
            using (Bitmap image = Image(Fetch(src)))
            {
                Assert.Equal(new Size(40, 30), image.Size);
                // Cyan at the red quarter is what Scale(-1, 1) gives: red −255 + 255 = 0, and
                // green and blue 0 + 255 = 255.
                AssertColour(0, 255, 255, image.GetPixel(5, 5));
            }
            // Changing the ciphertext changes the hashed query, so the request is refused before
            // decryption.
            Assert.Equal(HttpStatusCode.Forbidden, Fetch(src.Replace("src=", "src=A")).StatusCode);
        }

        [Fact]
        public void LeechProtectionRefusesAForeignReferer()
        {
            string src = Src("imgLeech");
            Assert.Equal(HttpStatusCode.Forbidden, site.Send(src, "http://elsewhere.example/page.html").StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, site.Send(src).StatusCode);
            // Contrast 1.5 then brightness 0.2 on the green quarter (0, 160, 0).
            using (Bitmap image = Image(Fetch(src)))
                AssertColour(0, 227, 0, image.GetPixel(150, 10));
        }

        [Theory]
        [InlineData("bil", "function openImage(url, title, autoClose, autoCenter, left, top)")]
        [InlineData("ses", "function SSE(id)")]
        [InlineData("sciv", "function scrollCellIntoView(tableId, cellIndex)")]
        public void EachScriptIsServed(string name, string function)
        {
            Assert.Contains("BetterImageProcessor.ashx?js=" + name, page);
            HttpResponseMessage response = site.Send("BetterImageProcessor.ashx?js=" + name);
            Assert.Equal("text/javascript", response.Content.Headers.ContentType.MediaType);
            Assert.Contains(function, response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ImageLinkPassesItsTitleToOpenImageAsAStringLiteral()
        {
            string onclick = Site.Attribute(Regex.Match(page, "<a id=\"lnkImage\"[^>]*>").Value, "onclick");
            Assert.Equal("return openImage(this.href,'Sample\\u0027s image',true,true,0,0);", onclick);
        }

        [Fact]
        public void ImagesShrinkInsideTheirLimitsKeepingProportions()
        {
            // Width alone, height alone, both (height binds), and limits larger than the image.
            Assert.Equal(new Size(80, 60), Image(Fetch(Src("imgGrayscale"))).Size);
            // A height limit of 40 gives scale 1/3, and 160 / 3 = 53.33 rounds to 53.
            Assert.Equal(new Size(53, 40), Image(Fetch(Src("imgSepia"))).Size);
            Assert.Equal(new Size(40, 30), Image(Fetch(Src("imgEncrypted"))).Size);
            string enlarged = Site.Attribute(Regex.Match(page, "<a id=\"lnkBetterImage\"[^>]*>").Value, "href");
            Assert.Contains("w=320&h=240", enlarged);
            // Limits of 320 by 240 leave the scale at 1, so the image keeps its own size.
            Assert.Equal(new Size(160, 120), Image(Fetch(enlarged)).Size);
        }

        [Fact]
        public void SepiaImageIsTintedAndOffersItsSaveName()
        {
            HttpResponseMessage response = Fetch(Src("imgSepia"));
            // The handler wraps the save name in quotes, and those are trimmed before comparing.
            Assert.Equal("sepia.png", response.Content.Headers.ContentDisposition.FileName.Trim('"'));
            using (Bitmap image = Image(response))
            {
                Color red = image.GetPixel(5, 5);
                // Sepia turns pure red into about (100, 89, 69), which is 0.393, 0.349 and 0.272
                // of 255.
                Assert.True(red.R > red.G && red.G > red.B);
            }
        }

        [Fact]
        public void QuantizedImageHasAnAdaptivePalette()
        {
            using (Bitmap image = Image(Fetch(Src("imgQuantized"))))
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, image.PixelFormat);
                // Each palette entry is the average of its box's full values, so flat quarters
                // keep their colours within the margin of 3.
                AssertColour(255, 0, 0, image.GetPixel(10, 10));
                AssertColour(0, 160, 0, image.GetPixel(110, 10));
                AssertColour(255, 255, 255, image.GetPixel(110, 80));
            }
        }

        [Fact]
        public void UnknownScriptIsNotFound()
        {
            // Only bil, ses and sciv map to embedded scripts, so any other name gets 404.
            Assert.Equal(HttpStatusCode.NotFound, site.Send("BetterImageProcessor.ashx?js=other").StatusCode);
        }
    }
}
