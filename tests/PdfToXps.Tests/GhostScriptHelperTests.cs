/*
 * Runs GhostScriptHelper.PdfToImages on small PDFs written into a random temporary directory.
 * xUnit builds a new instance for each test, so every test gets its own directory from the
 * constructor, and Dispose deletes it with its contents. The tests check the page image names,
 * check that a run with heavy stdout output ends within a minute, and check that input which is
 * not a PDF raises Exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace PdfToXps.Tests
{
    public class GhostScriptHelperTests : IDisposable
    {
        /// <summary>
        /// Two pages with no content, both taking their 36-point MediaBox from the Pages node.
        /// </summary>
        private const string TwoPagePdf = "%PDF-1.4\n" +
            "1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n" +
            "2 0 obj<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2/MediaBox[0 0 36 36]>>endobj\n" +
            "3 0 obj<</Type/Page/Parent 2 0 R>>endobj\n" +
            "4 0 obj<</Type/Page/Parent 2 0 R>>endobj\n" +
            "trailer<</Root 1 0 R>>\n";

        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public GhostScriptHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PdfToImages_RendersOnePngPerPage()
        {
            var pdf = Path.Combine(dir, "two.pdf");
            File.WriteAllText(pdf, TwoPagePdf);
            var output = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;

            GhostScriptHelper.PdfToImages(pdf, output);

            // Only file names are compared. They are sorted because GetFiles gives no fixed order.
            var pages = Array.ConvertAll(Directory.GetFiles(output), Path.GetFileName);
            Array.Sort(pages);
            // Pages are named out_N from 1, whatever the input file is called.
            Assert.Equal(new[] { "out_1.png", "out_2.png" }, pages);
        }

        [Fact]
        public void PdfToImages_Finishes_WhenGhostscriptFillsStdout()
        {
            // Every page draws a damaged stream; Ghostscript reports each on stdout, 84 KB in all,
            // more than a pipe buffer holds.
            var pdf = Path.Combine(dir, "damaged.pdf");
            // Kids lists the same page object 1000 times to match Count 1000. Its Flate stream
            // holds undecodable bytes.
            File.WriteAllText(pdf, "%PDF-1.4\n" +
                "1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n" +
                "2 0 obj<</Type/Pages/Kids[" + string.Concat(Enumerable.Repeat("3 0 R ", 1000)) + "]/Count 1000/MediaBox[0 0 1 1]>>endobj\n" +
                "3 0 obj<</Type/Page/Parent 2 0 R/Contents 4 0 R>>endobj\n" +
                "4 0 obj<</Length 5/Filter/FlateDecode>>stream\ngarbage\nendstream endobj\n" +
                "trailer<</Root 1 0 R>>\n");

            // Running on a task turns a hang into a failed Wait instead of a stuck test run.
            var conversion = Task.Run(() => GhostScriptHelper.PdfToImages(pdf, dir));

            Assert.True(conversion.Wait(TimeSpan.FromMinutes(1)));
            // The output goes into dir itself, so the pattern excludes the PDF.
            Assert.Equal(1000, Directory.GetFiles(dir, "out_*.png").Length);
        }

        [Fact]
        public void PdfToImages_ThrowsGhostscriptError_ForNotAPdf()
        {
            var notPdf = Path.Combine(dir, "not.pdf");
            File.WriteAllText(notPdf, "not a pdf");

            // Assert.Throws passes only for exactly Exception, not for a subclass.
            var exception = Assert.Throws<Exception>(() => GhostScriptHelper.PdfToImages(notPdf, dir));

            Assert.Contains("Unrecoverable error", exception.Message);
        }
    }
}
