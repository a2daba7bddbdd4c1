/*
 * Builds an XPS document in which each page shows one bitmap frame. CreateXpsDocumentFromImages
 * creates or overwrites the package file and passes it to AddImagesToXpsDocument. That method
 * decodes each image path, lays each frame out in a WPF Image sized to a page and writes it
 * through one batch collator, with a print ticket giving the page's size and orientation. Pages
 * follow the order of the input paths, and then the order of frames within each file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace Visualizer
{
    public class XpsExporter
    {
        /// <summary>
        /// Approximately A4 in 1/96-inch units: 210 mm / 25.4 × 96 ≈ 793.7 and 297 mm gives ≈
        /// 1122.5.
        /// </summary>
        private const double pageWidth = 793.76;
        private const double pageHeight = 1122.56;

        public void CreateXpsDocumentFromImages(IEnumerable<string> imagesPath, string xpsPath, bool useImageResolution = false)
        {
            // FileMode.Create replaces any existing file, and the XpsDocument is disposed before
            // the package it writes into.
            using (var container = Package.Open(xpsPath, FileMode.Create, FileAccess.ReadWrite))
            using (var document = new XpsDocument(container))
            {
                AddImagesToXpsDocument(imagesPath, document, useImageResolution);
            }
        }

        public void AddImagesToXpsDocument(IEnumerable<string> imagesPath, XpsDocument xpsDocument, bool useImageResolution = false)
        {
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            SerializerWriterCollator collator = writer.CreateVisualsCollator();
            // Every page is written between this call and EndBatchWrite, so all frames end up in
            // one document.
            collator.BeginBatchWrite();

            foreach (string imagePath in imagesPath)
            {
                var uri = new Uri(Path.GetFullPath(imagePath));
                // With OnLoad caching, the pixels are read into memory at once, so the file is not
                // held open afterwards.
                var images = BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);

                foreach (BitmapFrame imageFrame in images.Frames)
                {
                    var width = pageWidth;
                    var height = pageHeight;

                    // размер листа формата А4
                    if (useImageResolution)
                    {
                        // Pixels are converted to 1/96-inch units; for example, a 1654-pixel-wide
                        // frame at 200 dpi gives 1654 / 200 × 96 ≈ 793.9.
                        width = imageFrame.PixelWidth / imageFrame.DpiX * 96;
                        height = imageFrame.PixelHeight / imageFrame.DpiY * 96;
                    }
                    else if (imageFrame.PixelWidth > imageFrame.PixelHeight)
                    {
                        // Without the resolution option, a frame that is wider than it is tall
                        // gets a landscape A4 page.
                        width = pageHeight;
                        height = pageWidth;
                    }

                    // картинка на странице
                    var image = new Image
                    {
                        Source = imageFrame,
                        Stretch = Stretch.Uniform,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        HorizontalAlignment = HorizontalAlignment.Stretch
                    };

                    // The Image is not hosted in a window, so it must be measured and arranged
                    // here; otherwise it would be written with no layout size.
                    var sizeImg = new Size(width, height);
                    image.Measure(sizeImg);
                    image.Arrange(new Rect(new Point(), sizeImg));
                    image.UpdateLayout();

                    // страница
                    var page = new ContainerVisual();
                    page.Children.Add(image);

                    // создаем страницу в XPS документе
                    var printTicket = new System.Printing.PrintTicket()
                        {
                            PageOrientation = width > height
                                                    ? System.Printing.PageOrientation.Landscape
                                                    : System.Printing.PageOrientation.Portrait,
                            PageMediaSize = new System.Printing.PageMediaSize(width, height)
                        };

                    // PageMediaSize is given in 1/96-inch units, so the page matches the size used
                    // for layout.
                    collator.Write(page, printTicket);
                }
            }

            collator.EndBatchWrite();
        }
    }
}
