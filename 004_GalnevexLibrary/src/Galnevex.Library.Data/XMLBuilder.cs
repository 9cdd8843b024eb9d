using System.Xml;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Budowa pliku XML. Zamknięcie elementu głównego zapisuje plik "nazwa.xml" w katalogu programu.
    /// </summary>
    public class XMLBuilder
    {
        private XmlDocument document;
        private XmlNode current;

        public XMLBuilder()
        {
            document = new XmlDocument();
            current = document;
        }

        /// <summary>
        /// Otwórz element o podanej nazwie.
        /// </summary>
        public void Open(string name)
        {
            current = current.AppendChild(document.CreateElement(name));
        }

        /// <summary>
        /// Dodaj znacznik z wartością do otwartego elementu.
        /// </summary>
        public void Add(string name, object value)
        {
            current.AppendChild(document.CreateElement(name)).InnerText = value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Zamknij otwarty element.
        /// </summary>
        public void Close(string name)
        {
            current = current.ParentNode;
            if (current == document)
            {
                document.Save(Utils.CurrentPath + name + ".xml");
            }
        }
    }
}
