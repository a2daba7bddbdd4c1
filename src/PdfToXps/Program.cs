/*
 * Command-line entry point that turns a PDF into an XPS file by way of page images. It checks both
 * paths, has Ghostscript render the pages as PNG files into a fresh temporary folder, sorts them
 * into page order and packs them into the XPS file. It returns 0 on success and -1 on a bad
 * argument or a failed conversion, after printing a message to the console.
 */
using System;
using System.IO;

namespace PdfToXps
{
    public class Program
    {
        /// <summary>
        /// WPF controls such as the Image built in XpsExporter need a single-threaded apartment
        /// thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // проверка аргументов
            if (args.Length != 2)
            {
                Console.WriteLine("Неверное количество аргументов.");
                Console.WriteLine("PdfToXps.exe <pdf_filename> <xps_filename>");
                return -1;
            }

            // проверка существования файла
            var pdfFilename = Path.GetFullPath(args[0]);
            if (!File.Exists(pdfFilename))
            {
                Console.WriteLine(String.Format("Файл {0} не найден.", pdfFilename));
                return -1;
            }

            // проверка существования каталога
            var xpsFilename = Path.GetFullPath(args[1]);
            var xpsDir = Path.GetDirectoryName(xpsFilename);
            if (String.IsNullOrEmpty(xpsDir) || !Directory.Exists(xpsDir))
            {
                Console.WriteLine(string.Format("Каталог \"{0}\" не найден.", xpsDir));
                return -1;
            }

            string tmpDir;
            do
            {
                // The dot is stripped from the random name, and new names are drawn until one is
                // not taken.
                tmpDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName().Replace(".", string.Empty));
            }
            while (Directory.Exists(tmpDir));
            Directory.CreateDirectory(tmpDir);

            try
            {
                // GhostScript конвертирует pdf в много png в каталоге tmpDir
                GhostScriptHelper.PdfToImages(pdfFilename, tmpDir);

                // список png сортируем по имени
                var imagesPath = Directory.GetFiles(tmpDir);
                // Every path shares the same folder prefix, so a length difference comes from the
                // page number: out_9.png is shorter than out_10.png and sorts first, where a plain
                // string comparison would put out_10 before out_2.
                Array.Sort(imagesPath, (x, y) => x.Length != y.Length ? x.Length - y.Length : string.Compare(x, y));

                // список полных путей
                imagesPath = Array.ConvertAll(imagesPath, Path.GetFullPath);

                // конвертируем png -> xps
                var xpsExporter = new Visualizer.XpsExporter();
                // Each page keeps the physical size of its 200 dpi rendering instead of being
                // fitted to A4.
                xpsExporter.CreateXpsDocumentFromImages(imagesPath, xpsFilename, useImageResolution: true);

                tmpDir = Path.GetFullPath(tmpDir);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return -1;
            }
            finally
            {
                // The rendered images are removed whether or not the conversion succeeds.
                Directory.Delete(tmpDir, true);
            }

            return 0;
        }
    }
}
