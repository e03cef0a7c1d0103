/*
 * Hosts accordion items as an Android view. A vertical LinearLayout holds the item views inside a
 * ScrollView, and that ScrollView is added to this FrameLayout the first time the view attaches to
 * a window. Assigning Items hooks the collection's change notifications, so later adds, removes,
 * replaces and moves are mirrored into the layout and each item's ItemIndex stays in step with its
 * position. Control-wide settings (spacing, animation, expand direction, icon position) are pushed
 * to every item view when they change and to each item when it is placed. The expand mode is
 * enforced by rewriting the items' IsExpanded flags. Item views report expand and collapse through
 * the Raise methods, and the scroll helpers move the ScrollView so a given item view is shown.
 */
#pragma warning disable 1591
namespace Syncfusion.XForms.Android.Accordion
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Security;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Runtime;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using Syncfusion.XForms.Expander;
    using Syncfusion.Platform.Mapping;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using AView = global::Android.Views.View;

    [global::Android.Runtime.Preserve(AllMembers = true)]
    [SecuritySafeCritical]
    internal class SfAccordion : FrameLayout, System.IDisposable
    {
        #region Field

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1401:FieldsMustBePrivate", 
        Scope = "member", 
        Target = "Root.Syncfusion.XForms.Android.Accordion.SfAccordion.IsInInternalChange")]
        internal bool IsInInternalChange;

        #endregion

        /// <summary>
        /// Backing store for Items; it is replaced only through the Items setter, so the old
        /// collection is always unhooked and its items disposed.
        /// </summary>
        private ObservableCollection<AccordionItem> items;
        /// <summary>
        /// Gap between items in dp, applied as the bottom padding of item views after conversion to
        /// pixels; it defaults to 6.
        /// </summary>
        private double itemSpacing;
        /// <summary>
        /// Defaults to Single; InitializeAccordion writes this field directly, so the mode rules do
        /// not run during construction.
        /// </summary>
        private Syncfusion.XForms.Accordion.ExpandMode expandMode;
        private double animationDuration;
        private Syncfusion.XForms.Expander.AnimationEasing animationEasing;
        /// <summary>
        /// Read only by UpdateAutoScrollToPosition; its setter has no side effect, so a change
        /// affects only later scroll calls.
        /// </summary>
        private Syncfusion.XForms.Accordion.AutoScrollPosition autoScrollPosition;
        private Syncfusion.XForms.Expander.ExpandDirection expandDirection;
        /// <summary>
        /// Vertical list of item views whose child order follows the order of Items, so child i is
        /// the view of Items[i].
        /// </summary>
        private global::Android.Widget.LinearLayout itemContainer;
        /// <summary>
        /// Becomes the only child of this view once it is loaded; it wraps itemContainer, and every
        /// scroll helper moves this view.
        /// </summary>
        private global::Android.Widget.ScrollView scrollView;
        private Syncfusion.XForms.Expander.IconPosition headerIconPosition;

        #region Constructor 

        /// <summary>
        /// Initializes a new instance of the <see cref="SfAccordion"/> class.
        /// </summary>
        /// <param name="context">Instance of the Android.Content.Context.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public SfAccordion(Context context)
            : base(context)
        {
            // Every constructor runs the same setup, so each way of creating the view gets its own
            // container, scroll view and default settings.
            this.InitializeAccordion();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Syncfusion.XForms.Android.Accordion.SfAccordion"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attribute">The attribute.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public SfAccordion(Context context, IAttributeSet attribute) : base(context, attribute)
        {
            this.InitializeAccordion();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Syncfusion.XForms.Android.Accordion.SfAccordion"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="definedStyleAttribute">Style attribute.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public SfAccordion(Context context, IAttributeSet attribute, int definedStyleAttribute)
            : base(context, attribute, definedStyleAttribute)
        {
            this.InitializeAccordion();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Syncfusion.XForms.Android.Accordion.SfAccordion"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="definedStyleAttribute">Style attribute.</param>
        /// <param name="defaultStyleResource">Style default resource.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public SfAccordion(Context context, IAttributeSet attribute, int definedStyleAttribute, int defaultStyleResource)
            : base(context, attribute, definedStyleAttribute, defaultStyleResource)
        {
            this.InitializeAccordion();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SfAccordion"/> class.
        /// </summary>
        /// <param name="javaReference">Java reference.</param>
        /// <param name="transfer">Java reference ownership.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        protected SfAccordion(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // The handle-based constructor also builds fresh child views and defaults, because a
            // newly created managed wrapper starts with empty fields.
            this.InitializeAccordion();
        }

        #endregion

        #region Event

        /// <summary>
        /// Raised before an item expands; a handler can set Cancel to stop the expansion (see
        /// RaiseExpandingEvent).
        /// </summary>
        public event EventHandler<Syncfusion.XForms.Accordion.ExpandingAndCollapsingEventArgs> Expanding;

        /// <summary>
        /// Occurs when an Accordion item has been expanded.
        /// </summary>
        public event EventHandler<Syncfusion.XForms.Accordion.ExpandedAndCollapsedEventArgs> Expanded;

        /// <summary>
        /// Raised before an item collapses; setting Cancel in a handler stops the collapse (see
        /// RaiseCollapsingEvent).
        /// </summary>
        public event EventHandler<Syncfusion.XForms.Accordion.ExpandingAndCollapsingEventArgs> Collapsing;

        /// <summary>
        /// Raised after an item has collapsed, carrying that item's index.
        /// </summary>
        public event EventHandler<Syncfusion.XForms.Accordion.ExpandedAndCollapsedEventArgs> Collapsed;

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the ObservableCollection of accordion items. It denotes 
        /// the items to be displayed on Accordion control.
        /// </summary>
        /// <value>It holds the collection of AccordionItem objects.</value>
        public ObservableCollection<AccordionItem> Items
        {
            get
            {
                return this.items;
            }

            set
            {
                // The previous collection is kept so OnItemsPropertyChanged can dispose its items
                // and detach from it.
                ObservableCollection<AccordionItem> oldValue = this.items;
                this.items = value;
                this.OnItemsPropertyChanged(oldValue, this.items);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates the space between accordion items. 
        /// This property gets and sets the double value.
        /// </summary>
        /// <value>It holds the space value between the Accordion items.</value>
        public double ItemSpacing
        {
            get
            {
                return this.itemSpacing;
            }

            set
            {
                // There is no equality check, so assigning the same value still re-pads and
                // re-lays out every item.
                this.itemSpacing = value;
                this.OnItemSpacingPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ExpandMode. It denotes how accordion item behaves when 
        /// the item is tapped.
        /// </summary>
        /// <value>It holds the ExpandMode value such as Single, SingleOrNone and Multiple.</value>
        public Syncfusion.XForms.Accordion.ExpandMode ExpandMode
        {
            get
            {
                return this.expandMode;
            }

            set
            {
                // Passing true lets Single mode keep an item that is already the only expanded
                // one.
                this.expandMode = value;
                this.UpdateAccordionItemsBasedOnExpandModes(true);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the animation duration of accordion item. This property gets and sets the double value.
        /// </summary>
        /// <value>It holds the AnimationDuration value.</value> 
        public double AnimationDuration
        {
            get
            {
                return this.animationDuration;
            }

            set
            {
                // The new duration is copied to each existing item view; items added later get it
                // from UpdateAccordionProperties.
                this.animationDuration = value;
                this.OnAnimationDurationPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the animation easing of accordion item.
        /// </summary>
        /// <value>It holds the AnimationEasing value such as Linear, SinIn, SinOut, SinInOut, BounceIn and BounceOut.</value>
        public Syncfusion.XForms.Expander.AnimationEasing AnimationEasing
        {
            get
            {
                return this.animationEasing;
            }

            set
            {
                this.animationEasing = value;
                this.OnAnimationEasingPropertyChanged();
            }
        }

        public Syncfusion.XForms.Accordion.AutoScrollPosition AutoScrollPosition
        {
            get
            {
                return this.autoScrollPosition;
            }

            set
            {
                // No change handler runs here; the value is consulted only when
                // UpdateAutoScrollToPosition runs.
                this.autoScrollPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the ExpandDirection. It denotes the direction of 
        /// content view of the accordion item.
        /// </summary>
        /// <value>It holds the ExpandDirction value such as up and down.</value>
        public Syncfusion.XForms.Expander.ExpandDirection ExpandDirection
        {
            get
            {
                return this.expandDirection;
            }

            set
            {
                // The new direction is pushed to every existing item view; items added later get
                // it from UpdateAccordionProperties.
                this.expandDirection = value;
                this.OnExpandDirectionPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the position of the header icon. 
        /// This property gets and sets the IconPosition value.
        /// </summary>
        /// <value>It holds the HeaderIconPosition value such as left and right.</value>
        public Syncfusion.XForms.Expander.IconPosition HeaderIconPosition
        {
            get
            {
                return this.headerIconPosition;
            }

            set
            {
                // The new icon position is pushed to every existing item view.
                this.headerIconPosition = value;
                this.OnHeaderIconPositionPropertyChanged();
            }
        }

        /// <summary>
        /// Xamarin.Forms-side accordion. When it is set, OnLayout reports this view's size to it in
        /// dp, and the dependency service looks items up in its Items.
        /// </summary>
        internal Syncfusion.XForms.Accordion.SfAccordion FormsAccordion
        {
            get; set;
        }

        /// <summary>
        /// Set once in OnAttachedToWindow. Until then AddItemsIntoItemContainer does nothing, so
        /// items supplied before attachment are placed on the first attach.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        internal bool IsViewLoaded
        {
            get; set;
        }

        #endregion

        #region Methods

        #region Method public

        /// <summary>
        /// Hides the base Dispose and goes straight to the managed cleanup in Dispose(true).
        /// </summary>
        [SecuritySafeCritical]
        public new void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Scrolls so the top of the item's view lines up with the top of this accordion; item must
        /// be non-null and have a view.
        /// </summary>
        public void BringIntoView(AccordionItem item)
        {
            this.ScrollIntoView(item.AccordionItemView);
        }

        #endregion

        #region Method Internal

        /// <summary>
        /// Takes the items that are currently expanded, in collection order, and rewrites
        /// IsExpanded flags so the current ExpandMode holds. isExpandModeChanged is true when
        /// called from the ExpandMode setter or on first load.
        /// </summary>
        internal void UpdateAccordionItemsBasedOnExpandModes(bool isExpandModeChanged)
        {
            // An empty collection returns early, so index 0 is never touched; a null Items would
            // throw here.
            if (this.Items.Count == 0)
            {
                return;
            }

            // Works on a snapshot list. Later updates reach the items through Items by their
            // ItemIndex, so each ItemIndex must match the item's position.
            var expandedItems = Items.ToList().FindAll(x => x.IsExpanded);

            switch (this.ExpandMode)
            {
                case Syncfusion.XForms.Accordion.ExpandMode.Single:
                    // Example in Single mode: with none expanded, item 0 is opened; with items 1,
                    // 3 and 4 expanded, items 1 and 3 are collapsed and item 4, the last in order,
                    // stays open; with exactly one expanded and no mode change, that one is
                    // collapsed.
                    if (expandedItems.Count == 0)
                    {
                        this.UpdateIsExpandValueBasedOnIndex(0, true);
                    }
                    else if (expandedItems.Count > 1)
                    {
                        for (int i = 0; i < expandedItems.Count - 1; i++)
                        {
                            this.UpdateIsExpandValueBasedOnIndex(expandedItems[i].ItemIndex, false);
                        }
                    }
                    else if (expandedItems.Count == 1 && !isExpandModeChanged)
                    {
                        this.UpdateIsExpandValueBasedOnIndex(expandedItems[0].ItemIndex, false);
                    }

                    break;
                case Syncfusion.XForms.Accordion.ExpandMode.SingleOrNone:
                    // SingleOrNone collapses every expanded item, so after this call no item is
                    // open.
                    foreach (AccordionItem item in expandedItems)
                    {
                        this.UpdateIsExpandValueBasedOnIndex(item.ItemIndex, false);
                    }

                    break;
                case Syncfusion.XForms.Accordion.ExpandMode.Multiple:
                    // Multiple mode only makes sure at least one item is open, by opening item 0
                    // when none is.
                    if (expandedItems.Count == 0)
                    {
                        this.UpdateIsExpandValueBasedOnIndex(0, true);
                    }

                    break;
            }
        }

        /// <summary>
        /// index is a position in Items; an out-of-range value throws ArgumentOutOfRangeException.
        /// </summary>
        internal void UpdateIsExpandValueBasedOnIndex(int index, bool isExpanded)
        {
            this.Items[index].IsExpanded = isExpanded;
        }

        /// <summary>
        /// Uses screen coordinates: element [1] of each array is the on-screen y of the item's top
        /// and of the accordion's top. The parent must be an Android View, and the height of its
        /// root view serves as the screen height.
        /// </summary>
        internal void UpdateAutoScrollToPosition(AccordionItemView item)
        {
            int[] items = new int[2];
            int[] accordionPosition = new int[2];
            switch (this.AutoScrollPosition)
            {
                // MakeVisible scrolls only as far as needed. Example: with a screen height of
                // 1000, an item top at 800 and an item height of 300, only 200 px remain, so the
                // view scrolls 100 px further down from the current ScrollY.
                case XForms.Accordion.AutoScrollPosition.MakeVisible:
                    item.GetLocationOnScreen(items);
                    this.GetLocationOnScreen(accordionPosition);
                    global::Android.Graphics.Rect displayFrame = new global::Android.Graphics.Rect();
                    AView view = this.Parent as AView;
                    view.GetWindowVisibleDisplayFrame(displayFrame);
                    int screenHeight = view.RootView.Height;
                    int bottomOfScreen = screenHeight - items[1];
                    if (bottomOfScreen < item.Height)
                    {
                        int getShowMoreScrollHeight = (item.Height - bottomOfScreen) + this.scrollView.ScrollY;
                        this.scrollView.ScrollTo(this.ScrollX, getShowMoreScrollHeight);
                    }
                    else if (items[1] + item.Height > screenHeight)
                    {
                        int height = this.scrollView.ScrollY - accordionPosition[1];
                        this.scrollView.ScrollTo(this.ScrollX, height);
                    }
                    else if (items[1] < accordionPosition[1])
                    {
                        // Example for an item whose top sits above the accordion: accordion top
                        // 200, item top 150 and ScrollY 400 give ScrollTo 350, which brings the
                        // item's top level with the accordion's top.
                        int scrollingHeight = this.scrollView.ScrollY - (accordionPosition[1] - items[1]);
                        this.scrollView.ScrollTo(this.ScrollX, scrollingHeight);
                    }
                    break;
                // Top mode always aligns the item with the top of the accordion, whether or not it
                // is already visible.
                case XForms.Accordion.AutoScrollPosition.Top:
                    this.ScrollIntoView(item);
                    break;
            }
        }

        /// <summary>
        /// Adds the on-screen offset between the item's top and the accordion's top to the current
        /// scroll. Example: accordion top 100, item top 450 and ScrollY 200 give ScrollTo(0, 550);
        /// ScrollView clamps the value to its scrollable range.
        /// </summary>
        internal void ScrollIntoView(AccordionItemView item)
        {
            int[] items = new int[2];
            int[] accordionPosition = new int[2];
            this.GetLocationOnScreen(accordionPosition);
            item.GetLocationOnScreen(items);
            this.scrollView.ScrollTo(0, this.scrollView.ScrollY + (items[1] - accordionPosition[1]));
        }

        #endregion

        #region Override

        /// <summary>
        /// Event arguments are built only when at least one handler is attached.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        protected internal void RaiseCollapsedEvent(int index)
        {
            if (this.Collapsed != null)
            {
                var args = new Syncfusion.XForms.Accordion.ExpandedAndCollapsedEventArgs(index);
                this.Collapsed(this, args);
            }
        }

        /// <summary>
        /// Returns true when the expansion should go ahead. cancel seeds the arguments and a
        /// handler may change it. Example: with cancel false and a handler that sets Cancel, the
        /// result is false. With no handler the result is true, whatever cancel was.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        protected internal bool RaiseExpandingEvent(bool cancel, int index)
        {
            if (this.Expanding != null)
            {
                var args = new Syncfusion.XForms.Accordion.ExpandingAndCollapsingEventArgs(index) { Cancel = cancel };
                this.Expanding(this, args);
                return !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// Event arguments are built only when at least one handler is attached; the index
        /// identifies the expanded item.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        protected internal void RaiseExpandedEvent(int index)
        {
            if (this.Expanded != null)
            {
                var args = new Syncfusion.XForms.Accordion.ExpandedAndCollapsedEventArgs(index);
                this.Expanded(this, args);
            }
        }

        /// <summary>
        /// Works the same way as RaiseExpandingEvent: it returns false only when a handler leaves
        /// Cancel set.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        protected internal bool RaiseCollapsingEvent(bool cancel, int index)
        {
            if (this.Collapsing != null)
            {
                var args = new Syncfusion.XForms.Accordion.ExpandingAndCollapsingEventArgs(index) { Cancel = cancel };
                this.Collapsing(this, args);
                return !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// The IsViewLoaded guard means that detaching and reattaching the view does not add the
        /// scroll view and items a second time.
        /// </summary>
        [SecuritySafeCritical]
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (!this.IsViewLoaded)
            {
                this.IsViewLoaded = true;
                this.AddAccordionItemsIntoView();
            }
        }

        /// <summary>
        /// right and bottom are the view's edge positions within its parent; they are converted
        /// from pixels to dp and passed to the Forms view, and then a size-request invalidation
        /// asks Forms to measure again.
        /// </summary>
        [SecuritySafeCritical]
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (this.FormsAccordion != null)
            {
                this.FormsAccordion.UpdateFormsViewLayout(this.ConvertPixelsToDp(right), this.ConvertPixelsToDp(bottom));
                ((IVisualElementController)this.FormsAccordion).InvalidateMeasure(InvalidationTrigger.SizeRequestChanged);
            }
        }

        /// <summary>
        /// Cleanup runs only on the disposing path; the finalizer path returns at once. It detaches
        /// children, disposes and drops the items, then disposes the scroll view and container
        /// before the base cleanup.
        /// </summary>
        [SecuritySafeCritical]
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            for (int i = 0; i < this.ChildCount; i++)
            {
                this.RemoveViewAt(0);
            }

            if (this.Items != null)
            {
                foreach (var AccordionItem in this.Items)
                {
                    AccordionItem.Dispose();
                }

                this.Items.Clear();
                // Assigning null goes through the setter, which detaches the collection-changed
                // handler.
                this.Items = null;
            }

            if (this.scrollView != null)
            {
                this.scrollView.Dispose();
                this.scrollView = null;
            }

            if (this.itemContainer != null)
            {
                this.itemContainer.Dispose();
                this.itemContainer = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Method private

        /// <summary>
        /// Items are placed and the expand mode applied before the container goes into the scroll
        /// view and the scroll view into this view at position 0.
        /// </summary>
        private void AddAccordionItemsIntoView()
        {
            if (this.Items != null)
            {
                this.AddItemsIntoItemContainer();
                // Passing true lets a single item that is already expanded stay open under Single
                // mode.
                this.UpdateAccordionItemsBasedOnExpandModes(true);
            }

            this.scrollView.AddChildInView(this.itemContainer, 0);
            this.AddChildInView(this.scrollView, 0);
        }

        /// <summary>
        /// Does nothing before the first attach; after that, the loop index i is the child position
        /// of each item view, matching its place in Items.
        /// </summary>
        private void AddItemsIntoItemContainer()
        {
            if (!this.IsViewLoaded)
            {
                return;
            }

            for (int i = 0; i < this.Items.Count; i++)
            {
                this.UpdateAccordionProperties(this.Items[i]);
                itemContainer.AddChildInView(this.Items[i].AccordionItemView, i);
            }
        }

        /// <summary>
        /// Only items whose ItemIndex is below the last position get bottom padding, so the spacing
        /// sits between items and the last item gets none; ItemIndex must therefore be correct when
        /// this runs.
        /// </summary>
        private void UpdateAccordionProperties(AccordionItem accordionItem)
        {
            if (accordionItem.ItemIndex < this.Items.Count - 1)
            {
                this.UpdateAccordionItemPadding(accordionItem);
            }

            accordionItem.AccordionItemView.AnimationDuration = this.AnimationDuration;
            accordionItem.AccordionItemView.AnimationEasing = this.AnimationEasing;
            accordionItem.AccordionItemView.ExpandDirection = this.ExpandDirection;
            accordionItem.AccordionItemView.HeaderIconPosition = this.HeaderIconPosition;
            accordionItem.AccordionItemView.ExpandDirection = this.ExpandDirection;
        }

        /// <summary>
        /// Items is assigned first because the property setters that follow loop over it.
        /// itemSpacing and expandMode are written to their fields, so their handlers do not run.
        /// </summary>
        private void InitializeAccordion()
        {
            this.itemContainer = new global::Android.Widget.LinearLayout(this.Context);
            this.scrollView = new global::Android.Widget.ScrollView(this.Context);
            this.scrollView.VerticalScrollBarEnabled = true;
            // FillViewport stretches the container to the scroll view's height when the content is
            // shorter.
            this.scrollView.FillViewport = true;
            this.itemContainer.Orientation = global::Android.Widget.Orientation.Vertical;
            this.itemContainer.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            this.LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            this.Items = new ObservableCollection<AccordionItem>();
            this.itemSpacing = 6;
            this.expandMode = Syncfusion.XForms.Accordion.ExpandMode.Single;
            this.AnimationDuration = 250d;
            this.AnimationEasing = Syncfusion.XForms.Expander.AnimationEasing.Linear;
            this.ExpandDirection = Syncfusion.XForms.Expander.ExpandDirection.Down;
            this.AutoScrollPosition = XForms.Accordion.AutoScrollPosition.MakeVisible;
            this.HeaderIconPosition = Syncfusion.XForms.Expander.IconPosition.Right;
        }

        /// <summary>
        /// Unlike UpdateAccordionProperties, this applies spacing to every item, the last one
        /// included.
        /// </summary>
        private void OnItemSpacingPropertyChanged()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.UpdateAccordionItemPadding(this.Items[i]);
            }
        }

        /// <summary>
        /// Only the bottom padding is replaced, and the other sides are kept. ItemSpacing in dp is
        /// converted to pixels, and RequestLayout makes the new padding take effect.
        /// </summary>
        private void UpdateAccordionItemPadding(AccordionItem accordionItem)
        {
            accordionItem.AccordionItemView.
                SetPadding(accordionItem.AccordionItemView.PaddingLeft, accordionItem.AccordionItemView.PaddingTop, accordionItem.AccordionItemView.PaddingRight, this.ConvertDpToPixels(this.ItemSpacing));
            accordionItem.AccordionItemView.RequestLayout();
        }

        /// <summary>
        /// Pushes the new duration to every existing item view.
        /// </summary>
        private void OnAnimationDurationPropertyChanged()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].AccordionItemView.AnimationDuration = this.AnimationDuration;
            }
        }

        private void OnAnimationEasingPropertyChanged()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].AccordionItemView.AnimationEasing = this.AnimationEasing;
            }
        }

        private void OnExpandDirectionPropertyChanged()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].AccordionItemView.ExpandDirection = this.ExpandDirection;
            }
        }

        private void OnHeaderIconPositionPropertyChanged()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].AccordionItemView.HeaderIconPosition = this.HeaderIconPosition;
            }
        }

        /// <summary>
        /// Old items are disposed and their collection is cleared after the handler is detached, so
        /// the Reset raised by Clear does not reach this view. The new collection is hooked, the old
        /// views are removed, and a non-empty one rebuilds the container once the view is loaded.
        /// </summary>
        private void OnItemsPropertyChanged(ObservableCollection<AccordionItem> oldValue, ObservableCollection<AccordionItem> newValue)
        {
            if (oldValue != null)
            {
                foreach (var AccordionItem in oldValue)
                {
                    AccordionItem.Dispose();
                }

                oldValue.CollectionChanged -= this.AccordionItems_CollectionChanged;
                oldValue.Clear();
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += this.AccordionItems_CollectionChanged;
            }

            this.itemContainer.RemoveAllViews();
            if (newValue != null && newValue.Count > 0)
            {
                this.AddItemsIntoItemContainer();
                this.UpdateAccordionItemsBasedOnExpandModes(true);
            }
        }

        /// <summary>
        /// Handles only the first item of each notification; ObservableCollection raises a separate
        /// event for each single add or remove.
        /// </summary>
        private void AccordionItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    var newItem = e.NewItems[0] as AccordionItem;
                    this.UpdateAccordionProperties(newItem);
                    // The item was appended at the end, so it takes the new last position and no
                    // other index shifts.
                    if (e.NewStartingIndex == this.Items.Count - 1)
                    {
                        newItem.ItemIndex = e.NewStartingIndex;
                        if (this.itemContainer != null)
                        {
                            this.itemContainer.AddChildInView(this.Items[e.NewStartingIndex].AccordionItemView, e.NewStartingIndex);
                        }
                    }
                    else
                    {
                        newItem.ItemIndex = e.NewStartingIndex;

                        // For an insertion, every later item's index moves up one. Example:
                        // inserting at 1 into four items leaves five, and the items now at 2 to 4
                        // go from 1 to 3 up to 2 to 4.
                        for (int i = e.NewStartingIndex + 1; i < this.Items.Count; i++)
                        {
                            this.Items[i].ItemIndex = this.Items[i].ItemIndex + 1;
                        }

                        if (this.itemContainer != null)
                        {
                            this.itemContainer.AddChildInView(newItem.AccordionItemView, newItem.ItemIndex);
                        }
                    }

                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // Items no longer holds the removed item, so the items from OldStartingIndex
                    // onward each move down one. Example: removing index 1 of five leaves items at
                    // 1 to 3, renumbered from 2 to 4 down to 1 to 3.
                    var oldItem = e.OldItems[0] as AccordionItem;
                    if (this.itemContainer != null)
                    {
                        this.itemContainer.RemoveChildrenInView(oldItem.AccordionItemView);
                    }

                    for (int i = e.OldStartingIndex; i < this.Items.Count; i++)
                    {
                        this.Items[i].ItemIndex = this.Items[i].ItemIndex - 1;
                    }

                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // The old view is swapped for the new item's view at the same slot, and the
                    // new item takes that slot's index.
                    var replacedItem = e.OldItems[0] as AccordionItem;
                    if (this.itemContainer != null)
                    {
                        this.itemContainer.RemoveChildrenInView(replacedItem.AccordionItemView);
                        replacedItem = e.NewItems[0] as AccordionItem;
                        this.UpdateAccordionProperties(replacedItem);
                        this.itemContainer.AddChildInView(replacedItem.AccordionItemView, e.NewStartingIndex);
                    }

                    replacedItem.ItemIndex = e.NewStartingIndex;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // A Reset only clears the views; the ItemIndex values are not touched.
                    if (this.itemContainer != null)
                    {
                        this.itemContainer.RemoveChildrens();
                    }

                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // Every item between the old and new positions, inclusive, is renumbered to
                    // its current position. Example: moving from 1 to 3 sets the items at 3, 2 and
                    // 1 to indices 3, 2 and 1.
                    if (e.NewStartingIndex > e.OldStartingIndex)
                    {
                        for (int i = e.NewStartingIndex; i >= e.OldStartingIndex; i--)
                        {
                            this.Items[i].ItemIndex = i;
                        }
                    }
                    else if (e.NewStartingIndex < e.OldStartingIndex)
                    {
                        for (int j = e.NewStartingIndex; j <= e.OldStartingIndex; j++)
                        {
                            this.Items[j].ItemIndex = j;
                        }
                    }

                    if (this.itemContainer != null)
                    {
                        // The container's child is moved the same way, from the old slot to the
                        // new one, when a view exists there.
                        AView view = this.itemContainer.GetChildAt(e.OldStartingIndex);
                        if (view != null)
                        {
                            this.itemContainer.RemoveViewAt(e.OldStartingIndex);
                            this.itemContainer.AddChildInView(view, e.NewStartingIndex);
                        }
                    }

                    break;
            }
        }
        #endregion

        #endregion
    }
}
