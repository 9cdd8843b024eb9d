/*
 * Holds the two page orientations as list items, each pairing a numeric code with a display label.
 */
namespace Galnevex.WinForms
{
    public class PrintOrientation : System.Collections.ObjectModel.Collection<Galnevex.Library.Data.DataFieldListItem>
    {
        #region constants
        public const int Portrait = 0;
        public const int Landscape = 1;
        #endregion 
        /// <summary>
        /// Each new instance adds Portrait first and Landscape second, using the constants as item
        /// values.
        /// </summary>
        public PrintOrientation()
        {
            this.Add(new Galnevex.Library.Data.DataFieldListItem(Portrait, "Pionowa"));
            this.Add(new Galnevex.Library.Data.DataFieldListItem(Landscape, "Pozioma"));
        }

    }
}
