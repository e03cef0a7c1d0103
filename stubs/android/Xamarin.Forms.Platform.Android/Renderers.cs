// Stands in for the renderer classes of Xamarin.Forms.Platform.Android. A renderer is a native ViewGroup that
// follows one Forms element: SetElement calls OnElementChanged, property changes call OnElementPropertyChanged,
// and the element's bounds (dp) place the native view (px). Child renderers are its child views.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public partial class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public partial interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;
        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
        void SetElement(VisualElement element);
        void UpdateLayout();
    }

    interface IReleasableRenderer
    {
        void Release();
    }

    public abstract partial class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer, IReleasableRenderer where TElement : VisualElement
    {
        bool layoutPending;

        protected VisualElementRenderer(Context context) : base(context) { }
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element != null && !(element is TElement))
                throw new ArgumentException($"{GetType().Name} renders {typeof(TElement).Name}, not {element.GetType().Name}.");
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                Release(old);
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChangedHandler;
                ((IVisualElementController)element).BatchCommitted += OnBatchCommitted;
                Platform.SetRenderer(element, this);
                ((IVisualElementController)element).IsPlatformEnabled = true;
            }
            // Xamarin.Forms' VisualElementRenderer also builds its children's renderers at this
            // point through its packager, and a tracker that lays out the native view. This stub
            // makes neither, leaving child renderers to HeadlessPlatform.Attach and placement to
            // UpdateLayout.
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) => ElementPropertyChanged?.Invoke(this, e);

        void OnElementPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(VisualElement.X) || e.PropertyName == nameof(VisualElement.Y)
                || e.PropertyName == nameof(VisualElement.Width) || e.PropertyName == nameof(VisualElement.Height))
            {
                if (((IVisualElementController)Element).Batched) layoutPending = true;
                else UpdateLayout();
            }
        }

        void OnBatchCommitted(object sender, EventArg<VisualElement> e)
        {
            if (layoutPending) { layoutPending = false; UpdateLayout(); }
        }

        /// <summary>Stops following the element (the platform calls this before it disposes a renderer).</summary>
        internal void Release(TElement element)
        {
            element.PropertyChanged -= OnElementPropertyChangedHandler;
            ((IVisualElementController)element).BatchCommitted -= OnBatchCommitted;
            if (Platform.GetRenderer(element) == this)
            {
                Platform.SetRenderer(element, null);
                ((IVisualElementController)element).IsPlatformEnabled = false;
            }
        }

        void IReleasableRenderer.Release() { if (Element != null) Release(Element); }

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint) =>
            HeadlessMeasure.EstimatePixels(Element, widthConstraint, heightConstraint);

        /// <summary>Places this view in its parent renderer at the element's bounds.</summary>
        public void UpdateLayout()
        {
            if (Element == null || !(Parent is IVisualElementRenderer) || Element.Width < 0 || Element.Height < 0)
                return;
            var b = Element.Bounds;
            int l = HeadlessMeasure.ToPixels(b.X), t = HeadlessMeasure.ToPixels(b.Y);
            int r = l + HeadlessMeasure.ToPixels(b.Width), bottom = t + HeadlessMeasure.ToPixels(b.Height);
            Measure(r - l, bottom - t);
            Layout(l, t, r, bottom);
        }

        /// <summary>
        /// Android measure specs carry a mode in their top two bits, which this override does not
        /// read. It takes each spec as a plain pixel size, which is how UpdateLayout and
        /// GetDesiredSize pass them here.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(Math.Max(widthMeasureSpec, 0), Math.Max(heightMeasureSpec, 0));

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // A page at the top of the window takes the window's size (converted to dp) as its Forms bounds.
            if (Element is Page && !(Parent is IVisualElementRenderer))
            {
                float density = Resources.DisplayMetrics.Density;
                Element.Layout(new Rectangle(0, 0, (r - l) / density, (b - t) / density));
            }
            for (int i = 0; i < ChildCount; i++)
                (GetChildAt(i) as IVisualElementRenderer)?.UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Release(Element);
            base.Dispose(disposing);
        }
    }

    public abstract partial class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control, 0);
        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            if (Control == null)
                return base.GetDesiredSize(widthConstraint, heightConstraint);
            Control.Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(Control.MeasuredWidth, Control.MeasuredHeight));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (Control != null)
            {
                Control.Measure(r - l, b - t);
                Control.Layout(0, 0, r - l, b - t);
            }
        }

        /// <summary>A disposed renderer releases its native control with itself.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The renderer of a view that has no renderer of its own (layouts and most controls).</summary>
    public partial class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
        public ViewRenderer() { }
    }

    public partial class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
        public PageRenderer() { }
    }

    /// <summary>A TextView showing the label's text, size and colour.</summary>
    public partial class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }
        public LabelRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new TextView(Context));
            UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName
                || e.PropertyName == Label.FontSizeProperty.PropertyName || e.PropertyName == Label.TextColorProperty.PropertyName
                || e.PropertyName == Label.MaxLinesProperty.PropertyName))
                UpdateText();
        }

        void UpdateText()
        {
            Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
            Control.TextSize = (float)Element.FontSize;
            // A colour set back to Default, or MaxLines set back to -1, leaves the earlier value
            // on the TextView here, whereas Xamarin.Forms' label renderer restores the defaults.
            // Alignment, font family, font attributes and line breaking are not applied at all.
            if (!Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
            if (Element.MaxLines != -1)
                Control.SetMaxLines(Element.MaxLines);
        }
    }

    /// <summary>An EditText kept in step with the entry's text both ways, with the placeholder as its hint.</summary>
    public partial class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        public EntryRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
            {
                SetNativeControl(new EditText(Context));
                Control.TextChanged += (s, args) =>
                {
                    if (Element != null && Element.Text != Control.Text)
                        ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, Control.Text);
                };
            }
            // Only the text, placeholder and font size are copied, and of later changes only the
            // text and placeholder are followed. Xamarin.Forms' entry renderer also applies
            // colours, keyboard, password mode, alignment, return key and more.
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
            Control.TextSize = (float)Element.FontSize;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
                return;
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != (Element.Text ?? ""))
                Control.Text = Element.Text;
            else if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
                Control.Hint = Element.Placeholder;
        }
    }

    public static partial class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            self.IsDefault ? AColor.Transparent : new AColor((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }
}
