// The example's Android side: an activity that starts Forms and shows a page holding an SfAccordion, and
// the few things a user does on a screen (find the accordion's item views, tap one).
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Syncfusion.XForms.Accordion;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace AccordionExample
{
    [Activity(Label = "Accordion example", MainLauncher = true)]
    public class AccordionActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            LoadApplication(new Xamarin.Forms.Application { MainPage = new AccordionPage() });
        }
    }

    public class AccordionPage : ContentPage
    {
        public static readonly string[] Titles = { "Live TV", "Video on demand", "Trailers", "Search", "Account", "Subscription", "Updates", "Contact us" };

        public AccordionPage()
        {
            this.Title = "Accordion";
            this.Accordion = new SfAccordion();
            foreach (var title in Titles)
                this.Accordion.Items.Add(MakeItem(title));
            this.Content = this.Accordion;
        }

        public SfAccordion Accordion { get; }

        /// <summary>An item with a one-line header and a tall content (text and a 400 dp panel).</summary>
        public static AccordionItem MakeItem(string title) => new AccordionItem
        {
            Header = new Label { Text = title, FontSize = 18 },
            Content = new StackLayout { Children = { new Label { Text = "What " + title + " offers." }, new BoxView { HeightRequest = 400 } } },
        };
    }

    /// <summary>The accordion as it is on the screen.</summary>
    public static class Screen
    {
        /// <summary>The native views of the accordion's items, top to bottom (renderer, native accordion, scroll view, list).</summary>
        public static List<ViewGroup> ItemViews(SfAccordion accordion)
        {
            var renderer = (ViewGroup)Platform.GetRenderer(accordion).View;
            var list = (ViewGroup)((ViewGroup)((ViewGroup)renderer.GetChildAt(0)).GetChildAt(0)).GetChildAt(0);
            var views = new List<ViewGroup>();
            for (int i = 0; i < list.ChildCount; i++)
                views.Add((ViewGroup)list.GetChildAt(i));
            return views;
        }

        /// <summary>The header part of an item view (the content part is child 1).</summary>
        public static View Header(ViewGroup itemView) => itemView.GetChildAt(0);

        public static int ScreenTop(View view)
        {
            var location = new int[2];
            view.GetLocationOnScreen(location);
            return location[1];
        }

        /// <summary>A finger down and up at the middle of the view, sent to the activity's window as Android does.</summary>
        public static void Tap(Activity activity, View view)
        {
            var location = new int[2];
            view.GetLocationOnScreen(location);
            float x = location[0] + view.Width / 2f, y = location[1] + view.Height / 2f;
            activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, 80, MotionEventActions.Up, x, y, 0));
        }
    }
}
