// Stand-in for Syncfusion's SfPopupLayout (assembly Syncfusion.SfPopupLayout.XForms): a Forms ContentView that
// keeps IsOpen; Show()/IsOpen = true raises Opening (cancelable), builds PopupView's content from its
// ContentTemplate and lists the popup in OpenPopups (what is on screen); Dismiss()/IsOpen = false raises
// Closing (cancelable) and takes it off.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AnimationMode { None, Zoom }

    public enum RelativePosition { AlignCenter }

    /// <summary>Frame colours of the popup.</summary>
    public class PopupStyle
    {
        public Color BorderColor { get; set; }
        public double BorderThickness { get; set; }
        public double CornerRadius { get; set; }
        public Color FooterBackgroundColor { get; set; }
        public Color AcceptButtonBackgroundColor { get; set; }
        public Color AcceptButtonTextColor { get; set; }
    }

    /// <summary>The popup window; its Content comes from ContentTemplate when the popup opens.</summary>
    public class PopupView : ContentView
    {
        public PopupView()
        {
            PopupStyle = new PopupStyle();
        }

        public PopupStyle PopupStyle { get; }
        public DataTemplate ContentTemplate { get; set; }
        public AnimationMode AnimationMode { get; set; }
        public bool ShowHeader { get; set; } = true;
        public bool ShowFooter { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
    }

    public class SfPopupLayout : ContentView, IDisposable
    {
        static readonly List<SfPopupLayout> openPopups = new List<SfPopupLayout>();

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n),
                coerceValue: (b, v) => ((SfPopupLayout)b).AllowOpenChange((bool)v));

        View pendingContent;

        public SfPopupLayout()
        {
            PopupView = new PopupView { Parent = this };
        }

        public event EventHandler<CancelEventArgs> Opening;
        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>The popups open at this moment, oldest first.</summary>
        public static IReadOnlyList<SfPopupLayout> OpenPopups => openPopups;

        public PopupView PopupView { get; }
        public View BackgroundLayout { get; set; }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public void Show()
        {
            IsOpen = true;
        }

        /// <summary>Opens the popup next to relativeView, showing content instead of ContentTemplate's.</summary>
        public void ShowRelativeToView(View relativeView, RelativePosition position, double absoluteX, double absoluteY,
            View header, View footer, View content)
        {
            pendingContent = content;
            IsOpen = true;
        }

        public void Dismiss()
        {
            IsOpen = false;
        }

        public void Dispose()
        {
            IsOpen = false;
            PopupView.Content = null;
        }

        /// <summary>Raises Opening or Closing before IsOpen changes; a handler's Cancel keeps the old value.</summary>
        object AllowOpenChange(bool open)
        {
            if (open == IsOpen)
                return open;
            var args = new CancelEventArgs();
            (open ? Opening : Closing)?.Invoke(this, args);
            if (args.Cancel)
            {
                pendingContent = null;
                return !open;
            }
            return open;
        }

        void OnIsOpenChanged(bool open)
        {
            if (open)
            {
                if (pendingContent != null)
                    PopupView.Content = pendingContent;
                else if (PopupView.ContentTemplate != null)
                    PopupView.Content = CreateContent(PopupView.ContentTemplate);
                pendingContent = null;
                openPopups.Add(this);
            }
            else
                openPopups.Remove(this);
        }

        View CreateContent(DataTemplate template)
        {
            object content = template.CreateContent();
            return content is ViewCell cell ? cell.View : (View)content;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(PopupView, BindingContext);
        }
    }
}
