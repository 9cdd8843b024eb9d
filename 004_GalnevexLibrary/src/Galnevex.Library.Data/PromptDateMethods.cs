/*
 * Lists the three choices of default entry date read by AccountingEditor.GetDate, pairing each
 * constant with the label shown to the user.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    public class PromptDateMethods : Collection<DataFieldListItem>
    {
        public const int Now = 0;
        public const int LikePeriod = 1;
        public const int Last = 2;
        
        public PromptDateMethods()
        {            
            Add(new DataFieldListItem(Now, "Aktualna"));
            Add(new DataFieldListItem(LikePeriod, "Zgodna z ustawionym miesiącem"));
            Add(new DataFieldListItem(Last, "Zgodna z ostatnio dodanym wpisem"));            
        }
    }
}
