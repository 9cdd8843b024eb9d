/*
 * Choices for the term unit: with Miesiace the term counts months, while with Lata
 * KalkulatorKredytowy multiplies it by 12.
 */
using System.Collections.ObjectModel;
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class KalkulatorKredytowyRodzajOkresu : Collection<DataFieldListItem>
  {
    public const int Miesiace = 1;
    public const int Lata = 2;

    public KalkulatorKredytowyRodzajOkresu()
    {
      Add(new DataFieldListItem(Miesiace, "Miesięcy"));
      Add(new DataFieldListItem(Lata, "Lat"));
    }

  } // class KalkulatorKredytowyRodzajOkresu

} // namespace Galnevex.InwestorBudowlany.Data
