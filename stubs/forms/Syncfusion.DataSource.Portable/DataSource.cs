// Stand-in for Syncfusion.DataSource's DataSource: the view of a list control's items that the
// app reads (DisplayItems, in the order the list shows them).
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public IEnumerable Source { get; set; }

        public IList DisplayItems
        {
            get
            {
                var items = new List<object>();
                if (Source != null)
                    foreach (var item in Source)
                        items.Add(item);
                return items;
            }
        }
    }
}
