/*
 * Choices for the instalment type; Rowne is listed first though its code is 2, and
 * KalkulatorKredytowy uses Rowne as its default.
 */
using System.Collections.ObjectModel;
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class KalkulatorKredytowyRodzajRat : Collection<DataFieldListItem>
  {
    public const int Malejace = 1;
    public const int Rowne = 2;

    public KalkulatorKredytowyRodzajRat()
    {
      Add(new DataFieldListItem(Rowne, "Równe"));
      Add(new DataFieldListItem(Malejace, "Malejące"));
    }
  
  } // class KalkulatorKredytowyRodzajRat
  
} // namespace Galnevex.InwestorBudowlany.Data
