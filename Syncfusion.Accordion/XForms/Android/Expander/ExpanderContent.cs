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

    /// <summary>
    /// Container content control of expander.
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    internal class ExpanderContent : FrameLayout
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderContent"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        public ExpanderContent(Context context)
            : base(context)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderContent"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public ExpanderContent(Context context, IAttributeSet attributeSet)
                : base(context, attributeSet)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderContent"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        /// <param name="definedStyle">The defined style.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public ExpanderContent(Context context, IAttributeSet attributeSet, int definedStyle)
               : base(context, attributeSet, definedStyle)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderContent"/> class.
        /// </summary>
        /// <param name="context">Application context.</param>
        /// <param name="attributeSet">Attribute Set.</param>
        /// <param name="definedStyle">The defined style.</param>
        /// <param name="definedResource">The defined resource.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public ExpanderContent(Context context, IAttributeSet attributeSet, int definedStyle, int definedResource)
               : base(context, attributeSet, definedStyle, definedResource)
        {
            this.SetUp();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderContent"/> class.
        /// </summary>
        /// <param name="javaReference">The JavaReference.</param>
        /// <param name="transfer">Jni Handler.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Verified")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public ExpanderContent(IntPtr javaReference, JniHandleOwnership transfer)
               : base(javaReference, transfer)
        {
            this.SetUp();
        }

        /// <summary>
        /// Gets the ContentView.
        /// </summary>
        internal View ContentView
        {
            get { return this.Expander?.Content; }
        }

        /// <summary>
        /// Gets or sets the SfExpander which owns a content.
        /// </summary>
        internal SfExpander Expander { get; set; }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Disposing value.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                if (this.ContentView is not null)
                {
                    this.RemoveChildrenInView(this.ContentView);
                    this.ContentView.Dispose();
                }

                this.Expander = null;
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

            if (this.Expander.IsExpanded && this.ContentView is not null)
            {
                double height = this.MeasuredHeight > 0 ? this.MeasuredHeight : double.PositiveInfinity;
                int width = this.MeasuredWidth > 0 ? this.MeasuredWidth : this.Resources.DisplayMetrics.WidthPixels;

                Size size = CodeSharingHelper.MeasureTemplateView(this.ContentView, width, height);

                this.SetMeasuredDimension(size.Width, size.Height);
            }
            else
            {
                this.SetMeasuredDimension(0, 0);
            }
        }

        /// <summary>
        /// Layout method.
        /// </summary>
        /// <param name="changed">Defines Changes event.</param>
        /// <param name="left">Left value.</param>
        /// <param name="top">Top value/.</param>
        /// <param name="right">Right value.</param>
        /// <param name="bottom">Bottom value.</param>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int height = bottom - top < 0 ? top - bottom : bottom - top;
            CodeSharingHelper.UpdateTemplateLayout(this.ContentView, this.ConvertPixelsToDp(this.Width), this.ConvertPixelsToDp(height), 0, 0);

           this.ContentView?.Layout(0, 0, Width, height);
        }

        /// <summary>
        /// Performs content setup.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Verified")]
        private void SetUp()
        {
            this.SetClipChildren(true);
            this.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            this.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }
    }
}
