// The Forms side of the accordion: a view holding items (a header view and a content view each) that
// the Android renderer (AccordionRenderer) shows as a native accordion, with the settings it copies.
namespace Syncfusion.XForms.Accordion
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Syncfusion.XForms.Expander;
    using Xamarin.Forms;

    /// <summary>How many items may be open: exactly one, at most one, or one or more.</summary>
    public enum ExpandMode
    {
        Single,
        SingleOrNone,
        Multiple,
    }

    /// <summary>Where an item that opens is scrolled to: just into sight, or to the top.</summary>
    public enum AutoScrollPosition
    {
        MakeVisible,
        Top,
    }

    /// <summary>Arguments of the Expanding and Collapsing events; setting Cancel stops the change.</summary>
    public class ExpandingAndCollapsingEventArgs : CancelEventArgs
    {
        public ExpandingAndCollapsingEventArgs(int index)
        {
            this.Index = index;
        }

        /// <summary>Gets the position of the item in Items.</summary>
        public int Index { get; }
    }

    /// <summary>Arguments of the Expanded and Collapsed events.</summary>
    public class ExpandedAndCollapsedEventArgs : EventArgs
    {
        public ExpandedAndCollapsedEventArgs(int index)
        {
            this.Index = index;
        }

        /// <summary>Gets the position of the item in Items.</summary>
        public int Index { get; }
    }

    /// <summary>What the platform does for the accordion: scrolling its native view to an item.</summary>
    public interface IAccordionDependencyService
    {
        void BringIntoView(object nativeAccordion, AccordionItem item);
    }

    /// <summary>One accordion item: a header that is always shown and content shown while it is expanded.</summary>
    public class AccordionItem : BindableObject
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(AccordionItem), null);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(AccordionItem), null);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay);

        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(AccordionItem), Color.Default);

        public View Header
        {
            get { return (View)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public View Content
        {
            get { return (View)this.GetValue(ContentProperty); }
            set { this.SetValue(ContentProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        public Color HeaderBackgroundColor
        {
            get { return (Color)this.GetValue(HeaderBackgroundColorProperty); }
            set { this.SetValue(HeaderBackgroundColorProperty, value); }
        }
    }

    /// <summary>A vertical list of expandable items; the defaults are those of the native accordion.</summary>
    public class SfAccordion : View
    {
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(ObservableCollection<AccordionItem>), typeof(SfAccordion), null,
                defaultValueCreator: b => new ObservableCollection<AccordionItem>());

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(SfAccordion), 6d);

        public static readonly BindableProperty ExpandModeProperty =
            BindableProperty.Create(nameof(ExpandMode), typeof(ExpandMode), typeof(SfAccordion), ExpandMode.Single);

        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfAccordion), 250d);

        public static readonly BindableProperty AnimationEasingProperty =
            BindableProperty.Create(nameof(AnimationEasing), typeof(AnimationEasing), typeof(SfAccordion), AnimationEasing.Linear);

        public static readonly BindableProperty AutoScrollPositionProperty =
            BindableProperty.Create(nameof(AutoScrollPosition), typeof(AutoScrollPosition), typeof(SfAccordion), AutoScrollPosition.MakeVisible);

        public static readonly BindableProperty ExpandDirectionProperty =
            BindableProperty.Create(nameof(ExpandDirection), typeof(ExpandDirection), typeof(SfAccordion), ExpandDirection.Down);

        public static readonly BindableProperty HeaderIconPositionProperty =
            BindableProperty.Create(nameof(HeaderIconPosition), typeof(IconPosition), typeof(SfAccordion), IconPosition.Right);

        public ObservableCollection<AccordionItem> Items
        {
            get { return (ObservableCollection<AccordionItem>)this.GetValue(ItemsProperty); }
            set { this.SetValue(ItemsProperty, value); }
        }

        public double ItemSpacing
        {
            get { return (double)this.GetValue(ItemSpacingProperty); }
            set { this.SetValue(ItemSpacingProperty, value); }
        }

        public ExpandMode ExpandMode
        {
            get { return (ExpandMode)this.GetValue(ExpandModeProperty); }
            set { this.SetValue(ExpandModeProperty, value); }
        }

        public double AnimationDuration
        {
            get { return (double)this.GetValue(AnimationDurationProperty); }
            set { this.SetValue(AnimationDurationProperty, value); }
        }

        public AnimationEasing AnimationEasing
        {
            get { return (AnimationEasing)this.GetValue(AnimationEasingProperty); }
            set { this.SetValue(AnimationEasingProperty, value); }
        }

        public AutoScrollPosition AutoScrollPosition
        {
            get { return (AutoScrollPosition)this.GetValue(AutoScrollPositionProperty); }
            set { this.SetValue(AutoScrollPositionProperty, value); }
        }

        public ExpandDirection ExpandDirection
        {
            get { return (ExpandDirection)this.GetValue(ExpandDirectionProperty); }
            set { this.SetValue(ExpandDirectionProperty, value); }
        }

        public IconPosition HeaderIconPosition
        {
            get { return (IconPosition)this.GetValue(HeaderIconPositionProperty); }
            set { this.SetValue(HeaderIconPositionProperty, value); }
        }

        /// <summary>Gets the platform's view of this accordion (set by its renderer).</summary>
        public object NativeObject { get; internal set; }

        /// <summary>Scrolls the accordion so that the item's top is at the accordion's top.</summary>
        public void BringIntoView(AccordionItem item)
        {
            DependencyService.Get<IAccordionDependencyService>()?.BringIntoView(this.NativeObject, item);
        }

        /// <summary>
        /// The native view reports its size in dp after each layout; a difference of a whole dp or more
        /// becomes this view's bounds (smaller ones are rounding of the pixel size).
        /// </summary>
        internal void UpdateFormsViewLayout(double width, double height)
        {
            if (Math.Abs(width - this.Width) >= 1 || Math.Abs(height - this.Height) >= 1)
            {
                this.Layout(new Rectangle(this.X, this.Y, width, height));
            }
        }
    }
}
