using System.Xml;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Odczyt pliku XML: kolejne części (elementy o podanej nazwie) i wartości ich znaczników.
    /// </summary>
    public class XMLParser
    {
        private XmlDocument document;
        private XmlNodeList parts;
        private string partName;
        private int partIndex;

        public XMLParser()
        {
            document = new XmlDocument();
        }

        /// <summary>
        /// Wczytaj plik XML.
        /// </summary>
        /// <param name="fileName">Ścieżka do pliku</param>
        public void Load(string fileName)
        {
            document.Load(fileName);
            partName = null;
        }

        /// <summary>
        /// Przejdź do następnego elementu o podanej nazwie.
        /// </summary>
        /// <returns>False, gdy nie ma już takiego elementu.</returns>
        public bool GetNextPart(string name)
        {
            if (name != partName)
            {
                partName = name;
                parts = document.GetElementsByTagName(name);
                partIndex = 0;
            }
            else
            {
                partIndex++;
            }
            return partIndex < parts.Count;
        }

        /// <summary>
        /// Zawartość znacznika w bieżącym elemencie; pusty tekst, gdy go nie ma.
        /// </summary>
        public string this[string name]
        {
            get
            {
                XmlElement element = partIndex < parts.Count ? parts[partIndex][name] : null;
                return element != null ? element.InnerText : "";
            }
        }
    }
}
