/*
 * Loads images from URLs or files, then resizes, crops, pads, composites and watermarks them with
 * GDI+, and saves them to disk, using the JPEG encoder when one is found. The loaders copy each
 * decoded picture into a new Bitmap so the source stream or file can be released, and they fall
 * back to the _Blank128 resource on failure. The fitting resize takes one scale factor from the
 * smaller of the width and height ratios. The padding and square-file methods build on it by
 * drawing its result onto a white canvas. Saving whitens non-opaque pixels, creates any missing
 * folders under the user's application data and picks a free name by prefixing a counter. Many
 * methods catch exceptions themselves and return the input, an empty string or the fallback image
 * instead.
 */
using System;
using System.Text;

using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Windows.Forms;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class ImageUtilities
    {
        /// <summary>
        /// Downloads the image at the URL and returns a detached copy; any exception during the
        /// request, the response or decoding yields the _Blank128 resource instead. If the response
        /// gives no stream, img stays null and null is returned.
        /// </summary>
        public static Image GetImageFromUrl(string fileURL)
        {
            HttpWebRequest request;
            HttpWebResponse response;
            Stream stream = null;
            Bitmap img = null;
            response = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(fileURL);
                request.AllowWriteStreamBuffering = true;
                response = (HttpWebResponse)request.GetResponse();
                Stream s = response.GetResponseStream();
                stream = s;
                if ((s != null))
                {
                    // A Bitmap built from a stream needs that stream for its whole lifetime, so it
                    // is copied into a new Bitmap; the copy stays valid after the finally block
                    // closes the stream and the response.
                    using (var tmp = new Bitmap(stream))
                        img = new Bitmap(tmp);
                }
            }
            catch
            {
                img = ExtentionsLC.Properties.Resources._Blank128;
            }
            finally
            {
                if ((stream != null))
                    stream.Close();
                if (response != null)
                    response.Close();
            }
            return img;
        }

        /// <summary>
        /// Reads an image file in up to 100 attempts; an attempt fails if opening or decoding
        /// throws, for example while another process holds the file. If every attempt fails, img is
        /// still null and the _Blank128 resource is returned.
        /// </summary>
        public static Image GetImage(string filePath)
        {
            Image img = null;
            bool s = false;
            int i = 0;
            while (!s && i < 100)
            {
                try
                {
                    using (var fs = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // The copy outlives the stream, so the file is closed when the using block
                        // ends; CreateImageWithNewSize relies on this to overwrite the same path.
                        using (var tmp = System.Drawing.Image.FromStream(fs))
                            img = new Bitmap(tmp);
                    }
                    s = true;
                }
                catch
                {
                    i += 1;
                }
            }
            if ((img == null))
                img = ExtentionsLC.Properties.Resources._Blank128;
            return img;
        }

        /// <summary>
        /// Scales by a percentage of the original size; a percentage of zero or less returns the
        /// same image object, not a copy. Example: 200x100 at 50 gives 100x50.
        /// </summary>
        public static Image ResizeImagePersentege(double sizePercentage, Image imgToResize)
        {
            if (sizePercentage > 0)
            {
                // Math.Round keeps three decimals, then the int cast truncates: 33 percent of 101
                // pixels is 33.33, giving 33.
                int newWidth = (int)Math.Round(imgToResize.Width * (sizePercentage / 100), 3);
                int newHeight = (int)Math.Round(imgToResize.Height * (sizePercentage / 100), 3);
                int sourceWidth = imgToResize.Width;
                int sourceHeight = imgToResize.Height;
                float finalScale = 0;
                float hScale = 0;
                float vScale = 0;
                hScale = newWidth / (float)sourceWidth;
                vScale = newHeight / (float)sourceHeight;
                // Taking the smaller ratio keeps the aspect ratio when the rounded width and
                // height ratios differ slightly, and the result never exceeds either target size.
                if (vScale < hScale)
                    finalScale = vScale;
                else
                    finalScale = hScale;
                int newW = (int)(sourceWidth * finalScale);
                int newH = (int)(sourceHeight * finalScale);
                // A percentage small enough to make newW or newH zero makes this Bitmap
                // constructor throw, and the exception reaches the caller.
                var b = new Bitmap(newW, newH);
                var g = Graphics.FromImage(b);
                try
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(imgToResize, 0, 0, newW, newH);
                }
                finally
                {
                    if ((g != null))
                        g.Dispose();
                }
                return b;
            }
            else
            {
                return imgToResize;
            }
        }

        /// <summary>
        /// Fits the image inside maxWidth by maxHeight without changing its aspect ratio, using the
        /// smaller of the two ratios. Example: 400x200 into 100x100 gives hScale 0.25 and vScale
        /// 0.5, so the scale is 0.25 and the result is 100x50. Smaller images are scaled up the
        /// same way.
        /// </summary>
        public static Image ResizeImage(int maxWidth, int maxHeight, Image imgToResize)
        {
            int sourceWidth;
            int sourceHeight;
            float finalScale;
            float hScale;
            float vScale;
            int newWidth;
            int newHeight;
            Bitmap result;
            Graphics graphics;
            Image returnValue;
            try
            {
                sourceWidth = imgToResize.Width;
                sourceHeight = imgToResize.Height;
                finalScale = 0;
                hScale = 0;
                vScale = 0;
                hScale = maxWidth / (float)sourceWidth;
                vScale = maxHeight / (float)sourceHeight;
                if (vScale < hScale)
                    finalScale = vScale;
                else
                    finalScale
                                = hScale;
                newWidth = (int)(sourceWidth * finalScale);
                newHeight = (int)(sourceHeight * finalScale);
                var b = new Bitmap(newWidth, newHeight);
                var g = Graphics.FromImage(b);
                try
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(imgToResize, 0, 0, newWidth, newHeight);
                }
                finally
                {
                    if ((g != null))
                        g.Dispose();
                }
                result = b;
                returnValue = result;
                return returnValue;
            }
            catch
            {
            }
            // Reached on any exception, such as a null image or a zero result size that the Bitmap
            // constructor rejects; the original image is returned unchanged.
            return imgToResize;
        }

        /// <summary>
        /// Fits the image with ResizeImage, then centres it on a white canvas of exactly maxWidth
        /// by maxHeight, so the output has the requested size whatever the source proportions.
        /// </summary>
        public static Image ResizeImageWithColorFill(int maxWidth, int maxHeight, Image Image)
        {
            Image = ResizeImage(maxWidth, maxHeight, Image);
            Bitmap b = new Bitmap(maxWidth, maxHeight);
            Graphics g = Graphics.FromImage(b);
            try
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.FillRectangle(new SolidBrush(Color.White), 0, 0, b.Width, b.Height);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1.0F;

                // DrawImage with only a position draws at the image's physical size, so the pixel
                // size is converted through the ratio of the canvas DPI to the image resolution.
                // With equal resolutions, a 100x50 image on a 100x100 canvas lands at (0, 25).
                RectangleF clip = g.VisibleClipBounds;
                //Exact size of the drawn image
                float wNew = g.DpiX * Image.Width / Image.HorizontalResolution;
                float hNew = g.DpiY * Image.Height / Image.VerticalResolution;
                //Draw the loaded image in the center
                g.DrawImage(Image, (clip.Width - wNew) / 2, (clip.Height - hNew) / 2);
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }
            return b;
        }

        /// <summary>
        /// Copies the image into a Bitmap so any Image subclass can be cloned, then returns the
        /// requested area in the same pixel format; an area outside the image throws to the caller.
        /// </summary>
        public static Image CropImage(Image img, Rectangle cropArea)
        {
            Bitmap bmpImage = new Bitmap(img);
            return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
        }

        /// <summary>
        /// Replaces every pixel whose alpha is below 255 with opaque white, so partly transparent
        /// pixels lose their colour too. SaveImageTmp calls it before writing, since JPEG stores no
        /// alpha channel.
        /// </summary>
        public static void FillImageWhithWhite(Bitmap image)
        {
            for (int i = 0; i < image.Height; i++)
                for (int j = 0; j < image.Width; j++)
                    if (image.GetPixel(j, i).A != 255)
                        image.SetPixel(j, i, Color.White);
        }

        /// <summary>
        /// Saves the image under the user's application data folder in
        /// productFolder\subProductFolder\folderSpecific and returns the full path, or an empty
        /// string if anything throws. The file name first passes through Serializer.PrepareFileName
        /// and keeps its extension, whichever encoder writes the data.
        /// </summary>
        public static string SaveImageTmp(Image imgTosave, string sFileName, string folderSpecific, string productFolder, string subProductFolder, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            try
            {
                sFileName = Serializer.PrepareFileName(sFileName);

                string folderPath = Path.Combine(productFolder, subProductFolder);
                folderPath = Path.Combine(folderPath, folderSpecific);
                //Checking of the image Folder
                string sPath1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string sFullConfigPath = Path.Combine(sPath1, folderPath);
                if (!Directory.Exists(sFullConfigPath))
                {
                    // Each backslash-separated segment is created in turn, so the folder arguments
                    // may themselves contain nested paths.
                    string[] datapathSprt = folderPath.Split('\\');
                    string buildPath = sPath1;
                    for (int i = 0; i <= datapathSprt.Length - 1; i++)
                    {
                        buildPath = buildPath + "\\" + datapathSprt[i];
                        if (!Directory.Exists(buildPath))
                        {
                            Directory.CreateDirectory(buildPath);
                        }
                    }
                }
                //Create file under checked and fixed folder
                string fullConfigFile = Path.Combine(sFullConfigPath, sFileName);
                if (File.Exists(fullConfigFile))
                {
                    // An existing file is not overwritten: a counter is prefixed until a free name
                    // is found, so if report.jpg is taken, it tries 0report.jpg, then 1report.jpg,
                    // and so on.
                    bool isPossibileCreate = false;
                    int i = 0;
                    while (!isPossibileCreate)
                    {
                        string fN = i.ToString() + sFileName;
                        fullConfigFile = Path.Combine(sFullConfigPath, fN);
                        i += 1;
                        if (!File.Exists(fullConfigFile))
                        {
                            isPossibileCreate = true;
                        }
                    }
                }

                // Working on a new Bitmap keeps the whitening step from touching the caller's
                // image.
                Bitmap imageToConvert = new Bitmap(imgTosave);
                FillImageWhithWhite(imageToConvert);
                if (imageToConvert != null)
                {
                    try
                    {
                        // With a matching codec the data is written at quality 100; otherwise
                        // imageFormat is used.
                        ImageCodecInfo jgpEncoder = GetEncoder(ImageFormat.Jpeg);
                        if (jgpEncoder != null)
                        {
                            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                            EncoderParameters myEncoderParameters = new EncoderParameters(1);
                            myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, 100L);
                            imageToConvert.Save(fullConfigFile, jgpEncoder, myEncoderParameters);
                        }
                        else
                        {
                            imageToConvert.Save(fullConfigFile, imageFormat);
                        }

                        return fullConfigFile;
                    }
                    catch
                    {
                        return string.Empty;
                    }

                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetTimestamp(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssmmmmmm");
        }

        /// <summary>
        /// Scans the installed decoder list for an entry whose FormatID equals the format's Guid;
        /// it returns null when none matches or the query throws, which makes SaveImageTmp fall
        /// back to imageFormat.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            try
            {
                ImageCodecInfo[] encoders = ImageCodecInfo.GetImageDecoders();
                foreach (ImageCodecInfo encoder in encoders)
                    if (encoder.FormatID == format.Guid) return encoder;
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Composites img and then imgUpdate, both at the top-left, onto a new transparent 32x32
        /// ARGB canvas at 72 dpi, and hands the canvas back through img. imgUpdate is drawn last,
        /// so it covers img where they overlap. Parts outside the canvas are cut off, and on an
        /// exception img is left as it was.
        /// </summary>
        public static void AddUpdateImage(ref Image img, Image imgUpdate)
        {
            try
            {
                Bitmap bmp = new Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmp.SetResolution(72, 72);
                Graphics gr = Graphics.FromImage(bmp);
                try
                {
                    gr.DrawImage(img, 0, 0);
                    gr.DrawImage(imgUpdate, 0, 0);
                }
                finally
                {
                    if ((gr != null))
                        gr.Dispose();
                }
                if (bmp != null)
                    img = bmp;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the text in white on a rounded gradient label in the bottom-right corner of img,
        /// changing the image in place. A null font defaults to Arial 12 bold. Any exception, such
        /// as Graphics.FromImage refusing an indexed-pixel image, ends the method silently.
        /// </summary>
        public static void AddTextWatermark(ref Image img, string imgText, Font imgTextFont, Color rectColor1, Color rectColor2)
        {
            try
            {
                if (imgTextFont == null)
                {
                    imgTextFont = new Font("Arial", 12, FontStyle.Bold);
                }
                Graphics g = Graphics.FromImage(img);
                SizeF textSize = g.MeasureString(imgText, imgTextFont);
                bool textBigger = false;
                // Labels are at least 50 wide; textBigger records that the box was widened so the
                // text can be centred in it below.
                if (textSize.Width < 50)
                {
                    textSize.Width = 50;
                    textBigger = true;
                }

                //Vertical
                float height = img.PhysicalDimension.Height;
                float width = img.PhysicalDimension.Width;
                float x = 3.0F;
                float y = height - textSize.Height + 1;
                //Horizontal
                if (textSize.Width < width)
                {
                    x = width - textSize.Width + 1;
                }

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                //Create a rectangle the size of the text you need.
                RectangleF baseRect = new RectangleF(x - 5, y - 5, textSize.Width + 3, textSize.Height + 3);
                Rectangle.Round(baseRect);

                Brush rectBrush = new System.Drawing.Drawing2D.LinearGradientBrush(baseRect, rectColor1, rectColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                var p = GetRoundedRectPath(baseRect, 5);
                g.FillPath(rectBrush, p);

                SolidBrush textBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
                // The default offset of -2 shifts the text slightly left. For a widened box, delta
                // centres the text: text 30 wide in the 50-wide box gives 25 - 15 - 3 = 7.
                float delta = -2;
                if (textBigger)
                {
                    var textMesure = g.MeasureString(imgText, imgTextFont);
                    float textWidth = textMesure.Width / 2;
                    float imgWidth = textSize.Width / 2;
                    delta = imgWidth - textWidth - 3;
                }
                g.DrawString(imgText, imgTextFont, textBrush, x + delta, y - 2);
                g.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a closed outline from four quarter arcs, clockwise from the top-left corner;
        /// GraphicsPath joins consecutive arcs with straight edges and CloseFigure adds the last
        /// one. A radius of zero gives a plain rectangle.
        /// </summary>
        public static System.Drawing.Drawing2D.GraphicsPath GetRoundedRectPath(RectangleF BaseRect, int cornersRadius)
        {
            RectangleF RoundRect;
            RoundRect = new RectangleF();

            System.Drawing.Drawing2D.GraphicsPath RetPath = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.Drawing2D.GraphicsPath With_1 = RetPath;
            if ((cornersRadius == 0))
            {
                With_1.AddRectangle(BaseRect);
            }
            else
            {
                // The arc square has a side of twice the radius and is moved to each corner in
                // turn by changing only X or Y.
                RoundRect = new RectangleF(BaseRect.Location, new SizeF(cornersRadius * 2, cornersRadius * 2));
                With_1.AddArc(RoundRect, 180, 90);
                RoundRect.X = (BaseRect.Right - (cornersRadius * 2));
                With_1.AddArc(RoundRect, 270, 90);
                RoundRect.Y = (BaseRect.Bottom - (cornersRadius * 2));
                With_1.AddArc(RoundRect, 0, 90);
                RoundRect.X = BaseRect.Left;
                With_1.AddArc(RoundRect, 90, 90);
            }

            With_1.CloseFigure();

            return RetPath;
        }

        /// <summary>
        /// Overwrites the file chosen in the dialog with a square JPEG of imageSizeSquare pixels:
        /// the image is fitted with ResizeImage, centred vertically on white and kept at the left
        /// edge. Example: 400x200 with size 100 becomes 100x50, drawn at y = 25; a 200x400 image
        /// becomes 50x100 at y = 0, with white on the right.
        /// </summary>
        public static void CreateImageWithNewSize(SaveFileDialog sfd, int imageSizeSquare)
        {
            Image img = GetImage(sfd.FileName);
            img = ResizeImage(imageSizeSquare, imageSizeSquare, img);
            int resizeimagehgt = img.Height;
            int vprt = (int)((imageSizeSquare - resizeimagehgt) / 2.0);
            Bitmap bmp = new Bitmap(imageSizeSquare, imageSizeSquare);
            Graphics gr = Graphics.FromImage(bmp);
            try
            {
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                gr.FillRectangle(new SolidBrush(Color.White), 0, 0, bmp.Width, bmp.Height);
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                gr.DrawImageUnscaled(img, 0, vprt);
            }
            finally
            {
                if ((gr != null))
                    gr.Dispose();
            }
            // Saving to the path that was just read works because GetImage released the file after
            // copying its contents.
            bmp.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

    }
}
