/*
 * Exposes image format conversion, image resizing and Word-to-HTML conversion to COM clients
 * through a dispatch interface and the class that implements it. Every public method catches its
 * own exceptions and reports the outcome as a string: "True" on success, or "Error: " followed by
 * a reason. The image methods load the source into a GDI+ bitmap, choose the output format from
 * the destination path's last extension, and save. The two resize methods share getImageFormat,
 * while saveImageInNewFormat picks an encoder through getEncoderInfo. The Word conversion drives
 * Word entirely by late binding through its ProgID.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;

namespace NavisionUtils
{
    /// <summary>
    /// Navision utils interface.
    /// </summary>
    [Guid("E404FB4B-4CC4-4f95-9AEB-9C4C28064635")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface NavisionUtilsInterface
    {
        /// <summary>
        /// Saves an image in a new file format.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="quality">Results file quality, from 1% (lowest) to 100% (highest).</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        [DispId(1)]
        string saveImageInNewFormat(string filePath, string destinationPath, int quality);

        /// <summary>
        /// Resizes an image and saves it to a new file.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="width">New image width.</param>
        /// <param name="height">New image height.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        [DispId(2)]
        string resizeImage(string filePath, string destinationPath, int width, int height);

        /// <summary>
        /// Resizes an image and saves it to a new file, using a percentage.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="percent">New image percentage, based on original image.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        [DispId(3)]
        string resizeImagePercentage(string filePath, string destinationPath, float percent);

        /// <summary>
        /// Converts a word file into a HTML file.
        /// </summary>
        /// <param name="wordFilePath">Storage path for the word file.</param>
        /// <param name="htmlFilePath">Destination path for the HTML file.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        [DispId(4)]
        string convertWordHTML(string wordFilePath, string htmlFilePath);
    }

    /// <summary>
    /// Navision utils implementation.
    /// </summary>
    [Guid("D47DE32A-2451-4519-95C1-C5296CF5A055")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("NavisionUtils.NavisionUtils")]
    public class NavisionUtils : NavisionUtilsInterface
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public NavisionUtils()
        {
        }

        /// <summary>
        /// Saves an image in a new file format.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="quality">Results file quality, from 1% (lowest) to 100% (highest).</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        public string saveImageInNewFormat(string filePath, string destinationPath, int quality)
        {
            string returnValue = "False";
            bool foundCodec = false;
            // Declared outside the try so the finally block can release the source bitmap on every
            // path, including after an exception.
            Bitmap bitMap = null;

            try
            {
                // Load image
                bitMap = new Bitmap(filePath);

                // Get image extention
                string[] partsResult = destinationPath.Split('.');
                // The extension is whatever follows the last dot of the destination path,
                // lower-cased, so "out\Photo.JPG" gives "jpg". A dot in a folder name with none in
                // the file name gives something like "b\file", which matches no codec below.
                string extention = partsResult[partsResult.Length - 1].ToLowerInvariant();

                // Create the quality encoder
                EncoderParameter encoderParam = new EncoderParameter(Encoder.Quality, (long)quality);

                // Create the info about the codec
                ImageCodecInfo encoderInfo = null;

                // Get codec to use
                if ((extention == "jpeg") || (extention == "jpg"))
                {
                    // Encoders are looked up by MIME type among those GDI+ has installed; any
                    // extension not listed in this chain leaves encoderInfo null.
                    encoderInfo = getEncoderInfo("image/jpeg");
                }
                else if (extention == "bmp")
                {
                    encoderInfo = getEncoderInfo("image/bmp");
                }
                else if (extention == "gif")
                {
                    encoderInfo = getEncoderInfo("image/gif");
                }
                else if ((extention == "tiff") || (extention == "tif"))
                {
                    encoderInfo = getEncoderInfo("image/tiff");
                }
                else if (extention == "png")
                {
                    encoderInfo = getEncoderInfo("image/png");
                }

                // Check if codec was found
                if (encoderInfo == null)
                    foundCodec = false;
                else
                    foundCodec = true;

                // Save image, with quality
                if (foundCodec)
                {
                    // Quality is the only encoder parameter and is passed through as given, with
                    // no range check.
                    EncoderParameters encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = encoderParam;
                    // The source bitmap is still open when this save runs, so GDI+ still holds its
                    // file; a destinationPath equal to filePath fails here and comes back as an
                    // error string.
                    bitMap.Save(destinationPath, encoderInfo, encoderParams);

                    returnValue = "True";
                }
                else
                {
                    // Reached when the extension is not jpeg, jpg, bmp, gif, tiff, tif or png. The
                    // source has already been loaded by this point, so a missing source file
                    // reports its own exception instead of this text.
                    returnValue = "Error: Encoding";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from loading, lookup or saving are folded into the returned text
                // rather than passed to the COM caller.
                returnValue = "Error: " + ex.Message;
            }
            finally
            {
                // Release the original image
                if (bitMap != null)
                    bitMap.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Get codec info.
        /// </summary>
        /// <param name="mimeType">Mime type of theimaging codec.</param>
        /// <returns>Returns the iamge codec information.</returns>
        private ImageCodecInfo getEncoderInfo(string mimeType)
        {
            // Scans the encoders GDI+ reports and returns the first whose MIME type matches
            // exactly and case-sensitively. Null tells the caller that no such encoder exists.
            ImageCodecInfo[] encoders= ImageCodecInfo.GetImageEncoders(); 
            for ( int i = 0; i < encoders.Length; i++)
            {
                if ( encoders[i].MimeType == mimeType)
                    return encoders[i]; 
            }
            return null;
        }

        /// <summary>
        /// Get image format.
        /// </summary>
        /// <param name="filePath">Path whose extention names the format.</param>
        /// <returns>Returns the image format for the extention, PNG for any other extention.</returns>
        private ImageFormat getImageFormat(string filePath)
        {
            string[] partsResult = filePath.Split('.');
            string extention = partsResult[partsResult.Length - 1].ToLowerInvariant();

            if ((extention == "jpeg") || (extention == "jpg"))
                return ImageFormat.Jpeg;
            else if (extention == "bmp")
                return ImageFormat.Bmp;
            else if (extention == "gif")
                return ImageFormat.Gif;
            else if ((extention == "tiff") || (extention == "tif"))
                return ImageFormat.Tiff;
            // Fallback for png and for every unrecognised extension, so the resize methods always
            // write something: "thumb.webp" is written as PNG data under that name.
            return ImageFormat.Png;
        }

        /// <summary>
        /// Resizes an image and saves it to a new file.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="width">New image width.</param>
        /// <param name="height">New image height.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        public string resizeImage(string filePath, string destinationPath, int width, int height)
        {
            string returnValue = "False";
            // Kept outside the try so finally can release it if loading succeeds but a later step
            // throws.
            Image image = null;

            try
            {
                // Original image
                image = new Bitmap(filePath);
                int imageWidth = image.Width;
                int imageHeight = image.Height;

                // The image is fitted inside the width-by-height box with its aspect ratio kept.
                // Each axis gets its own ratio, and the smaller of the two is applied to both.
                float scaleImage = 0;
                float scalePercentW = 0;
                float scalePercentH = 0;

                // Calculate scale percentage for Width
                scalePercentW = ((float)width / (float)imageWidth);
                
                // Calculate scale percentage for Height
                scalePercentH = ((float)height / (float)imageHeight);

                // Get scale for image
                if (scalePercentH < scalePercentW)
                    scaleImage = scalePercentH;
                else
                    scaleImage = scalePercentW;

                // Example: 800x600 into a 400x400 box gives ratios 0.5 and 0.667, so the scale is
                // 0.5 and the result is 400x300. A box larger than the source enlarges it: 100x50
                // into 400x400 gives 400x200.
                int newImageWidth = (int)(imageWidth * scaleImage);
                // Casting to int truncates, so a scaled 33.9 becomes 33. A size that ends at 0 or
                // below makes the Bitmap constructor throw, which returns as an error string.
                int newImageHeight = (int)(imageHeight * scaleImage);

                // New image
                Bitmap newBitmap = new Bitmap(newImageWidth, newImageHeight);

                // Create the scale for the new image
                Graphics scale = Graphics.FromImage(newBitmap);
                // DrawImage stretches the whole source into the new size at the top-left corner,
                // using high-quality bicubic interpolation.
                scale.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                scale.DrawImage(image, 0, 0, newImageWidth, newImageHeight);

                scale.Dispose();
                // The source is released before saving, which frees the file GDI+ keeps open, so
                // destinationPath may be the same as filePath.
                image.Dispose();

                // Save image
                newBitmap.Save(destinationPath, getImageFormat(destinationPath));

                // Dispose object
                newBitmap.Dispose();

                returnValue = "True";
            }
            catch (Exception ex)
            {
                returnValue = "Error: " + ex.Message;
            }
            finally
            {
                // Release the original image
                if (image != null)
                    image.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Resizes an image and saves it to a new file, using a percentage.
        /// </summary>
        /// <param name="filePath">Storage path for the original file.</param>
        /// <param name="destinationPath">Destination path for the resulting file.</param>
        /// <param name="percent">New image percentage, based on original image.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        public string resizeImagePercentage(string filePath, string destinationPath, float percent)
        {
            string returnValue = "False";
            Image image = null;

            try
            {
                // Original image
                image = new Bitmap(filePath);
                int imageWidth = image.Width;
                int imageHeight = image.Height;

                // Create scale
                float scaleImage = percent / 100;

                // percent is a whole percentage, not a fraction: 50 gives scale 0.5, so 800x600
                // becomes 400x300, and 150 enlarges it to 1200x900. Truncation to int applies, and
                // a size that ends at 0 makes the Bitmap constructor throw, returned as an error
                // string.
                int newImageWidth = (int)(imageWidth * scaleImage);
                int newImageHeight = (int)(imageHeight * scaleImage);
                
                // New image
                Bitmap newBitmap = new Bitmap(newImageWidth, newImageHeight);

                // Create the scale for the new image
                Graphics scale = Graphics.FromImage(newBitmap);
                scale.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                scale.DrawImage(image, 0, 0, newImageWidth, newImageHeight);

                scale.Dispose();
                // Released before the save, as in resizeImage, so that writing over the source
                // path is not blocked by the open file.
                image.Dispose();

                // Save image
                newBitmap.Save(destinationPath, getImageFormat(destinationPath));

                // Dispose object
                newBitmap.Dispose();

                returnValue = "True";
            }
            catch (Exception ex)
            {
                returnValue = "Error: " + ex.Message;
            }
            finally
            {
                // Release the original image
                if (image != null)
                    image.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Converts a word file into a HTML file.
        /// </summary>
        /// <param name="wordFilePath">Storage path for the word file.</param>
        /// <param name="htmlFilePath">Destination path for the HTML file.</param>
        /// <returns>Returns the value "True" if the action was successfull, otherwise returns an error message.</returns>
        public string convertWordHTML(string wordFilePath, string htmlFilePath)
        {
            string returnValue = "False";

            try
            {
                // Figure out what the output format is
                int format = 8; // wdFormatHTML
                string[] partsResult = htmlFilePath.Split('.');
                // Uses the same last-dot extension rule as the image methods. Only "mhtml" selects
                // the web archive format; every other extension, including "mht" and "htm", keeps
                // the HTML format.
                string extention = partsResult[partsResult.Length - 1].ToLowerInvariant();

                if (extention == "mhtml")
                {
                    format = 9; // wdFormatWebArchive
                }
                else
                {
                    format = 8; // wdFormatHTML
                }
                
                // Create the automation type for Word
                Type wordType = Type.GetTypeFromProgID("Word.Application");

                // Create an instance of Word
                object wordInstance = Activator.CreateInstance(wordType);

                // Pass this to the documents member of Word
                object docs = wordType.InvokeMember("Documents",
                    System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public, null, wordInstance, new object[] { });

                // Figure out what kind of type this property is
                Type docsType = docs.GetType();

                // Invoke this function to open Word document passing 1 parameter: Path 
                object doc = docsType.InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.OptionalParamBinding,
                    null, docs, new object[] { wordFilePath });

                // Get the document type (to invoke SaveAs)
                Type docType = doc.GetType();

                // Invoke the SaveAs method on the opened document
                docType.InvokeMember("SaveAs", System.Reflection.BindingFlags.InvokeMethod
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.OptionalParamBinding,
                    null, doc, new object[] { htmlFilePath, format });

                // Invoke the Quit member
                wordType.InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.OptionalParamBinding,
                    null, wordInstance, new object[] { });

                // Reaching this line means Word opened wordFilePath, saved it through SaveAs with
                // the path and format as its first two arguments, and quit. Every call above is
                // late-bound by name with IgnoreCase, and OptionalParamBinding lets Open and
                // SaveAs receive only their leading arguments while Word applies defaults to the
                // rest.
                returnValue = "True";
            }
            catch (Exception ex)
            {
                // If Word's ProgID is not registered, GetTypeFromProgID returns null and
                // CreateInstance throws, so that case also arrives here as an error string.
                returnValue = "Error: " + ex.Message;
            }

            return returnValue;
        }
    }
}
