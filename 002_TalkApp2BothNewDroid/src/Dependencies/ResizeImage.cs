/*
 * Dependency-service image resizer that decodes bytes into an Android Bitmap, scales it and
 * re-encodes it as JPEG at quality 92. Resize scales to an exact width and height and may change
 * the aspect ratio. LimitResize keeps the aspect ratio and caps the longer side.
 */
using System;
using System.IO;
using System.Linq;
using TalkApp2BothNew.Interfaces;
using Android.Graphics;
[assembly: Xamarin.Forms.Dependency(typeof(TalkApp2BothNew.Droid.Dependencies.ResizeImage))]

namespace TalkApp2BothNew.Droid.Dependencies
{
    public class ResizeImage : IResizeImage
    {
        public byte[] Resize(byte[] imageData, int hopeWidth, int hopeHeight)
        {
            Bitmap image = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            // The false argument turns off bilinear filtering while scaling.
            Bitmap new_image = Bitmap.CreateScaledBitmap(image, hopeWidth, hopeHeight, false);
            using (var stream = new MemoryStream())
            {
                new_image.Compress(Bitmap.CompressFormat.Jpeg, 92, stream);
                return stream.ToArray();
            }
        }

        public byte[] LimitResize(byte[] imageData, int maxWidthHeight)
        {
            //Convert Byte[] to Bitmap
            Bitmap image = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            int finalWidth;
            int finalHeight;
            Bitmap final_image;
            byte[] final_imagedata;

            //If the size is smaller than limit, don't resize
            if (image.Width <= maxWidthHeight && image.Height <= maxWidthHeight)
            {
                using (var stream = new MemoryStream())
                {
                    image.Compress(Bitmap.CompressFormat.Jpeg, 92, stream);
                    final_imagedata = stream.ToArray();
                }
            }
            else
            {
                if (image.Width > image.Height) //寬大於高
                {
                    finalWidth = maxWidthHeight;
                    // Example: a 4000x3000 image with a limit of 1000 gives width 1000 and height
                    // 1000*3000/4000 = 750. The double division keeps the fraction until
                    // Convert.ToInt32 rounds it.
                    finalHeight = Convert.ToInt32((finalWidth * image.Height) / (double)image.Width);
                }
                else
                {
                    // Square and taller images cap the height instead, so a 3000x4000 image with a
                    // limit of 1000 becomes 750x1000.
                    finalHeight = maxWidthHeight;
                    finalWidth = Convert.ToInt32((finalHeight * image.Width) / (double)image.Height);
                }
                final_image = Bitmap.CreateScaledBitmap(image, finalWidth, finalHeight, false);
                using (var stream = new MemoryStream())
                {
                    final_image.Compress(Bitmap.CompressFormat.Jpeg, 92, stream);
                    final_imagedata = stream.ToArray();
                }
            }
            return final_imagedata;
        }
    }
}
