using System.Drawing;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Sterownik dostarczający obrazy stron wydruku; implementuje go interfejs (np. WinForms), który ustawia Instance przy starcie
    /// </summary>
    public abstract class PrintImageDriver
    {
        private static PrintImageDriver instance;

        /// <summary>
        /// Sterownik używany przez PrintManager.Render
        /// </summary>
        public static PrintImageDriver Instance { get => instance; set => instance = value; }

        /// <summary>
        /// Funkcja tworząca pusty obraz jednej strony; rozdzielczość wybiera sterownik
        /// </summary>
        /// <param name="width">Szerokość strony [mm]</param>
        /// <param name="height">Wysokość strony [mm]</param>
        /// <returns>Obraz strony (np. Bitmap)</returns>
        public abstract Image CreateImage(float width, float height);
    }
}
