using MileTro.ViewModels;

using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LiveTvTabletView" /> class.
        /// </summary>
        public LiveTvTabletView()
        {
            InitializeComponent();
        }
    }
}
