// The native expander: a header (ExpanderHeader, with the expand icon) above or below its content
// (ExpanderContent, measured only while expanded). A tap on the header asks to expand or collapse.
namespace Syncfusion.XForms.Android.Expander
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Views;
    using Syncfusion.Platform.Mapping;
    using Syncfusion.XForms.Expander;

    [global::Android.Runtime.Preserve(AllMembers = true)]
    internal class SfExpander : ViewGroup
    {
        private readonly ExpanderHeader expanderHeader;
        private readonly ExpanderContent expanderContent;
        private View header;
        private View content;
        private bool isExpanded;
        private IconPosition headerIconPosition = IconPosition.Right;
        private ExpandDirection expandDirection;

        public SfExpander(Context context)
            : base(context)
        {
            this.expanderHeader = new ExpanderHeader(context) { Expander = this };
            this.expanderContent = new ExpanderContent(context) { Expander = this };
            this.AddView(this.expanderHeader);
            this.AddView(this.expanderContent);
        }

        /// <summary>Gets or sets the header's native view (a renderer's view for a Forms header).</summary>
        public View Header
        {
            get
            {
                return this.header;
            }

            set
            {
                if (this.header is not null)
                {
                    this.expanderHeader.RemoveChildrenInView(this.header);
                }

                this.header = value;
                this.expanderHeader.AddChildView(value);
                this.UpdateIcon();
            }
        }

        /// <summary>Gets or sets the content's native view.</summary>
        public View Content
        {
            get
            {
                return this.content;
            }

            set
            {
                if (this.content is not null)
                {
                    this.expanderContent.RemoveChildrenInView(this.content);
                }

                this.content = value;
                this.expanderContent.AddChildView(value);
                this.expanderContent.RequestLayout();
            }
        }

        /// <summary>Gets or sets a value indicating whether the content is shown; the icon turns with it.</summary>
        public virtual bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.isExpanded = value;
                this.expanderHeader.UpdateIconViewDirection(value);
                this.expanderContent.RequestLayout();
            }
        }

        public IconPosition HeaderIconPosition
        {
            get
            {
                return this.headerIconPosition;
            }

            set
            {
                this.headerIconPosition = value;
                this.UpdateIcon();
            }
        }

        public ExpandDirection ExpandDirection
        {
            get
            {
                return this.expandDirection;
            }

            set
            {
                this.expandDirection = value;
                this.RequestLayout();
            }
        }

        public Color HeaderBackgroundColor
        {
            get
            {
                return this.expanderHeader.Background is global::Android.Graphics.Drawables.ColorDrawable color ? color.Color : Color.Transparent;
            }

            set
            {
                this.expanderHeader.SetBackgroundColor(value);
            }
        }

        /// <summary>Gets or sets the length of the expand animation in milliseconds (nothing is drawn here, so changes show at once).</summary>
        public double AnimationDuration { get; set; }

        public AnimationEasing AnimationEasing { get; set; }

        /// <summary>A header tap on a collapsed expander.</summary>
        internal virtual void RaiseExpandingEvent()
        {
            this.IsExpanded = true;
        }

        /// <summary>A header tap on an expanded expander.</summary>
        internal virtual void RaiseCollapsingEvent()
        {
            this.IsExpanded = false;
        }

        /// <summary>The header takes its own height; the content adds its height only while expanded.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = widthMeasureSpec > 0 ? widthMeasureSpec : this.Resources.DisplayMetrics.WidthPixels;
            int inner = width - this.PaddingLeft - this.PaddingRight;
            this.expanderHeader.Measure(inner, 0);
            this.expanderContent.Measure(inner, 0);
            this.SetMeasuredDimension(width, this.expanderHeader.MeasuredHeight + this.expanderContent.MeasuredHeight + this.PaddingTop + this.PaddingBottom);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int inner = right - left - this.PaddingRight;
            View first = this.ExpandDirection == ExpandDirection.Up ? this.expanderContent : this.expanderHeader;
            View second = first == this.expanderHeader ? this.expanderContent : this.expanderHeader;
            int y = this.PaddingTop;
            first.Layout(this.PaddingLeft, y, inner, y + first.MeasuredHeight);
            y += first.MeasuredHeight;
            second.Layout(this.PaddingLeft, y, inner, y + second.MeasuredHeight);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.expanderHeader.Dispose();
                this.expanderContent.Dispose();
            }

            base.Dispose(disposing);
        }

        private void UpdateIcon()
        {
            this.expanderHeader.UpdateIconView();
            this.expanderHeader.UpdateIconViewVisibilityBasedOnIconPosition();
            this.expanderHeader.RequestLayout();
        }
    }
}
