// Stands in for Android.Widget: frame, linear and scroll layouts that measure and place their children,
// and text and edit views that keep what they are given (text size in sp, lines, colours).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// This stub reads each measure spec as a plain pixel size, with zero or less meaning
        /// unbounded, unlike Android, where MeasureSpec packs a mode into the top two bits of the
        /// int alongside the size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom, maxW = 0, maxH = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone)
                    continue;
                c.Measure(Math.Max(widthMeasureSpec - padW, 0), ChildHeightSpec(heightMeasureSpec - padH));
                maxW = Math.Max(maxW, c.MeasuredWidth);
                maxH = Math.Max(maxH, c.MeasuredHeight);
            }
            SetMeasuredDimension(Math.Max(MinimumWidth, widthMeasureSpec > 0 ? widthMeasureSpec : maxW + padW),
                Math.Max(MinimumHeight, heightMeasureSpec > 0 ? heightMeasureSpec : maxH + padH));
        }

        internal virtual int ChildHeightSpec(int available) => Math.Max(available, 0);

        /// <summary>
        /// Every child is placed at the top-left inner corner and its margins are ignored here,
        /// while Android's FrameLayout adds each child's margins and honours its layout gravity.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int innerW = right - left - PaddingLeft - PaddingRight, innerH = bottom - top - PaddingTop - PaddingBottom;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone)
                    continue;
                int w = c.LayoutParameters?.Width == ViewGroup.LayoutParams.MatchParent ? innerW : c.MeasuredWidth;
                int h = c.LayoutParameters?.Height == ViewGroup.LayoutParams.MatchParent ? Math.Max(innerH, c.MeasuredHeight) : c.MeasuredHeight;
                c.Layout(PaddingLeft, PaddingTop, PaddingLeft + w, PaddingTop + h);
            }
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        /// <summary>
        /// No layout weight or gravity is applied in this stub, unlike Android's LinearLayout. A
        /// vertical layout always takes its content height, even when a height spec is given.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom, along = 0, across = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone)
                    continue;
                var m = c.LayoutParameters as ViewGroup.MarginLayoutParams;
                if (vertical)
                {
                    c.Measure(Math.Max(widthMeasureSpec - padW, 0), 0);
                    along += c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                    across = Math.Max(across, c.MeasuredWidth);
                }
                else
                {
                    c.Measure(0, Math.Max(heightMeasureSpec - padH, 0));
                    along += c.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0);
                    across = Math.Max(across, c.MeasuredHeight);
                }
            }
            int w = vertical ? (widthMeasureSpec > 0 ? widthMeasureSpec : across + padW) : (widthMeasureSpec > 0 ? Math.Min(widthMeasureSpec, along + padW) : along + padW);
            int h = vertical ? along + padH : (heightMeasureSpec > 0 ? heightMeasureSpec : across + padH);
            SetMeasuredDimension(Math.Max(MinimumWidth, w), Math.Max(MinimumHeight, h));
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int x = PaddingLeft, y = PaddingTop;
            int innerW = right - left - PaddingLeft - PaddingRight, innerH = bottom - top - PaddingTop - PaddingBottom;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone)
                    continue;
                var m = c.LayoutParameters as ViewGroup.MarginLayoutParams;
                if (vertical)
                {
                    y += m?.TopMargin ?? 0;
                    int w = c.LayoutParameters?.Width == ViewGroup.LayoutParams.MatchParent ? innerW : c.MeasuredWidth;
                    c.Layout(x + (m?.LeftMargin ?? 0), y, x + (m?.LeftMargin ?? 0) + w, y + c.MeasuredHeight);
                    y += c.MeasuredHeight + (m?.BottomMargin ?? 0);
                }
                else
                {
                    x += m?.LeftMargin ?? 0;
                    int h = c.LayoutParameters?.Height == ViewGroup.LayoutParams.MatchParent ? innerH : c.MeasuredHeight;
                    c.Layout(x, y + (m?.TopMargin ?? 0), x + c.MeasuredWidth, y + (m?.TopMargin ?? 0) + h);
                    x += c.MeasuredWidth + (m?.RightMargin ?? 0);
                }
            }
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    /// <summary>Holds one child whose height is left open; ScrollTo keeps the offset within the child's extent.</summary>
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public bool FillViewport { get; set; }

        internal override int ChildHeightSpec(int available) => 0;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var child = GetChildAt(0);
            int inner = MeasuredHeight - PaddingTop - PaddingBottom;
            if (FillViewport && child != null && child.MeasuredHeight < inner)
                child.Measure(Math.Max(MeasuredWidth - PaddingLeft - PaddingRight, 0), inner);
        }

        public override void ScrollTo(int x, int y)
        {
            var child = GetChildAt(0);
            int max = child == null ? 0 : Math.Max(0, child.Height + PaddingTop + PaddingBottom - Height);
            base.ScrollTo(0, Math.Clamp(y, 0, max));
        }
    }

    public partial class TextView : View
    {
        string text = "";
        float textSize = 14;

        public TextView(Context context) : base(context) { }

        public event EventHandler<Text.TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                if (old == text)
                    return;
                RequestLayout();
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }

        public string Hint { get; set; }
        /// <summary>Text size in scaled pixels (sp).</summary>
        public float TextSize { get => textSize; set { textSize = value; RequestLayout(); } }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public bool IsTextSelectable { get; private set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int MinLines { get; private set; }
        public Text.JustificationMode JustificationMode { get; set; }

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetTextIsSelectable(bool selectable) => IsTextSelectable = selectable;
        public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; RequestLayout(); }
        public void SetLines(int lines) { MaxLines = MinLines = lines; RequestLayout(); }
        public void SetMaxLines(int maxLines) { MaxLines = maxLines; RequestLayout(); }

        /// <summary>No font metrics headless: a character is taken as 0.55 and a line as 1.2 of the text size.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            float px = TextSize * Resources.DisplayMetrics.ScaledDensity;
            int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom;
            int room = widthMeasureSpec > 0 ? Math.Max(widthMeasureSpec - padW, 1) : int.MaxValue;
            var shown = string.IsNullOrEmpty(text) ? Hint ?? "" : text;
            int lines = 0, widest = 0;
            foreach (var line in shown.Split('\n'))
            {
                int w = (int)Math.Ceiling(line.Length * px * 0.55f);
                widest = Math.Max(widest, Math.Min(w, room));
                lines += Math.Max(1, (int)Math.Ceiling(w / (double)room));
            }
            lines = Math.Clamp(lines, Math.Max(MinLines, 1), Math.Max(MaxLines, 1));
            SetMeasuredDimension(Math.Max(MinimumWidth, widest + padW), Math.Max(MinimumHeight, (int)Math.Ceiling(lines * px * 1.2f) + padH));
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { SetMinimumHeight((int)(48 * Resources.DisplayMetrics.Density)); }
    }
}
