// Stand-in for Syncfusion's SfNavigationDrawer (assembly Syncfusion.SfNavigationDrawer.XForms): a Forms Grid
// showing ContentView, with DrawerContentView laid over it and visible only while IsOpen.
using Xamarin.Forms;

namespace Syncfusion.SfNavigationDrawer.XForms
{
    public class SfNavigationDrawer : Grid
    {
        public static readonly BindableProperty ContentViewProperty =
            BindableProperty.Create(nameof(ContentView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).Place((View)o, (View)n));
        public static readonly BindableProperty DrawerContentViewProperty =
            BindableProperty.Create(nameof(DrawerContentView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).Place((View)o, (View)n));
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfNavigationDrawer), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).ShowDrawer());
        public static readonly BindableProperty DrawerWidthProperty =
            BindableProperty.Create(nameof(DrawerWidth), typeof(double), typeof(SfNavigationDrawer), 200d,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).ShowDrawer());
        public static readonly BindableProperty DrawerHeightProperty =
            BindableProperty.Create(nameof(DrawerHeight), typeof(double), typeof(SfNavigationDrawer), -1d,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).ShowDrawer());

        public View ContentView { get => (View)GetValue(ContentViewProperty); set => SetValue(ContentViewProperty, value); }
        public View DrawerContentView { get => (View)GetValue(DrawerContentViewProperty); set => SetValue(DrawerContentViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public double DrawerWidth { get => (double)GetValue(DrawerWidthProperty); set => SetValue(DrawerWidthProperty, value); }
        public double DrawerHeight { get => (double)GetValue(DrawerHeightProperty); set => SetValue(DrawerHeightProperty, value); }

        /// <summary>Opens a closed drawer, closes an open one.</summary>
        public void ToggleDrawer()
        {
            IsOpen = !IsOpen;
        }

        void Place(View oldView, View newView)
        {
            if (oldView != null)
                Children.Remove(oldView);
            if (newView != null)
                Children.Add(newView);
            if (DrawerContentView != null)
                RaiseChild(DrawerContentView);
            ShowDrawer();
        }

        /// <summary>
        /// The drawer appears and vanishes at once here, and DrawerWidth and DrawerHeight become
        /// plain size requests on a view at the start edge; Syncfusion's control slides the drawer
        /// in and out with an animation.
        /// </summary>
        void ShowDrawer()
        {
            var drawer = DrawerContentView;
            if (drawer == null)
                return;
            drawer.IsVisible = IsOpen;
            drawer.HorizontalOptions = LayoutOptions.Start;
            drawer.WidthRequest = DrawerWidth;
            drawer.HeightRequest = DrawerHeight;
        }
    }
}
