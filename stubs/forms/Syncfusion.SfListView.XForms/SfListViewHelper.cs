// Stand-in for Syncfusion's SfListViewHelper / VisualContainer (assembly Syncfusion.SfListView.XForms):
// the container that holds a list's item views, with the total length of its rows (TotalExtent).
namespace Syncfusion.ListView.XForms.Control
{
    public class VisualContainer
    {
        readonly SfListView listView;

        internal VisualContainer(SfListView listView) { this.listView = listView; }

        public double TotalExtent => listView.TotalExtent;
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    using Syncfusion.ListView.XForms.Control;

    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(SfListView listView) => new VisualContainer(listView);
    }
}
