/*
 * Choices for how expense dates are suggested, either today's date or the date of the last entry,
 * stored under Wydatki/PodpowiadanieDat with Ostatnia as the default.
 */
using System.Collections.ObjectModel;
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class PodpowiadanieDat : Collection<DataFieldListItem>
  {
    public const int Aktualna = 1;
    public const int Ostatnia = 2;

    public PodpowiadanieDat()
    {
      Add(new DataFieldListItem(Aktualna, "Aktualna"));
      Add(new DataFieldListItem(Ostatnia, "Jak przy ostatnim wpisie"));
    }
  
  } // class PodpowiadanieDat

} // namespace Galnevex.InwestorBudowlany.Data
