/*
 * Lists the dimensions that the four expense filter-tree settings can choose from, each an integer
 * code with a caption. InwestorBudowlany stores some of these codes as the defaults for the
 * Wydatki keys.
 */
using System.Collections.ObjectModel;
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class DrzewaFiltrow : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Settings hold these numbers rather than the captions, so changing a value changes the
    /// meaning of choices already stored.
    /// </summary>
    public const int Data = 1;
    public const int Etap = 2;
    public const int Rodzaj = 3;
    public const int DostawcaWykonawca = 4;
    public const int Platnosc = 5;
    public const int Status = 6;

    public DrzewaFiltrow()
    {
      Add(new DataFieldListItem(Data, "Daty wydatków"));
      Add(new DataFieldListItem(Etap, "Etapy budowy"));
      Add(new DataFieldListItem(Rodzaj, "Rodzaje opłat"));
      Add(new DataFieldListItem(DostawcaWykonawca, "Dostawcy i wykonawcy"));
      Add(new DataFieldListItem(Platnosc, "Formy zapłaty"));
      Add(new DataFieldListItem(Status, "Statusy"));
    }
  
  } // class DrzewaFiltrow

} // namespace Galnevex.InwestorBudowlany.Data
