/*
 * An immutable record of a database file path, a display name and a timestamp. ToString returns
 * the name, so controls that show items by their ToString text display the name.
 */
using System;

namespace Galnevex.Library.Data
{
    public class DataBaseItem
    {
        private string fileName;
        private string name;
        private DateTime dateTime;

        public DataBaseItem(string fileName, string name, DateTime dateTime)
        {
            this.fileName = fileName;
            this.name = name;
            this.dateTime = dateTime;
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public DateTime DateTime
        {
            get { return this.dateTime; }
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
