/*
 * Reads string, number, boolean or null values from JSON text without building a tree. After
 * construction or Reset, the indexer searches the whole text. GetNextPart steps through the
 * objects of a named array one by one and narrows the indexer to the current object; Reset starts
 * the walk again.
 */
using System;
namespace Galnevex.Library.Data {

  public class JSONParser {

    string content;
    int contentPos;
    string part;

    public JSONParser(string content) {
      this.content = content;
      part = content;
    }

    public void Reset() {
      contentPos = 0;
      part = content;
    }

    // Kolejny obiekt tablicy "tag"; indeksator czyta wtedy wartości z tego obiektu.
    public bool GetNextPart(string tag) {
      // contentPos 0 means the walk has not started, so the first "tag" and the [ after it are
      // located.
      if (contentPos == 0) {
        int t = content.IndexOf("\"" + tag + "\"");
        if (t < 0)
          return false;
        contentPos = content.IndexOf('[', t);
        if (contentPos < 0)
          return false;
      }
      // Stops at the array's closing bracket when no object comes before it. Otherwise braces are
      // counted so nested objects stay inside the part.
      int b = content.IndexOfAny(new char[] { '{', ']' }, contentPos);
      if (b < 0 || content[b] == ']')
        return false;
      int e = b;
      for (int depth = 0; e < content.Length; e++) {
        if (content[e] == '{')
          depth++;
        else if (content[e] == '}' && --depth == 0)
          break;
      }
      part = content.Substring(b, e - b + 1);
      contentPos = e + 1;
      return true;
    }

    public string this[string name] {
      get {
        int p = part.IndexOf("\"" + name + "\":\"");
        if (p < 0) {
          p = part.IndexOf("\"" + name + "\": \"");
          if (p >= 0)
            p += name.Length + 4;
        } else
          p += name.Length + 3;
        if (p < 0) {
          // wartość bez cudzysłowów: liczba, true, false, null
          p = part.IndexOf("\"" + name + "\":");
          if (p < 0)
            return null;
          // Unquoted value: taken from after the colon up to the next comma, closing brace or
          // bracket, then trimmed, so "n": 5} gives 5.
          p += name.Length + 3;
          int v = part.IndexOfAny(new char[] { ',', '}', ']' }, p);
          return part.Substring(p, (v < 0 ? part.Length : v) - p).Trim();
        }
        // Quoted values are returned raw up to the next quote; escapes are not decoded here,
        // unlike in JSON's indexer.
        p++;
        int e = part.IndexOf("\"", p);
        return part.Substring(p, e - p);
      }
    }

  }

}
