/*
 * Keeps a list of grids that follow a selection elsewhere and reopens them with a new filter.
 * Refresh by condition sets a grid's user where clause. Refresh by identity filters attachment
 * grids by their KEY column and other grids through FilterId; the identity-only overload applies
 * this to every registered grid.
 */
using System.Collections;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data {

  public class GridPreview {
    
    Collection<Grid> grids;

    public GridPreview() {
      grids = new Collection<Grid>();
    }

    public void Add(Grid grid) {
      grids.Add(grid);
    }
    
    public void Clear() {
      grids.Clear();
    }

    public void Refresh(Grid grid, string conditional) {
      grid.SetWhere(GridWhere.User, conditional);
      grid.Open();
    }

    public void Refresh(Grid grid, long identity) {
      grid.FilterId = identity;
      if (grid.Attachments) {
        grid.SetWhere(GridWhere.User, DataFunctions.WhereIdentity("KEY", identity));
        grid.SetWhere(GridWhere.Filter, "");
      }
      else
        grid.FilterId = identity;
      grid.Open();
    }

    public void Refresh(long identity) {
      foreach (Grid grid in grids)
        Refresh(grid, identity);
    }

    public IEnumerator GetEnumerator() {
      return grids.GetEnumerator();
    }

    public Grid this[int index] {
      get { return grids[index]; }
    }
    
    public int Count {
      get { return grids.Count; }
    }

  }

}
