// Runs the example: launches AccordionActivity headless, prints the accordion as shown, taps the header of
// the last item (Single mode), switches to Multiple mode and taps the first, then brings the last item into
// view, printing the screen after each step.
using System;
using System.Linq;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace AccordionExample
{
    static class Program
    {
        static int Main()
        {
            var activity = ActivityThread.Launch(typeof(AccordionActivity));
            MainLoop.Drain();
            var page = MainLoop.Invoke(() => (AccordionPage)Xamarin.Forms.Application.Current.MainPage);
            Print(page, "shown");

            MainLoop.Invoke(() => Screen.Tap(activity, Screen.Header(Screen.ItemViews(page.Accordion).Last())));
            MainLoop.Drain();
            Print(page, "after a tap on the header of \"" + AccordionPage.Titles.Last() + "\"");

            MainLoop.Invoke(() => page.Accordion.ExpandMode = Syncfusion.XForms.Accordion.ExpandMode.Multiple);
            MainLoop.Invoke(() => Screen.Tap(activity, Screen.Header(Screen.ItemViews(page.Accordion)[0])));
            MainLoop.Drain();
            Print(page, "in Multiple mode, after a tap on the header of \"" + AccordionPage.Titles[0] + "\"");

            MainLoop.Invoke(() => page.Accordion.BringIntoView(page.Accordion.Items.Last()));
            MainLoop.Drain();
            Print(page, "after BringIntoView(\"" + AccordionPage.Titles.Last() + "\")");

            ActivityThread.FinishAll();
            MainLoop.Drain();
            return MainLoop.Errors.Count == 0 ? 0 : 1;
        }

        static void Print(AccordionPage page, string when) => MainLoop.Invoke(() =>
        {
            Console.WriteLine($"-- {when}");
            var views = Screen.ItemViews(page.Accordion);
            for (int i = 0; i < views.Count; i++)
            {
                var item = page.Accordion.Items[i];
                Console.WriteLine($"  {(item.IsExpanded ? "[-]" : "[+]")} {((Xamarin.Forms.Label)item.Header).Text,-16} top {Screen.ScreenTop(views[i]),5} px, height {views[i].Height,5} px");
            }
        });
    }
}
