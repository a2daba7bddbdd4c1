/*
 * Runs the Ghostscript console program as a child process to render each page of a PDF into its
 * own PNG with an alpha channel. The program is looked up beside the running assembly, and
 * PdfToImages blocks until Ghostscript exits, turning a nonzero exit code into an exception that
 * carries its stderr text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace PdfToXps
{
    public static class GhostScriptHelper
    {
        public static string GSFileName
        {
            get
            {
                var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Only the folder is checked here; if the executable itself is absent,
                // Process.Start fails instead.
                if (String.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                {
                    throw new Exception("Не найден GhostScript");
                }
                return Path.Combine(directory, "gswin32c");
            }
        }

        public static void PdfToImages(string inputFile, string outputPath)
        {
            // Ghostscript replaces %d with the page number, so a three-page PDF yields out_1.png,
            // out_2.png and out_3.png.
            var outputFile = Path.Combine(outputPath, "out_%d.png");

            // конвертируем в изображение с альфа каналом
            var args = "-q -dNOPAUSE -dBATCH -sDEVICE=pngalpha -sOutputFile=\"" + outputFile + "\" -r200 \"" + inputFile + "\""; // 200 dpi

            var process = new Process();
            process.StartInfo = new ProcessStartInfo(GSFileName)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                Arguments = args,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            process.Start();
            // Stdout is drained in the background, so its pipe never fills and blocks Ghostscript.
            process.BeginOutputReadLine();
            // Stderr is read to its end before WaitForExit, so the full error text is already
            // collected when the exit code is checked.
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            var exitCode = process.ExitCode;
            process.Dispose();
            if (exitCode != 0)
            {
                throw new Exception(error);
            }
        }
    }
}
