// Native views for Forms views that are not in a page's layout (an accordion's or expander's header and
// content): the renderers of the view and of every view inside it, nested as the Forms views are.
namespace Syncfusion.XForms.Android.Core
{
    using System.Linq;
    using global::Android.Content;
    using global::Android.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    internal static class Utils
    {
        /// <summary>
        /// Returns the native view of view. The renderers are made before view joins parentView, so the
        /// platform does not make a second set; reuseRenderer hands back a renderer the view already has.
        /// </summary>
        internal static global::Android.Views.View GetNativeView(Xamarin.Forms.View view, VisualElement parentView, object bindingContext, Context context, bool reuseRenderer)
        {
            if (reuseRenderer && Platform.GetRenderer(view) is IVisualElementRenderer existing)
            {
                return existing.View;
            }

            var renderer = CreateRenderer(view, context);
            if (view.Parent == null)
            {
                view.Parent = parentView;
            }

            BindableObject.SetInheritedBindingContext(view, bindingContext);
            return renderer.View;
        }

        private static IVisualElementRenderer CreateRenderer(VisualElement element, Context context)
        {
            var renderer = Platform.CreateRendererWithContext(element, context);
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
            {
                ((ViewGroup)renderer.View).AddView(CreateRenderer(child, context).View);
            }

            return renderer;
        }
    }
}
