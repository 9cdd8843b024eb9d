/*
 * Holds a key and a display value for list entries, keeping the key as text whether it was given
 * as a string or a number. Id parses the key back through Utils.ToLong, and ToString returns the
 * value, so anything that shows the object through ToString shows the value rather than the key.
 */
namespace Galnevex.Library.Data
{
    public class DataFieldListItem
    {
        private string key;
        private string value;

        public DataFieldListItem(
            string key
            , string value)
        {
            this.key = key;
            this.value = value;
        }

        public DataFieldListItem(
            long id,
            string value)
        {
            this.key = id.ToString();
            this.value = value;
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        public long Id
        {
            get
            {
                return Utils.ToLong(key);
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
        }

        public override string ToString()
        {
            return value;
        }
    }
}
