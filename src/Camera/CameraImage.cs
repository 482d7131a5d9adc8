/*
 * Stores an image as a base64 string with its type, source file name and upload time. Static
 * helpers turn a file or a byte array into base64, and base64 back into a frozen WPF bitmap. The
 * file and byte converters catch exceptions and return an empty string or null instead of
 * throwing.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace TALDEZA.TaldeTro.Camera
{
    public class CameraImage
    {
        public string Type { get; set; }
        public string Data { get; set; }
        public string OriginalFileName { get; set; }
        public DateTime UploadTime { get; set; }

        public CameraImage()
        {
            Type = "";
            Data = "";
            OriginalFileName = "";
        }

        public static BitmapImage ConvertDataToImageSource(string base64data)
        {
            using (var stream = new MemoryStream(ConvertFromBase64(base64data)))
            {
                var img = new BitmapImage();

                img.BeginInit();
                img.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so the bitmap stays usable after
                // the using block disposes the stream.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                img.Freeze();

                return img;
            }
        }

        public static string ConvertFileToBase64(string filepath)
        {
            string base64 = "";
            try
            {
                // A missing path yields an empty string, the same result as a read failure.
                if (File.Exists(filepath))
                {
                    byte[] imageArray = File.ReadAllBytes(filepath);
                    base64 = CameraImage.ConvertToBase64(imageArray);
                }
            }
            catch (Exception)
            {
                base64 = "";
            }
             
            return base64;
        }

        public static string ConvertToBase64(byte[] imageData)
        {
            string base64 = "";
            try
            {
                // A null array throws here and is reported as an empty string.
                base64 = Convert.ToBase64String(imageData);
            }
            catch (Exception)
            {
                base64 = "";
            }
            return base64;
        }

        public static byte[] ConvertFromBase64(string imageData)
        {
            try
            {
                // Malformed base64 returns null rather than throwing.
                return Convert.FromBase64String(imageData);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
