using System.Drawing;

namespace FreeApkDownloader.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The card's default icon: a blank 48x48 placeholder.
        /// </summary>
        internal static Bitmap android
        {
            get
            {
                return new Bitmap(48, 48);
            }
        }
    }
}
