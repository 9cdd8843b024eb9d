/*
 * Keeps an ordered list of grid entries keyed by their text. Setting a text that already exists
 * updates that entry in place, and a new text appends an entry. Entries are read by position or
 * enumerated in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data {

  public class GridInformations {

    Collection<GridInformation> gridInformations;

    public GridInformations() {
      gridInformations = new Collection<GridInformation>();
    }

    /// <summary>
    /// Linear search that updates the first entry with the same Text and returns it, so texts stay
    /// unique and the order is unchanged.
    /// </summary>
    public GridInformation Set(string text, string value, string imageFileName) {
      foreach (GridInformation gridInformation in this.gridInformations) {
        if (gridInformation.Text == text) {
          gridInformation.Value = value;
          gridInformation.ImageFileName = imageFileName;
          return gridInformation;
        }
      }
      GridInformation newGridInformation = new GridInformation(text, value, imageFileName);
      this.gridInformations.Add(newGridInformation);
      return newGridInformation;
    }

    public int Count {
      get { return this.gridInformations.Count; }
    }

    public bool IsEmpty {
      get { return Count.Equals(0); }
    }

    public GridInformation this[int index] {
      get { return this.gridInformations[index]; }
    }

    /// <summary>
    /// Non-generic enumerator that still lets foreach walk the entries in insertion order.
    /// </summary>
    public System.Collections.IEnumerator GetEnumerator() {
      return gridInformations.GetEnumerator();
    }

  }

}
