namespace Syncfusion.XForms.Android.Expander
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Runtime;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using Syncfusion.Platform.Mapping;
    using Syncfusion.XForms.Expander;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Defines the native view of the ExpandItem.
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [System.Security.SecuritySafeCritical]
    [SuppressMessage("Microsoft.Design", "CA1010: A list of type which is neither inherited from IList nor Implement IList", Justification = "Sealed")]
    internal class ExpanderHeader : LinearLayout, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Instance created for gesture detector.
        /// </summary>
        private GestureDetector gestureDetector;

        /// <summary>
        /// X axis coordinate value of where the touch down performed.
        /// </summary>
        private float downX;

        /// <summary>
        /// Y axis coordinate value of where the touch down performed.
        /// </summary>
        private float downY;

        /// <summary>
        /// System density value.
        /// </summary>
        private float density;

        /// <summary>
        /// Initialize a defined padding of the header icon view.
        /// </summary>
        private int iconViewPadding = 5;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderHeader" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderHeader(Context context)
                : base(context)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderHeader" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderHeader(Context context, IAttributeSet attributeSet)
                : base(context, attributeSet)
        {
           this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderHeader" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        /// <param name="definedStyle">The defined style.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderHeader(Context context, IAttributeSet attributeSet, int definedStyle)
                : base(context, attributeSet, definedStyle)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderHeader"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        /// <param name="definedStyle">The defined style.</param>
        /// <param name="definedResource">The defined resource.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderHeader(Context context, IAttributeSet attributeSet, int definedStyle, int definedResource)
                : base(context, attributeSet, definedStyle, definedResource)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderHeader"/> class.
        /// </summary>
        /// <param name="javaReference">The JavaReference.</param>
        /// <param name="transfer">Jni Handler.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderHeader(IntPtr javaReference, JniHandleOwnership transfer)
              : base(javaReference, transfer)
        {
            this.SetUp();
        }

        /// <summary>
        /// Gets or sets the SfExpander which owns the header.
        /// </summary>
        internal SfExpander Expander { get; set; }

        /// <summary>
        /// Gets the header forms view.
        /// </summary>
        internal View HeaderView
        {
            get { return this.Expander?.Header; }
        }

        /// <summary>
        /// Gets the position for icon view.
        /// </summary>
        internal IconPosition IconPosition
        {
            get { return this.Expander.HeaderIconPosition; }
        }

        /// <summary>
        /// Gets or sets the header icon view.
        /// </summary>
        internal View IconView { get; set; }

        /// <summary>
        /// Gets a value indicating whether to expand the item.
        /// </summary>
        internal bool IsExpanded
        {
            get { return this.Expander.IsExpanded; }
        }

        /// <summary>
        /// Touch event for header.
        /// </summary>
        /// <param name="e">e a MotionEvent object providing the event details.</param>
        /// <returns>Returns true.</returns>
        public override bool OnTouchEvent(MotionEvent e)
        {
            float currenTouchXPosition = System.Math.Abs((this.downX - e.RawX) / this.density);
            float currenTouchYPosition = System.Math.Abs((this.downY - e.RawY) / this.density);

            bool allowTouch = (currenTouchXPosition > 10) || (currenTouchYPosition > 10);

            if (e.Action != MotionEventActions.Move || allowTouch)
            {
                this.gestureDetector.OnTouchEvent(e);
            }

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    this.downX = e.RawX;
                    this.downY = e.RawY;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Notified when a tap occurs with the down MotionEvent that triggered it.
        /// </summary>
        /// <param name="e">e a MotionEvent object providing the event details.</param>
        /// <returns>returns true if the event is consumed, else false.</returns>
        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// Notified of a fling event when it occurs with the initial on down <see cref="MotionEvent"/> and the matching up <see cref="MotionEvent"/>.
        /// </summary>
        /// <param name="e1">e1 The first down motion event that started the fling.</param>
        /// <param name="e2">e2 The move motion event that triggered the current onFling.</param>
        /// <param name="velocityX">velocityX The velocity of this fling measured in pixels per second along the x axis.</param>
        /// <param name="velocityY">velocityY The velocity of this fling measured in pixels per second along the y axis.</param>
        /// <returns>returns true if the event is consumed, else false.</returns>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return true;
        }

        /// <summary>
        /// Notified when a long press occurs with the initial on down <see cref="MotionEvent"/> that triggered it.
        /// </summary>
        /// <param name="e">e a MotionEvent object providing the event details.</param>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Verified")]
        public void OnLongPress(MotionEvent e)
        {
            return;
        }

        /// <summary>
        /// Notified when a scroll occurs with the initial on down <see cref="MotionEvent"/> and the current move <see cref="MotionEvent"/>.
        /// </summary>
        /// <param name="e1">e1 The first down motion event that started the fling.</param>
        /// <param name="e2">e2 The move motion event that triggered the current onFling.</param>
        /// <param name="distanceX">distanceX The distance along the X axis that has been scrolled since the last call to onScroll.</param>
        /// <param name="distanceY">distanceY The distance along the Y axis that has been scrolled since the last call to onScroll.</param>
        /// <returns>returns true if the event is consumed, else false.</returns>
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return true;
        }

        /// <summary>
        /// Notified when the user has pressed the <see cref="ExpanderHeader"/>.
        /// </summary>
        /// <param name="e">e the MotionEvent object that describes the event.</param>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Verified")]
        public void OnShowPress(MotionEvent e)
        {
            return;
        }

        /// <summary>
        /// Notified when a tap occurs with the up <see cref="MotionEvent"/> that triggered it.
        /// </summary>
        /// <param name="e">e The up motion that completed the first tap.</param>
        /// <returns>returns true if the event is consumed, else false.</returns>
        public bool OnSingleTapUp(MotionEvent e)
        {
            if (this.Expander is not null)
            {
                if (this.IsExpanded)
                {
                    this.Expander.RaiseCollapsingEvent();
                }
                else
                {
                    this.Expander.RaiseExpandingEvent();
                }
            }

            return true;
        }

        /// <summary>
        /// Updates the icon view in the item header.
        /// </summary>
        internal void UpdateIconView()
        {
            if (this.HeaderView is null || (this.IconView is null && this.IconPosition == IconPosition.None))
            {
                return;
            }
            else if (this.IconView is null)
            {
                this.IconView = this.CreateIndicatorView();
                this.UpdateIconViewDirection(this.IsExpanded);
            }

            this.AddChildView(this.IconView, 0);
        }

        /// <summary>
        /// Updates the expander item icon view based on expand or collapse properties.
        /// </summary>
        /// <param name="isExpand">If true, it will update the collapse icon view direction, else update the expand icon view direction.</param>
        internal void UpdateIconViewDirection(bool isExpand)
        {
            if (this.IconView is null)
            {
                return;
            }

            if (isExpand)
            {
                this.IconView.Rotation = 270f;
            }
            else
            {
                this.IconView.Rotation = 90f;
            }
        }

        /// <summary>
        /// Updates the expander header icon view visibility based on icon position property through initial header view creation and run time property update.
        /// </summary>
        internal void UpdateIconViewVisibilityBasedOnIconPosition()
        {
            if (this.IconView is null)
            {
                return;
            }

            if (this.IconPosition == IconPosition.None)
            {
                this.IconView.SetItemVisibility(false);
            }
            else
            {
                this.IconView.SetItemVisibility(true);
            }
        }

        /// <summary>
        /// Measure method.
        /// </summary>
        /// <param name="widthMeasureSpec">Width measuring values.</param>
        /// <param name="heightMeasureSpec">Height measuring values.</param>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            if (this.HeaderView is null)
            {
                this.SetMeasuredDimension(0, 0);
                return;
            }

            double height = this.MeasuredHeight > 0 ? this.MeasuredHeight : double.PositiveInfinity;
            int specWidth = global::Android.Views.View.MeasureSpec.GetSize(widthMeasureSpec);
            int width = specWidth > 0 ? specWidth : this.Resources.DisplayMetrics.WidthPixels;

            Size size = CodeSharingHelper.MeasureTemplateView(this.HeaderView, width, height);
            if (this.IconView is not null && this.IconPosition != IconPosition.None)
            {
                int iconViewWidth = this.ConvertDpToPixels(40d) / 2;

                this.IconView.SetMinimumWidth(iconViewWidth);
                this.IconView.SetMinimumHeight(size.Height);
                this.IconView.Measure(iconViewWidth, size.Height);
            }

            size = new Size(Math.Max(this.IconPosition == IconPosition.None || this.IconView is null ? 0 : this.IconView.MeasuredWidth, size.Width), size.Height);
            this.SetMeasuredDimension(width, size.Height);
        }

        /// <summary>
        /// Layout method.
        /// </summary>
        /// <param name="changed">Defines Changes event.</param>
        /// <param name="left">Left value.</param>
        /// <param name="top">Top value/.</param>
        /// <param name="right">Right value.</param>
        /// <param name="bottom">Bottom value.</param>
        [System.Security.SecuritySafeCritical]
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (this.HeaderView is null)
            {
                return;
            }

            int isRTL = 0;
            if (this.LayoutDirection == LayoutDirection.Rtl || this.Context.Resources.Configuration.LayoutDirection == global::Android.Views.LayoutDirection.Rtl)
            {
                isRTL = 1;
            }

            int height = bottom - top < 0 ? top - bottom : bottom - top;

            var iconposition = this.IconPosition;
            int iconViewWidth = this.ConvertDpToPixels(40d) / 2;

            if (isRTL == 1)
            {
                if (this.IconView is null)
                {
                    iconposition = IconPosition.None;
                }

                if (iconposition == IconPosition.End)
                {
                    iconposition = IconPosition.Begin;
                }
                else if (iconposition == IconPosition.Begin)
                {
                    iconposition = IconPosition.End;
                }
            }

            if (iconposition == IconPosition.Begin)
            {
                this.IconView.Layout(this.iconViewPadding, 0, iconViewWidth, height);
                CodeSharingHelper.UpdateTemplateLayout(this.HeaderView, this.ConvertPixelsToDp(this.Width - (this.IconView.Width + this.iconViewPadding)), this.ConvertPixelsToDp(height));
                this.HeaderView.Layout(this.IconView.Width + this.iconViewPadding, 0, this.Width, height);
            }
            else if (iconposition == IconPosition.End)
            {
                int iconViewBegin = this.Width - iconViewWidth;

                this.IconView.Layout(iconViewBegin, 0, this.Width - this.iconViewPadding, height);

                int headerWidth = iconViewBegin - this.iconViewPadding;

                CodeSharingHelper.UpdateTemplateLayout(this.HeaderView, this.ConvertPixelsToDp(headerWidth), this.ConvertPixelsToDp(height));
                this.HeaderView.Layout(0, 0, headerWidth, height);
            }
            else
            {
                CodeSharingHelper.UpdateTemplateLayout(this.HeaderView, this.ConvertPixelsToDp(this.Width), this.ConvertPixelsToDp(height));
                this.HeaderView.Layout(0, 0, this.Width, height);
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Disposing object.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(true);
                if (this.HeaderView is not null)
                {
                    this.RemoveChildrenInView(this.HeaderView);
                    this.HeaderView.Dispose();
                }

                if (this.IconView is not null)
                {
                    this.RemoveChildrenInView(this.IconView);
                    this.IconView.Dispose();
                }

                if (this.gestureDetector is not null)
                {
                    this.gestureDetector.Dispose();
                    this.gestureDetector = null;
                }
            }
        }

        /// <summary>
        /// Create the platform-specific indicator view.
        /// </summary>
        /// <returns>Returns the view element.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Verified")]
        private View CreateIndicatorView()
        {
            var fontCollection = Typeface.Default;
            fontCollection = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "ExpanderFontIcons.ttf");
            TextView text = new TextView(this.Context)
            {
                TextAlignment = global::Android.Views.TextAlignment.Center,
                Gravity = GravityFlags.Center,
                Typeface = fontCollection,
                Text = "\uE70B",
                TextSize = 12,
                Rotation = 270,
            };
            text.SetTextColor(Color.ParseColor("#000000"));
            return text;
        }

        /// <summary>
        /// Performs header setup.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        private void SetUp()
        {
            this.TextAlignment = global::Android.Views.TextAlignment.Center;
            this.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            this.gestureDetector = new GestureDetector(this.Context, this);
            this.density = this.Resources.DisplayMetrics.Density;
        }
    }
}
