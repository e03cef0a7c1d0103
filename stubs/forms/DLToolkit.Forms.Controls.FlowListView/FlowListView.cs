// Stand-in for DLToolkit's FlowListView (assembly DLToolkit.Forms.Controls.FlowListView): a Forms ListView that
// lays FlowItemsSource out in rows of FlowColumnCount cells, each cell made from FlowColumnTemplate and bound
// to its item; a tap on a cell raises FlowItemTapped with that item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource),
            typeof(IList), typeof(FlowListView), null, propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged(o, n));
        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(nameof(FlowColumnCount),
            typeof(int), typeof(FlowListView), 1, propertyChanged: (b, o, n) => ((FlowListView)b).MakeRows());
        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate),
            typeof(DataTemplate), typeof(FlowListView), null);

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }
        public int FlowColumnCount { get => (int)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }
        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        // The library's start-up call; the stand-in has nothing to register.
        public static void Init() { }

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        void OnFlowItemsSourceChanged(object oldItems, object newItems)
        {
            if (oldItems is INotifyCollectionChanged o)
                o.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged n)
                n.CollectionChanged += OnItemsChanged;
            MakeRows();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeRows();

        // Rows of up to FlowColumnCount items, in order.
        void MakeRows()
        {
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            int columns = Math.Max(1, FlowColumnCount);
            ItemsSource = Enumerable.Range(0, (items.Count + columns - 1) / columns)
                .Select(r => items.Skip(r * columns).Take(columns).ToList()).ToList();
        }

        internal void OnCellTapped(object row, object item) => FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(row, item));

        class RowCell : ViewCell
        {
            readonly FlowListView list;

            public RowCell(FlowListView list) { this.list = list; }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var row = BindingContext as List<object>;
                var grid = new Grid { ColumnSpacing = 0 };
                int columns = Math.Max(1, list.FlowColumnCount);
                for (int c = 0; c < columns; c++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (int c = 0; row != null && c < row.Count; c++)
                {
                    var item = row[c];
                    // The template is used through CreateContent alone, so the item plays no part
                    // in choosing it. The library picks per item when FlowColumnTemplate is a
                    // DataTemplateSelector.
                    var cell = list.FlowColumnTemplate?.CreateContent() as View ?? new ContentView();
                    cell.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => list.OnCellTapped(row, item);
                    cell.GestureRecognizers.Add(tap);
                    grid.Children.Add(cell, c, 0);
                }
                View = grid;
            }
        }
    }
}
