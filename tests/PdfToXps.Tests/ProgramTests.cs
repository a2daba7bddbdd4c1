/*
 * Checks that Program.Main returns -1 for each bad argument set, capturing the console text to
 * confirm the usage line or the not-found message.
 */
using System;
using System.IO;
using Xunit;

namespace PdfToXps.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Console.Out is restored in finally, so a failed assertion does not leave output
        /// redirected for later tests.
        /// </summary>
        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(-1, Program.Main(args));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void Main_ReturnsMinusOne_OnEachArgumentError()
        {
            // GetTempFileName creates a real empty file, so the input-exists check passes.
            var pdf = Path.GetTempFileName();
            try
            {
                Assert.Contains("<pdf_filename> <xps_filename>", Run());
                Assert.Contains("<pdf_filename> <xps_filename>", Run(pdf));
                Assert.Contains(pdf + ".missing не найден.", Run(pdf + ".missing", "out.xps"));
                // A missing output directory is reported with quotes, unlike a missing input.
                Assert.Contains("\"" + pdf + ".missing\" не найден.", Run(pdf, Path.Combine(pdf + ".missing", "out.xps")));
            }
            finally
            {
                File.Delete(pdf);
            }
        }
    }
}
