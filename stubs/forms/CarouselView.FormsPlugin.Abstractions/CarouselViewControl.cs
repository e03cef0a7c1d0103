// Stand-in for the CarouselView plugin's CarouselViewControl (assembly CarouselView.FormsPlugin.Abstractions): a
// Forms ContentView holding ItemsSource, ItemTemplate and Position. It shows the item at Position (the item
// itself when it is a View, else the ItemTemplate's view bound to it) and raises PositionSelected and
// Scrolled when Position changes. Swiping is the device's work: the app moves it by setting Position.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Only Horizontal exists here, while the plugin also has Vertical. Orientation is held and
    /// never read.
    /// </summary>
    public enum CarouselViewOrientation { Horizontal }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        // How far the move to the new position has gone, in percent.
        public double NewValue { get; set; }
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).Show());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position),
            typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged());
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation),
            typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators),
            typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled),
            typeof(bool), typeof(CarouselViewControl), true);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public CarouselViewOrientation Orientation { get => (CarouselViewOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        /// <summary>
        /// ShowIndicators and IsSwipeEnabled are only held. No indicators are drawn, and there is
        /// no swipe here for IsSwipeEnabled to turn off.
        /// </summary>
        public bool ShowIndicators { get => (bool)GetValue(ShowIndicatorsProperty); set => SetValue(ShowIndicatorsProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }

        // The item at Position, or null when there is none.
        public object CurrentItem => ItemsSource?.Cast<object>().ElementAtOrDefault(Position);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        void OnItemsSourceChanged(object oldItems, object newItems)
        {
            if (oldItems is INotifyCollectionChanged o)
                o.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged n)
                n.CollectionChanged += OnItemsChanged;
            Show();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Show();

        void OnPositionChanged()
        {
            Show();
            // Raised once at 100, right after the new item is shown, because the move completes at
            // once. The plugin raises Scrolled repeatedly while a swipe is under way.
            Scrolled?.Invoke(this, new ScrolledEventArgs { NewValue = 100 });
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = Position });
        }

        void Show()
        {
            var item = CurrentItem;
            if (item is View view)
                Content = view;
            else if (item != null && ItemTemplate != null)
            {
                var shown = ItemTemplate.CreateContent();
                view = shown as View ?? (shown as ViewCell)?.View;
                if (view != null)
                    view.BindingContext = item;
                Content = view;
            }
            else
                Content = null;
        }
    }
}
