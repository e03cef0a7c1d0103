namespace Syncfusion.Platform.Mapping
{
    using System;
    using System.Runtime.CompilerServices;
    using Android.Runtime;
    using Android.Views;
    using Syncfusion.XForms.Android.Core;
    using Syncfusion.XForms.Expander;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// A sharing helper class that contains method used to call from portable and needed to implement platform functionalities.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    internal static class CodeSharingHelper
    {
        /// <summary>
        /// Updates the expander item content template layout.
        /// </summary>
        /// <param name="elementRenderer">The view that has to layout.</param>
        /// <param name="width">Width value.</param>
        /// <param name="height">height value.</param>
        /// <param name="x">X coordinate value.</param>
        /// <param name="y">Y coordinate value.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static void UpdateTemplateLayout(object elementRenderer, double width, double height, double x = 0, double y = 0)
        {
            var view = elementRenderer as IVisualElementRenderer;
            if (!(view is null) && !(view.Element is null))
            {
                view.Element.Layout(new Rectangle(x, y, width, height));
            }
        }

        /// <summary>
        /// Measures the template view of an expander item and lays out its native view.
        /// </summary>
        /// <param name="elementRenderer">The renderer of expander item.</param>
        /// <param name="width">Width of the renderer.</param>
        /// <param name="height">Height of the renderer.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static void MeasureTemplateLayout(object elementRenderer, double width, double height)
        {
            var view = elementRenderer as IVisualElementRenderer;
            if (!(view is null) && !(view.Element is null))
            {
                float viewDensity = 1;
                viewDensity = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                var sizeRequest = view.Element.Measure(width, height, MeasureFlags.IncludeMargins);

                double viewBase = (int)width == 0 ? Math.Max(width, sizeRequest.Request.Width * viewDensity) : width;
                view.View.Layout(0, 0, (int)viewBase, (int)(sizeRequest.Request.Height * viewDensity));
            }
        }

        /// <summary>
        /// Gets the size of the measured view.
        /// </summary>
        /// <param name="elementRenderer">The expander item content or header view.</param>
        /// <param name="width">Width value of the content view.</param>
        /// <param name="height">Height value of the content view.</param>
        /// <returns>Returns the size of the content view.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Security.SecuritySafeCritical]
        internal static global::Android.Util.Size MeasureTemplateView(object elementRenderer, double width, double height)
        {
            var view = elementRenderer as IVisualElementRenderer;
            if (!(view is null) && !(view.Element is null))
            {
                float viewDensity = 1;
                viewDensity = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                width = width <= 0 ? Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels / viewDensity : width;
                height = double.IsPositiveInfinity(height) || height <= 0 ? double.PositiveInfinity : height;
                var sizeRequest = view.Element.Measure(width, height, MeasureFlags.IncludeMargins);
                return new global::Android.Util.Size((int)(sizeRequest.Request.Width * viewDensity), (int)(sizeRequest.Request.Height * viewDensity));
            }
            else
            {
                return new global::Android.Util.Size(0, 0);
            }
        }

        /// <summary>
        /// Updates the forms view to layout.
        /// </summary>
        /// <param name="view">The forms view to be updated.</param>
        /// <param name="width">Width of the forms view.</param>
        /// <param name="height">Height of teh forms view.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static void UpdateFormsViewLayout(Xamarin.Forms.View view, double width, double height)
        {
            var rect = view.Bounds;
            rect.Width = width;
            rect.Height = height;
            view.Layout(rect);
        }

        /// <summary>
        /// Checks whether view is instance of IVisualElement Renderer.
        /// </summary>
        /// <param name="elementRenderer">The element renderer.</param>
        /// <returns>Returns boolean value.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static bool CheckViewIsVisualElementRenderer(object elementRenderer)
        {
            return elementRenderer is IVisualElementRenderer;
        }

        /// <summary>
        /// Updates the flow direction property in the visual element.
        /// </summary>
        /// <param name="visualElement">The visual element.</param>
        /// <param name="flowDirection">The flow direction value.</param>
        [System.Security.SecuritySafeCritical]
        internal static void UpdateFlowDirection(object visualElement, Xamarin.Forms.FlowDirection flowDirection)
        {
            if (visualElement is VisualElement view)
            {
                view.FlowDirection = flowDirection;
            }
        }

        /// <summary>
        /// Gets the native view equivalent to form view.
        /// </summary>
        /// <param name="childView">The childview to be converted from form view.</param>
        /// <param name="parentView">The parent view from which the child's rendere will get.</param>
        /// <param name="context">The context in which the native view is created.</param>
        /// <returns>Returns the native view.</returns>
        [System.Security.SecuritySafeCritical]
        internal static Android.Views.View CreateNativeView(object childView, VisualElement parentView, Android.Content.Context context)
        {
            if (!(childView is Xamarin.Forms.View childFormsView))
            {
                return null;
            }

            var nativeView = Syncfusion.XForms.Android.Core.Utils.GetNativeView(childFormsView, parentView, parentView.BindingContext, context, false);

            if (nativeView is null)
            {
                return null;
            }

            float viewDensity = 1;
            viewDensity = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
            var sizeRequest = childFormsView.Measure((global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels / viewDensity), double.PositiveInfinity, MeasureFlags.IncludeMargins);

            childFormsView.Layout(new Rectangle(0, 0, sizeRequest.Request.Width, sizeRequest.Request.Height));
            nativeView.Layout(0, 0, (int)(sizeRequest.Request.Width * viewDensity), (int)(sizeRequest.Request.Height * viewDensity));
            return nativeView;
        }

        /// <summary>
        /// Updates the form view layout direction.
        /// </summary>
        /// <param name="element">Forms control view.</param>
        /// <param name="expander">Native expander instance.</param>
        [System.Security.SecuritySafeCritical]
        internal static void UpdateFlowDirectionToFormsView(SfExpander element, Syncfusion.XForms.Android.Expander.SfExpander expander)
        {
            if (element.Header is not null)
            {
                UpdateFlowDirection(element.Header, element.FlowDirection);
            }

            if (element.Content is not null)
            {
                UpdateFlowDirection(element.Content, element.FlowDirection);
            }
        }

        /// <summary>
        /// Updates the form view to native view.
        /// </summary>
        /// <param name="element">Form view element.</param>
        /// <param name="expander">Native expander instance.</param>
        [System.Security.SecuritySafeCritical]
        internal static void UpdateFormsViewToNativeView(SfExpander element, Syncfusion.XForms.Android.Expander.SfExpander expander)
        {
            if (element.Header is not null)
            {
                expander.Header = CreateNativeView(element.Header, element, expander.Context);
            }

            if (element.Content is not null)
            {
                expander.Content = CreateNativeView(element.Content, element, expander.Context);
            }
        }
    }
}
