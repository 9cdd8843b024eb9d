using System.Drawing;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Strony wydruku jako obrazy Bitmap (podgląd, drukarka, załącznik wiadomości).
    /// </summary>
    public class PrintImageDriverImage : PrintImageDriver
    {
        /// <summary>
        /// Rozdzielczość obrazu strony [dpi]
        /// </summary>
        private const float Resolution = 200;

        public override Image CreateImage(float width, float height)
        {
            Bitmap bitmap = new Bitmap((int)(width * Resolution / 25.4f), (int)(height * Resolution / 25.4f));
            bitmap.SetResolution(Resolution, Resolution);
            return bitmap;
        }
    }
}
