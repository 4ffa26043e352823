using System.Drawing;

namespace TView.Properties
{
    /// <summary>
    /// The program's images. The art is missing: each is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Image Ximage
        {
            get { return new Bitmap(16, 12); }
        }
    }
}
