using System;
using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// Turns an Image into the IPictureDisp that ribbon image callbacks return. AxHost makes the
    /// OLE picture; where the runtime has no OLE (Mono), a picture object holding the Image is
    /// returned instead.
    /// </summary>
    internal class ImageConverter : AxHost
    {
        private ImageConverter()
            : base(string.Empty)
        {
        }

        public static IPictureDisp Convert(Image image)
        {
            try
            {
                return (IPictureDisp)GetIPictureDispFromPicture(image);
            }
            catch (NotImplementedException)
            {
                return new Picture(image);
            }
        }

        /// <summary>
        /// A picture without an OLE handle; the host reads Image.
        /// </summary>
        public sealed class Picture : IPictureDisp
        {
            public Picture(Image image)
            {
                Image = image;
            }

            public Image Image { get; private set; }

            public int Handle
            {
                get { return 0; }
            }
        }
    }
}
