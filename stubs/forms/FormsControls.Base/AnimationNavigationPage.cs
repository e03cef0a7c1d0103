// Stand-in for FormsControls.Base (assembly FormsControls.Base): a NavigationPage whose pages may ask for a
// slide animation. Drawing the animation is the device's work; the navigation page tells an IAnimationPage
// that its push or pop animation started and finished.
using System;
using Xamarin.Forms;

namespace FormsControls.Base
{
    // Lengths in milliseconds. Callers spell two of the names in capitals as well.
    public enum AnimationDuration { Shorter = 150, Short = 200, Fast = 250, Medium = 300, Normal = 400, NORMAL = Normal }

    public enum AnimationSubtype { Default, FromLeft, FromRight, FromBottom, FROM_LEFT = FromLeft }

    public interface IPageAnimation
    {
    }

    public class SlidePageAnimation : IPageAnimation
    {
        public AnimationDuration Duration { get; set; } = AnimationDuration.Medium;
        public AnimationSubtype Subtype { get; set; } = AnimationSubtype.Default;
    }

    public interface IAnimationPage
    {
        IPageAnimation PageAnimation { get; }
        void OnAnimationStarted(bool isPopAnimation);
        void OnAnimationFinished(bool isPopAnimation);
    }

    public class AnimationNavigationPage : NavigationPage
    {
        public AnimationNavigationPage() { Hook(); }
        public AnimationNavigationPage(Page root) : base(root) { Hook(); }

        void Hook()
        {
            Pushed += (s, e) => Animate(e.Page, false);
            Popped += (s, e) => Animate(e.Page, true);
        }

        static void Animate(Page page, bool isPop)
        {
            if (page is IAnimationPage animated)
            {
                animated.OnAnimationStarted(isPop);
                animated.OnAnimationFinished(isPop);
            }
        }
    }
}
