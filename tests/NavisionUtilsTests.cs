/*
 * Drives the NavisionUtils image and Word methods through NavisionUtilsInterface on bitmaps
 * written to a per-instance temp folder. Each method returns "True" on success or "Error: "
 * followed by a reason. The tests then reopen the output with System.Drawing to read back its size
 * and encoding.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Alsavan.Navision.Tests
{
    /// <summary>
    /// The image and Word jobs, called as Navision calls them.
    /// </summary>
    public class NavisionUtilsTests
    {
        private readonly NavisionUtils.NavisionUtilsInterface utils = new NavisionUtils.NavisionUtils();
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// Always writes source.bmp, so each call overwrites the last; only the size of this blank
        /// bitmap matters to the tests.
        /// </summary>
        private string bitmap(int width, int height)
        {
            string path = Path.Combine(dir, "source.bmp");
            using (Bitmap bitmap = new Bitmap(width, height))
                bitmap.Save(path, ImageFormat.Bmp);
            return path;
        }

        /// <summary>
        /// Image.FromFile keeps the file locked until disposed, so the using frees the path for the
        /// next call to overwrite.
        /// </summary>
        private static Size sizeOf(string path)
        {
            using (Image image = Image.FromFile(path))
                return image.Size;
        }

        private static ImageFormat formatOf(string path)
        {
            using (Image image = Image.FromFile(path))
                return image.RawFormat;
        }

        [Fact]
        public void SaveImageInNewFormatEncodesByExtension()
        {
            string source = bitmap(40, 20);
            string jpeg = Path.Combine(dir, "result.jpg");

            Assert.Equal("True", utils.saveImageInNewFormat(source, jpeg, 80));
            using (Image image = Image.FromFile(jpeg))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                Assert.Equal(new Size(40, 20), image.Size);
            }
            // An extension with no matching encoder must give exactly "Error: Encoding" as a
            // return value, not an exception.
            Assert.Equal("Error: Encoding", utils.saveImageInNewFormat(source, Path.Combine(dir, "result.xyz"), 80));
        }

        [Fact]
        public void ResizeImageFitsTheBoxKeepingProportions()
        {
            string source = bitmap(40, 20);
            string result = Path.Combine(dir, "result.png");

            // A 40 by 20 source in a 10 by 10 box is limited by width: 10/40 = 0.25, giving 10 by
            // 5.
            Assert.Equal("True", utils.resizeImage(source, result, 10, 10));
            Assert.Equal(new Size(10, 5), sizeOf(result));
            // In a 30 by 5 box the height limits instead: 5/20 = 0.25 beats 30/40 = 0.75, so the
            // result is again 10 by 5.
            Assert.Equal("True", utils.resizeImage(source, result, 30, 5));
            Assert.Equal(new Size(10, 5), sizeOf(result));
            Assert.Equal("True", utils.resizeImage(source, Path.Combine(dir, "result.jpg"), 10, 10));
            Assert.Equal(ImageFormat.Jpeg, formatOf(Path.Combine(dir, "result.jpg")));
            Assert.StartsWith("Error: ", utils.resizeImage(Path.Combine(dir, "missing.bmp"), result, 10, 10));
        }

        [Fact]
        public void ResizeImagePercentageScalesBothSides()
        {
            string result = Path.Combine(dir, "result.png");

            // 50 percent of 40 by 20 gives 20 by 10, and the .bmp extension picks the encoder.
            Assert.Equal("True", utils.resizeImagePercentage(bitmap(40, 20), result, 50));
            Assert.Equal(new Size(20, 10), sizeOf(result));
            Assert.Equal("True", utils.resizeImagePercentage(bitmap(40, 20), Path.Combine(dir, "result.bmp"), 50));
            Assert.Equal(ImageFormat.Bmp, formatOf(Path.Combine(dir, "result.bmp")));
        }

        [Fact]
        public void ConvertWordHTMLReportsAnErrorWithoutWord()
        {
            string html = Path.Combine(dir, "result.html");

            // Runs without Word, and letter.doc is never created, so the call must report an error
            // and leave no HTML file.
            Assert.StartsWith("Error: ", utils.convertWordHTML(Path.Combine(dir, "letter.doc"), html));
            Assert.False(File.Exists(html));
        }
    }
}
