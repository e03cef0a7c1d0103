// Stands in for Android.Views: a view tree with children, padding, measure and layout kept as plain values,
// attach-to-window notifications, touch dispatch and gesture detection. Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }
    public enum LayoutDirection { Ltr = 0, Rtl = 1 }
    public enum TextAlignment { Center = 4 }

    [Flags]
    public enum GravityFlags { Center = 17 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public partial interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestLayout();
    }

    public partial class View : Java.Lang.Object
    {
        int measuredWidth, measuredHeight, lastWidthSpec = int.MinValue, lastHeightSpec = int.MinValue;
        bool layoutRequired;
        ViewStates visibility;

        public View(Context context) { Context = context ?? App.Application.Context; IsLayoutRequested = true; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = App.Application.Context; IsLayoutRequested = true; }

        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public IViewParent Parent { get; internal set; }
        public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public float Rotation { get; set; }
        public bool Enabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; }
        public Drawable Background { get; set; }
        public bool IsAttachedToWindow { get; private set; }

        public ViewStates Visibility
        {
            get => visibility;
            set { if (visibility != value) { visibility = value; RequestLayout(); } }
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid);

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
            RequestLayout();
        }

        public int MinimumWidth { get; private set; }
        public int MinimumHeight { get; private set; }
        public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; RequestLayout(); }
        public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; RequestLayout(); }

        // Positions in the parent, in pixels.
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth => measuredWidth;
        public int MeasuredHeight => measuredHeight;
        public bool IsLayoutRequested { get; private set; }

        /// <summary>Measures the view. Headless, a spec is a plain size in pixels: &gt; 0 is the room offered, 0 or less leaves the size open.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (IsLayoutRequested || widthMeasureSpec != lastWidthSpec || heightMeasureSpec != lastHeightSpec)
            {
                lastWidthSpec = widthMeasureSpec;
                lastHeightSpec = heightMeasureSpec;
                // Nothing checks that OnMeasure called SetMeasuredDimension; Android throws when
                // an override leaves it out, while here the old size stays.
                OnMeasure(widthMeasureSpec, heightMeasureSpec);
                layoutRequired = true;
            }
        }

        /// <summary>Reads a measure spec. Headless, a spec carries no mode bits: its size is the spec itself, 0 when open.</summary>
        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => Math.Max(measureSpec, 0);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(Math.Max(MinimumWidth, Math.Max(widthMeasureSpec, 0)), Math.Max(MinimumHeight, Math.Max(heightMeasureSpec, 0)));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            if (changed || layoutRequired || IsLayoutRequested)
            {
                layoutRequired = false;
                IsLayoutRequested = false;
                OnLayout(changed, l, t, r, b);
            }
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>Asks for a new measure and layout; for a view in an activity's window the pass runs on the main looper.</summary>
        public virtual void RequestLayout()
        {
            IsLayoutRequested = true;
            Parent?.RequestLayout();
        }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        public virtual void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }

        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.Left;
                y += v.Top;
                if (v.Parent is View p) { x -= p.ScrollX; y -= p.ScrollY; }
            }
            location[0] = x;
            location[1] = y;
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            // The frame is the whole screen; on Android the visible frame leaves out the system
            // bars and an open keyboard.
            var m = Resources.DisplayMetrics;
            outRect.Set(0, 0, m.WidthPixels, m.HeightPixels);
        }

        /// <summary>
        /// A disabled view never reaches OnTouchEvent here; Android calls OnTouchEvent on disabled
        /// views too and leaves it to decide.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => Enabled && Visibility == ViewStates.Visible && OnTouchEvent(e);
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        internal virtual void DispatchAttachedToWindow(bool attached)
        {
            if (IsAttachedToWindow == attached)
                return;
            IsAttachedToWindow = attached;
            if (attached) OnAttachedToWindow(); else OnDetachedFromWindow();
        }
    }

    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;
        public int ChildCount => children.Count;
        public bool ClipChildren { get; private set; } = true;
        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (index > children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"index={index} count={children.Count}");
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
            if (IsAttachedToWindow)
                child.DispatchAttachedToWindow(true);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            int index = children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            children.RemoveAt(index);
            child.DispatchAttachedToWindow(false);
            child.Parent = null;
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            while (children.Count > 0)
                RemoveViewAt(children.Count - 1);
        }

        /// <summary>
        /// Every child is measured with the group's own specs, ignoring padding and layout
        /// parameters, and the group then takes the default size; Android's ViewGroup leaves
        /// measuring children to subclasses.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (var child in children.ToArray())
                child.Measure(widthMeasureSpec, heightMeasureSpec);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        internal override void DispatchAttachedToWindow(bool attached)
        {
            base.DispatchAttachedToWindow(attached);
            foreach (var child in children.ToArray())
                child.DispatchAttachedToWindow(attached);
        }

        /// <summary>Hands the event to the topmost visible child under it (in the child's coordinates), else handles it here.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!Enabled || Visibility != ViewStates.Visible)
                return false;
            // Each event is hit-tested on its own, so a move that leaves a child's bounds goes to
            // another view or to this one; Android sends all events of a gesture to the child that
            // took the down, and first offers them to OnInterceptTouchEvent.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var c = children[i];
                float x = e.X + ScrollX, y = e.Y + ScrollY;
                if (c.Visibility != ViewStates.Visible || x < c.Left || x >= c.Right || y < c.Top || y >= c.Bottom)
                    continue;
                e.OffsetLocation(ScrollX - c.Left, ScrollY - c.Top);
                bool handled = c.DispatchTouchEvent(e);
                e.OffsetLocation(c.Left - ScrollX, c.Top - ScrollY);
                if (handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>An activity's window: its decor view is attached and screen-sized; a layout request in it runs one pass on the main looper.</summary>
    public partial class Window : Java.Lang.Object
    {
        public Window() { DecorView = new DecorFrame(); }
        public View DecorView { get; }
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        sealed class DecorFrame : Widget.FrameLayout
        {
            bool scheduled;
            public DecorFrame() : base(App.Application.Context) { DispatchAttachedToWindow(true); }

            public override void RequestLayout()
            {
                base.RequestLayout();
                if (scheduled)
                    return;
                scheduled = true;
                new Handler(Looper.MainLooper).Post(() =>
                {
                    scheduled = false;
                    var m = Resources.DisplayMetrics;
                    Measure(m.WidthPixels, m.HeightPixels);
                    Layout(0, 0, m.WidthPixels, m.HeightPixels);
                });
            }
        }
    }

    [System.Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400 }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        /// <summary>A touch event at (x, y), in the coordinates of the view it is dispatched to (also taken as the screen position).</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, X = x, Y = y, RawX = x, RawY = y };

        public void OffsetLocation(float deltaX, float deltaY) { X += deltaX; Y += deltaY; }
    }

    /// <summary>Turns down/move/up events into taps, long presses and scrolls for its listener.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        const long LongPressMillis = 500;
        readonly IOnGestureListener listener;
        readonly float touchSlop;
        MotionEvent down;
        bool moved;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
            touchSlop = 8 * (context ?? App.Application.Context).Resources.DisplayMetrics.Density;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = e;
                    moved = false;
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (down == null)
                        return false;
                    if (!moved && Math.Abs(e.RawX - down.RawX) <= touchSlop && Math.Abs(e.RawY - down.RawY) <= touchSlop)
                        return false;
                    moved = true;
                    // The distances here run from the down event to this one; Android's OnScroll
                    // reports the distance since the previous scroll call.
                    return listener.OnScroll(down, e, down.RawX - e.RawX, down.RawY - e.RawY);
                case MotionEventActions.Up:
                    if (down == null)
                        return false;
                    var start = down;
                    down = null;
                    if (moved)
                        return false;
                    // A long press is only recognised at the up event, from the time held; Android
                    // reports it while the finger is still down, after a timer. OnShowPress and
                    // OnFling are never called here.
                    if (e.EventTime - start.EventTime >= LongPressMillis) { listener.OnLongPress(start); return true; }
                    return listener.OnSingleTapUp(e);
                default:
                    down = null;
                    return false;
            }
        }

        public partial interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }
}
