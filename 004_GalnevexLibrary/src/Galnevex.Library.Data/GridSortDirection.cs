/*
 * Two-item choice list for sort direction: 0 for ascending and 1 for descending.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data {

  public class GridSortDirection : Collection<DataFieldListItem> {

    public GridSortDirection() {
      Add(new DataFieldListItem(0, "Rosnąco"));
      Add(new DataFieldListItem(1, "Malejąco"));
    }

  }


}
