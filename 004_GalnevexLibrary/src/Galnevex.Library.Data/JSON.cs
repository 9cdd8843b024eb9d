/*
 * Builds JSON text line by line in a StringBuilder, or holds JSON given as a string, read from a
 * stream or loaded from a file. It can also read back one string value by name. Builder calls must
 * nest: Open or OpenTable comes before the entries of an object or array, and Close or CloseTable
 * after them, while the tab prefix grows and shrinks to match. ToString appends the root's closing
 * brace.
 */
using System;
using System.Text;
using System.IO;

namespace Galnevex.Library.Data {

  public class JSON {

    private StringBuilder json;
    /// <summary>
    /// True until something is written at the current level; it decides whether the previous line
    /// needs a trailing comma.
    /// </summary>
    private bool first;
    private string space;
    private string end; // Zamknięcie obiektu budowanego przez Add; treść podana lub wczytana jest już pełna

    public JSON() {
      json = new StringBuilder();
      json.AppendLine("{");
      space = "\t";
      first = true;
      end = "}";
    }

    /// <summary>
    /// Given content is taken as complete. end is left unset, and a null string adds nothing when
    /// ToString concatenates it.
    /// </summary>
    public JSON(string content) {
      json = new StringBuilder();
      json.AppendLine(content);
      first = false;
    }

    public JSON(Stream content) {
      json = new StringBuilder();
      json.AppendLine(Utils.StreamToString(content));
      first = false;
    }

    public void Open(string name = "") {
      // The comma goes on the line already written: its trailing newline is removed, then "," and
      // a new newline are appended, so the last entry never has a comma after it.
      if (!first) {
        json.Remove(json.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        json.AppendLine(",");
      }
      if (name != "")
        json.AppendLine(space + "\"" + name + "\": {");
      else
        json.AppendLine(space + "{");
      space += "\t";
      first = true;
    }

    public void OpenTable(string name = "") {
      if (!first) {
        json.Remove(json.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        json.AppendLine(",");
      }
      if (name != "")
        json.AppendLine(space + "\"" + name + "\": [");
      else
        json.AppendLine(space + "[");
      space += "\t";
      first = true;
    }

    public void Close() {
      space = space.Substring(0, space.Length - 1);
      json.AppendLine(space + "}");
    }

    public void CloseTable() {
      space = space.Substring(0, space.Length - 1);
      json.AppendLine(space + "]");
    }

    /// <summary>
    /// Skips empty values unless required: false, 0 and empty or blank strings are dropped, while
    /// required ones write "0" or an empty string. Booleans become "1" or "0", and every value,
    /// numbers included, is written as a quoted string. Null is written as a bare null even when
    /// not required.
    /// </summary>
    public void Add(string name, object value, bool required = false) {

      string v = "";

      if (value is bool) {
        if ((bool)value)
          v = "1";
        else if (required && !(bool)value)
          v = "0";
      } else if (value is int) {
        if (required || (!required && (int)value != 0))
          v = value.ToString();
      } else if (value is long) {
        if (required || (!required && (long)value != 0))
          v = value.ToString();
      } else if (value != null) {
        v = value.ToString().Trim();
      } else
        v = null;

      if (!required && v == "")
        return;

      if (!first) {
        json.Remove(json.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        json.AppendLine(",");
      }

      // Backslash is escaped first so the backslashes added for quotes, CR, LF and tab are not
      // doubled; a"b becomes "a\"b".
      if (v == null)
        json.AppendLine(space + "\"" + name + "\": null");
      else
        json.AppendLine(space + "\"" + name + "\": \"" + v.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t") + "\"");
      first = false;

    }

    public void Save(string fileName) {
      File.WriteAllText(fileName, ToString());
    }

    /// <summary>
    /// Loaded text is complete JSON, so end is cleared to stop ToString adding a second closing
    /// brace.
    /// </summary>
    public void Load(string fileName) {
      json.Clear();
      json.Append(File.ReadAllText(fileName));
      end = "";
    }

    public Stream ToStream() {
      return null;
    }

    public override string ToString() {
      return json.ToString() + end;
    }

    /// <summary>
    /// Finds the first "name": followed by a quote, with or without one space after the colon,
    /// anywhere in the text. Nesting is ignored. It returns the string value unescaped, or null if
    /// the name is absent.
    /// </summary>
    public string this[string name] {
      get {
        string j = json.ToString();
        int p = j.IndexOf("\"" + name + "\":\"");
        if (p < 0) {
          p = j.IndexOf("\"" + name + "\": \"");
          if (p >= 0)
            p += name.Length + 4;
        } else
          p += name.Length + 3;
        if (p < 0)
          return null;
        p++;
        StringBuilder value = new StringBuilder();
        // Reads up to the first unescaped quote. \n, \r and \t become control characters, and any
        // other escaped character is kept as is, so \" gives a quote and \\ a backslash.
        for (; j[p] != '"'; p++) {
          if (j[p] == '\\') {
            p++;
            value.Append(j[p] == 'n' ? '\n' : j[p] == 'r' ? '\r' : j[p] == 't' ? '\t' : j[p]);
          } else
            value.Append(j[p]);
        }
        return value.ToString();
      }
    }

  }

}
