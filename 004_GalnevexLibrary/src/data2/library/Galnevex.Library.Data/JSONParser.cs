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

    public bool GetNextPart(string tag) {
      return false;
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
        if (p < 0)
          return null;
        p++;
        int e = part.IndexOf("\"", p);
        return part.Substring(p, e - p);
      }
    }

  }

}
