/*
 * Loads a picture from a path or pack URI; a path that cannot be loaded gives null.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.UI
{
    public static class ImageExtension
    {
        public static ImageSource GetBitmapSource(this string path)
        {
            try
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch
            {
                return null;
            }
        }
    }
}
