/*
 * Plain holder of a text, a value and an image file name. Each is set by the constructor and can
 * be changed through its property; there is no other logic.
 */
namespace Galnevex.Library.Data {

  public class GridInformation {

    string text;
    string value;
    string imageFileName;

    public GridInformation(string text, string value, string imageFileName) {
      this.text = text;
      this.value = value;
      this.imageFileName = imageFileName;
    }

    public string Text {
      get { return text; }
      set { text = value; }
    }

    public string Value {
      get { return value; }
      set { this.value = value; }
    }

    public string ImageFileName {
      get { return imageFileName; }
      set { imageFileName = value; }
    }

  }

}
