namespace Syncfusion.Platform.Mapping
{
    using System;
    using System.Runtime.CompilerServices;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Views;
    using Java.Lang;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// A helper class that contains all platform extended methods to use in control level.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    internal static class XamarinExtensions
    {
        /// <summary>
        /// The system display density.
        /// </summary>
        private static float density = Android.Content.Res.Resources.System.DisplayMetrics.Density;

        /// <summary>
        /// Converts the pixels value to Display Independent pixels(dp).
        /// </summary>
        /// <param name="view">The view that calls this method.</param>
        /// <param name="pixels">The value that has to be converted.</param>
        /// <returns>The value of Dp.</returns>
        internal static int ConvertPixelsToDp(this object view, double pixels)
        {
            return (int)(pixels / density);
        }

        /// <summary>
        /// Converts the Display Independent pixels value to pixels.
        /// </summary>
        /// <param name="view">The view that calls this method.</param>
        /// <param name="dp">The value that has to be converted.</param>
        /// <returns>The value of pixels.</returns>
        internal static int ConvertDpToPixels(this object view, double dp)
        {
            return (int)(dp * density);
        }

        /// <summary>
        /// Invalidation method used to invalidate the UI during load and new UI creation.
        /// </summary>
        /// <param name="view">The view that calls this method.</param>
        internal static void InvalidateView(this Android.Views.ViewGroup view)
        {
            view.RequestLayout();
        }

        /// <summary>
        /// Remove the child view from iew.
        /// </summary>
        /// <param name="element">View that parent child from the child view.</param>
        /// <param name="childview">Child view that remove from the element.</param>
        internal static void RemoveChildrenInView(this Android.Views.ViewGroup element, Android.Views.View childview)
        {
            element.RemoveView(childview);
        }

        /// <summary>
        /// Add the child view in reverse order for the expander item.
        /// </summary>
        /// <param name="element">The Linear layout or view group element in which the element has to be added.</param>
        /// <param name="view">The view which has to be added as child in view element.</param>
        /// <param name="index">Index of the child view.</param>
        internal static void AddChildInView(this Android.Views.ViewGroup element, Android.Views.View view, int index = 0)
        {
            element.AddView(view, index);
        }

        /// <summary>
        /// Remove all the childrens from the layout.
        /// </summary>
        /// <param name="element">View that parent child from the child view.</param>
        internal static void RemoveChildrens(this Android.Views.ViewGroup element)
        {
            if (element.ChildCount > 0)
            {
                element.RemoveAllViews();
            }
        }

        /// <summary>
        /// Adds the child view in view.
        /// </summary>
        /// <param name="element">View that parent child from the child view.</param>
        /// <param name="childView">The child view to be added in view.</param>
        /// <param name="index">Index of the child view.</param>
        internal static void AddChildView(this ViewGroup element, Android.Views.View childView, int index = 0)
        {
            if (childView is null)
            {
                return;
            }

            if (element.IndexOfChild(childView) == -1)
            {
                element.AddView(childView, index);
            }
        }

        /// <summary>
        /// Set visibility of the native view element in layout.
        /// </summary>
        /// <param name="element">Native view element.</param>
        /// <param name="isVisible">Boolean value.</param>
        internal static void SetItemVisibility(this Android.Views.View element, bool isVisible)
        {
            element.Visibility = isVisible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Update the native view layout background color.
        /// </summary>
        /// <param name="element">The layout view which has to be background color updated.</param>
        /// <param name="color">The color should be updated.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        internal static void UpdateBackgroundColor(this ViewGroup element, Color color)
        {
            element.SetBackgroundColor(color);
        }

        /// <summary>
        /// Get the native platform-specific color.
        /// </summary>
        /// <param name="color">Color to get the corresponding platform color.</param>
        /// <returns>
        /// Returns a native platform-specific color.
        /// </returns>
        internal static Android.Graphics.Color GetNativePlatformColor(this Xamarin.Forms.Color color)
        {
            return color.ToAndroid();
        }
    }
}
