// Stand-in for Syncfusion's SfTabView (assembly Syncfusion.SfTabView.XForms): a Forms Grid holding its tab
// items (SfTabItem, each a ContentView with a title); only the item at SelectedIndex is visible, and each
// change of SelectedIndex raises SelectionChanged.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode { Text }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index) { Index = index; }
        public int Index { get; }
    }

    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty TitleFontFamilyProperty =
            BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(SfTabItem), 14d);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string TitleFontFamily { get => (string)GetValue(TitleFontFamilyProperty); set => SetValue(TitleFontFamilyProperty, value); }
        public double TitleFontSize { get => (double)GetValue(TitleFontSizeProperty); set => SetValue(TitleFontSizeProperty, value); }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)n));
        /// <summary>
        /// DisplayMode, the header colour, VisibleHeaderCount, IsScrollButtonVisible and each
        /// item's Title and font settings are only stored: this stub draws no tab header strip,
        /// where Syncfusion shows a header per item that the user taps to switch tabs.
        /// </summary>
        public static readonly BindableProperty DisplayModeProperty =
            BindableProperty.Create(nameof(DisplayMode), typeof(TabDisplayMode), typeof(SfTabView), TabDisplayMode.Text);
        public static readonly BindableProperty TabHeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(TabHeaderBackgroundColor), typeof(Color), typeof(SfTabView), Color.Default);
        public static readonly BindableProperty VisibleHeaderCountProperty =
            BindableProperty.Create(nameof(VisibleHeaderCount), typeof(double), typeof(SfTabView), -1d);
        public static readonly BindableProperty IsScrollButtonVisibleProperty =
            BindableProperty.Create(nameof(IsScrollButtonVisible), typeof(bool), typeof(SfTabView), true);

        public SfTabView()
        {
            Items = new ObservableCollection<SfTabItem>();
            Items.CollectionChanged += OnItemsChanged;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<SfTabItem> Items { get; }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabDisplayMode DisplayMode { get => (TabDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public Color TabHeaderBackgroundColor { get => (Color)GetValue(TabHeaderBackgroundColorProperty); set => SetValue(TabHeaderBackgroundColorProperty, value); }
        public double VisibleHeaderCount { get => (double)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public bool IsScrollButtonVisible { get => (bool)GetValue(IsScrollButtonVisibleProperty); set => SetValue(IsScrollButtonVisibleProperty, value); }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (SfTabItem item in e.OldItems)
                    Children.Remove(item);
            if (e.Action == NotifyCollectionChangedAction.Reset)
                Children.Clear();
            if (e.NewItems != null)
                foreach (SfTabItem item in e.NewItems)
                    Children.Add(item);
            ShowSelected();
        }

        void OnSelectedIndexChanged(int index)
        {
            ShowSelected();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(index));
        }

        /// <summary>
        /// All items share the grid's one cell, and switching tabs is only a change of IsVisible.
        /// </summary>
        void ShowSelected()
        {
            for (int i = 0; i < Items.Count; i++)
                Items[i].IsVisible = i == SelectedIndex;
        }
    }
}
