// Stand-in for Syncfusion's SfListView (assembly Syncfusion.SfListView.XForms): a plain Forms layout that
// holds ItemsSource, builds one view per item from ItemTemplate (and a header from HeaderTemplate), lays
// them out in rows/columns, and raises ItemTapped / SelectionChanged when an item is tapped (TapItem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum Orientation { Vertical, Horizontal }

    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public enum AutoFitMode { None, Height, DynamicHeight }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData, View view) { ItemData = itemData; View = view; }
        public object ItemData { get; }
        /// <summary>The tapped item's view.</summary>
        public View View { get; }
    }

    /// <summary>
    /// Syncfusion's selection args also carry RemovedItems; this stub gives only AddedItems, so a
    /// deselection arrives as an empty AddedItems list.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; }
    }

    public class ListViewLoadedEventArgs : EventArgs
    {
    }

    /// <summary>How the list arranges its items (LayoutManager).</summary>
    public abstract class LayoutBase : BindableObject
    {
        internal abstract int Span { get; }
    }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty =
            BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2,
                propertyChanged: (b, o, n) => ((GridLayout)b).Owner?.InvalidateLayoutOfItems());

        public int SpanCount
        {
            get => (int)GetValue(SpanCountProperty);
            set => SetValue(SpanCountProperty, value);
        }

        internal SfListView Owner { get; set; }
        internal override int Span => Math.Max(1, SpanCount);
    }

    /// <summary>
    /// Unlike Syncfusion's SfListView, which scrolls and creates views only for visible items, this
    /// stub builds a view for every item and lays them all out at full length with no scrolling of
    /// its own.
    /// </summary>
    public class SfListView : Layout<View>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).RefreshListViewItem(-1, -1));
        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).RefreshListViewItem(-1, -1));
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        /// <summary>
        /// SelectionBackgroundColor is only stored here; no selection highlight is drawn.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfListView), Color.Default);
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(SfListView), Orientation.Vertical,
                propertyChanged: (b, o, n) => ((SfListView)b).InvalidateLayoutOfItems());
        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 48d,
                propertyChanged: (b, o, n) => ((SfListView)b).InvalidateLayoutOfItems());
        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness),
                propertyChanged: (b, o, n) => ((SfListView)b).InvalidateLayoutOfItems());
        /// <summary>
        /// AutoFitMode is stored but ignored in this stub: every item gets ItemSize, whereas
        /// Syncfusion sizes items to their content when Height or DynamicHeight is set.
        /// </summary>
        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty LayoutManagerProperty =
            BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnLayoutManagerChanged((LayoutBase)o, (LayoutBase)n));
        /// <summary>
        /// IsScrollBarVisible, AllowSwiping and IsMixedItemsSource only hold their values in this
        /// stub; nothing draws scroll bars or swipe views.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty =
            BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);
        public static readonly BindableProperty AllowSwipingProperty =
            BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);
        public static readonly BindableProperty IsMixedItemsSourceProperty =
            BindableProperty.Create(nameof(IsMixedItemsSource), typeof(bool), typeof(SfListView), false);

        readonly List<View> itemViews = new List<View>();
        View headerView;

        public SfListView()
        {
            DataSource = new Syncfusion.DataSource.DataSource();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ListViewLoadedEventArgs> Loaded;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        /// <summary>Same as LayoutManager (one XAML file names it so).</summary>
        public LayoutBase ItemsLayout { get => LayoutManager; set => LayoutManager = value; }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public bool IsMixedItemsSource { get => (bool)GetValue(IsMixedItemsSourceProperty); set => SetValue(IsMixedItemsSourceProperty, value); }

        /// <summary>The items as the list shows them.</summary>
        public Syncfusion.DataSource.DataSource DataSource { get; }

        /// <summary>
        /// What a user's tap on an item does: raises ItemTapped with the item, then selects it as
        /// SelectionMode says and raises SelectionChanged.
        /// </summary>
        public void TapItem(object itemData)
        {
            int index = DataSource.DisplayItems.IndexOf(itemData);
            var view = index >= 0 && index < itemViews.Count ? itemViews[index] : null;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(itemData, view));
            switch (SelectionMode)
            {
                case SelectionMode.None:
                    return;
                case SelectionMode.SingleDeselect:
                    if (Equals(SelectedItem, itemData))
                    {
                        SelectedItem = null;
                        SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(new List<object>()));
                        return;
                    }
                    break;
            }
            // Multiple is treated like Single here: SelectedItem is replaced and no SelectedItems
            // collection is kept, unlike Syncfusion, which adds each tapped item to SelectedItems
            // in Multiple mode.
            SelectedItem = itemData;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(new List<object> { itemData }));
        }

        /// <summary>Builds the item views again from the templates (-1, -1: all items).</summary>
        public void RefreshListViewItem(int startIndex, int endIndex)
        {
            var items = new List<object>();
            if (ItemsSource != null)
                foreach (var item in ItemsSource)
                    items.Add(item);
            if (startIndex < 0 || endIndex < 0 || itemViews.Count != items.Count)
            {
                startIndex = 0;
                endIndex = items.Count - 1;
                Children.Clear();
                itemViews.Clear();
                headerView = null;
                if (HeaderTemplate != null)
                {
                    headerView = CreateView(HeaderTemplate, null);
                    Children.Add(headerView);
                }
                foreach (var item in items)
                    itemViews.Add(null);
            }
            for (int i = startIndex; i <= endIndex && i < items.Count; i++)
            {
                var view = CreateView(ItemTemplate, items[i]);
                if (itemViews[i] != null)
                    Children.Remove(itemViews[i]);
                itemViews[i] = view;
                Children.Add(view);
            }
            InvalidateLayoutOfItems();
        }

        View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            object content = template?.CreateContent();
            View view = content is ViewCell cell ? cell.View : content as View;
            if (view == null)
                view = new Label { Text = item?.ToString() };
            if (item != null)
                view.BindingContext = item;
            return view;
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            DataSource.Source = newValue;
            RefreshListViewItem(-1, -1);
            Loaded?.Invoke(this, new ListViewLoadedEventArgs());
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshListViewItem(-1, -1);
        }

        void OnLayoutManagerChanged(LayoutBase oldValue, LayoutBase newValue)
        {
            if (oldValue is GridLayout oldGrid)
                oldGrid.Owner = null;
            if (newValue is GridLayout newGrid)
                newGrid.Owner = this;
            if (newValue != null)
                SetInheritedBindingContext(newValue, BindingContext);
            InvalidateLayoutOfItems();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (LayoutManager != null)
                SetInheritedBindingContext(LayoutManager, BindingContext);
        }

        internal void InvalidateLayoutOfItems()
        {
            InvalidateMeasure();
        }

        int Span => LayoutManager?.Span ?? 1;

        double HeaderExtent => headerView == null ? 0 : (headerView.HeightRequest > 0 ? headerView.HeightRequest : ItemSize);

        /// <summary>Length of all rows (or columns, when horizontal) plus the header.</summary>
        internal double TotalExtent
        {
            get
            {
                int lines = (itemViews.Count + Span - 1) / Span;
                double spacing = Orientation == Orientation.Vertical
                    ? ItemSpacing.Top + ItemSpacing.Bottom
                    : ItemSpacing.Left + ItemSpacing.Right;
                return HeaderExtent + lines * (ItemSize + spacing);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Orientation == Orientation.Vertical
                ? new Size(double.IsInfinity(widthConstraint) ? ItemSize * Span : widthConstraint, TotalExtent)
                : new Size(TotalExtent, double.IsInfinity(heightConstraint) ? ItemSize * Span : heightConstraint);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double header = HeaderExtent;
            if (headerView != null)
                LayoutChildIntoBoundingRegion(headerView, new Rectangle(x, y, width, header));
            var s = ItemSpacing;
            for (int i = 0; i < itemViews.Count; i++)
            {
                int line = i / Span, cell = i % Span;
                Rectangle bounds;
                if (Orientation == Orientation.Vertical)
                {
                    double cellWidth = width / Span;
                    bounds = new Rectangle(x + cell * cellWidth, y + header + line * (ItemSize + s.Top + s.Bottom), cellWidth, ItemSize + s.Top + s.Bottom);
                }
                else
                {
                    double cellHeight = (height - header) / Span;
                    bounds = new Rectangle(x + line * (ItemSize + s.Left + s.Right), y + header + cell * cellHeight, ItemSize + s.Left + s.Right, cellHeight);
                }
                bounds = new Rectangle(bounds.X + s.Left, bounds.Y + s.Top,
                    Math.Max(0, bounds.Width - s.Left - s.Right), Math.Max(0, bounds.Height - s.Top - s.Bottom));
                if (itemViews[i] != null) // still being built (RefreshListViewItem adds them one at a time)
                    LayoutChildIntoBoundingRegion(itemViews[i], bounds);
            }
        }
    }
}
