/*
 * Drives the accordion example on the headless Android platform and checks that the native
 * Syncfusion accordion keeps in step with the Forms accordion. Each test launches
 * AccordionActivity through Show, changes the Forms items or taps item headers inside
 * MainLoop.Invoke, and drains the loop before checking. Open compares the expanded items on both
 * sides and returns them as a string. Each test then finishes the activity. The static constructor
 * fixes the idiom and a fresh data folder before any test runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Android.App;
using AccordionExample;
using Syncfusion.XForms.Accordion;
using Syncfusion.XForms.Android.Accordion;
using Syncfusion.XForms.Android.Expander;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using NativeAccordion = Syncfusion.XForms.Android.Accordion.SfAccordion;

namespace Accordion.Tests
{
    // The example's page (eight items, the first open) as the headless platform shows it; taps go to the window.
    public class AccordionTests
    {
        /// <summary>
        /// Runs once before the first test. The new GUID gives each run its own MILETRO_DATA_DIR,
        /// so preferences written by an earlier run are not read back.
        /// </summary>
        static AccordionTests()
        {
            Environment.SetEnvironmentVariable("MILETRO_IDIOM", "phone");
            Environment.SetEnvironmentVariable("MILETRO_DATA_DIR", Path.Combine(Path.GetTempPath(), "accordion-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Launches the activity and reads MainPage in the same Invoke, then drains, so the tests
        /// start from the page as the launch left it.
        /// </summary>
        static (Activity Activity, AccordionPage Page) Show()
        {
            var shown = MainLoop.Invoke(() => (ActivityThread.Launch(typeof(AccordionActivity)), (AccordionPage)Xamarin.Forms.Application.Current.MainPage));
            MainLoop.Drain();
            return shown;
        }

        /// <summary>
        /// index counts the native item views in screen order, which after adds and moves is the
        /// Forms order only if the renderer kept them aligned. The tap lands on that view's header,
        /// as a finger would.
        /// </summary>
        static void Tap(Activity activity, AccordionPage page, int index)
        {
            MainLoop.Invoke(() => Screen.Tap(activity, Screen.Header(Screen.ItemViews(page.Accordion)[index])));
            MainLoop.Drain();
        }

        /// <summary>The open items' indices, read from the native views; the Forms items must say the same.</summary>
        static string Open(AccordionPage page) => MainLoop.Invoke(() =>
        {
            // Collects the indices of the expanded native views, comma separated. Items 0 and 3
            // open give "0,3", and none open gives "".
            var native = string.Join(",", Screen.ItemViews(page.Accordion).Select((v, i) => ((AccordionItemView)v).IsExpanded ? i : -1).Where(i => i >= 0));
            // Every call of Open also fails the test if the Forms items' IsExpanded flags disagree
            // with the native views.
            Assert.Equal(string.Join(",", page.Accordion.Items.Select((it, i) => it.IsExpanded ? i : -1).Where(i => i >= 0)), native);
            return native;
        });

        /// <summary>
        /// The cast throws if an item's header is anything other than a Label.
        /// </summary>
        static string Title(Syncfusion.XForms.Accordion.AccordionItem item) => ((Label)item.Header).Text;

        /// <summary>
        /// Changes the Forms side and then drains, so the renderer's reaction has happened before
        /// the next check.
        /// </summary>
        static void Set(Action action)
        {
            MainLoop.Invoke(action);
            MainLoop.Drain();
        }

        [Fact]
        public void RendererFollowsAddsRemovesReplacesMovesAndPropertyChangesInOrder()
        {
            // Starting from eight items I0..I7, with removed being I2, the steps below give: after
            // Add, nine items; after Insert, I0, Inserted, I1..I7, Added; after Remove, I2 is
            // gone; after the replace, Replacement sits at index 1; after Move(0,3), the order is
            // Replacement, I1, I3, I0, I4, I5, I6, I7, Added.
            var (activity, page) = Show();
            var items = page.Accordion.Items;
            var removed = items[2];
            Set(() =>
            {
                items.Add(AccordionPage.MakeItem("Added"));
                items.Insert(1, AccordionPage.MakeItem("Inserted"));
                items.Remove(removed);
                items[1] = AccordionPage.MakeItem("Replacement");
                items.Move(0, 3);
                // removed has left the collection, so this must not open anything on screen.
                removed.IsExpanded = true;
                items[5].HeaderBackgroundColor = Color.Red;
                items[5].IsExpanded = true;
            });

            MainLoop.Invoke(() =>
            {
                var native = (NativeAccordion)page.Accordion.NativeObject;
                // Native items must follow the Forms order after all eight changes, applied in one
                // batch.
                Assert.Equal(items.Select(Title), native.Items.Select(n => Title(n.FormsAccordionItem)));
                var views = Screen.ItemViews(page.Accordion);
                // Each native item's view must sit at its own index among the on-screen views, and
                // its ItemIndex must be renumbered to match.
                Assert.Equal(Enumerable.Range(0, items.Count), native.Items.Select(n => views.IndexOf(n.AccordionItemView)));
                Assert.Equal(Enumerable.Range(0, items.Count), native.Items.Select(n => n.ItemIndex));
                Assert.Equal(Color.Red.ToAndroid(), native.Items[5].AccordionItemView.HeaderBackgroundColor);
            });
            // Only I5 (index 5) is open. I0, which was open from the start and now sits at index
            // 3, was closed by single mode, and the removed item had no effect.
            Assert.Equal("5", Open(page));
            Assert.Empty(MainLoop.Errors);
            MainLoop.Invoke(activity.Finish);
        }

        [Fact]
        public void RendererFollowsANewItemsCollectionAndSingleModeKeepsOneOpen()
        {
            var (activity, page) = Show();
            var old = page.Accordion.Items[1];
            // After the collection is swapped, the old item must no longer reach the accordion, so
            // opening it afterwards creates no view.
            Set(() => page.Accordion.Items = new ObservableCollection<Syncfusion.XForms.Accordion.AccordionItem>());
            Set(() => old.IsExpanded = true);
            Assert.Empty(MainLoop.Invoke(() => Screen.ItemViews(page.Accordion)));
            // The second Add goes to the newly assigned collection, so it only shows up if the
            // renderer subscribed to that collection.
            Set(() => page.Accordion.Items = new ObservableCollection<Syncfusion.XForms.Accordion.AccordionItem> { AccordionPage.MakeItem("Kettle") });
            Set(() => page.Accordion.Items.Add(AccordionPage.MakeItem("Samovar")));

            MainLoop.Invoke(() => Assert.Equal(new[] { "Kettle", "Samovar" }, ((NativeAccordion)page.Accordion.NativeObject).Items.Select(n => Title(n.FormsAccordionItem))));
            // Single mode keeps exactly one item open. Tapping Samovar opens it and closes Kettle,
            // so the result moves from "0" to "1".
            Assert.Equal("0", Open(page));
            Tap(activity, page, 1);
            Assert.Equal("1", Open(page));
            MainLoop.Invoke(activity.Finish);
        }

        [Fact]
        public void ClearingTheItemsEmptiesTheAccordionAndOldItemsNoLongerReachIt()
        {
            var (activity, page) = Show();
            var old = page.Accordion.Items[1];
            // Clear must empty the native side, and the old item's later expansion must not bring
            // a view back.
            Set(() => page.Accordion.Items.Clear());
            Set(() => old.IsExpanded = true);
            Assert.Empty(MainLoop.Invoke(() => Screen.ItemViews(page.Accordion)));
            MainLoop.Invoke(activity.Finish);
        }

        [Fact]
        public void ClosingThePageReleasesTheNativeAccordionAndOldItemsNoLongerReachIt()
        {
            var (activity, page) = Show();
            var native = MainLoop.Invoke(() => (NativeAccordion)page.Accordion.NativeObject);
            var old = page.Accordion.Items[1];
            Set(activity.Finish);
            // After Finish, the native accordion has dropped its items, and a change to a Forms
            // item held from before must raise no error.
            Assert.Null(MainLoop.Invoke(() => native.Items));
            Set(() => old.IsExpanded = true);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void ExpandingAndCollapsingEventsCanCancelATap()
        {
            var (activity, page) = Show();
            var seen = new List<string>();
            bool cancel = true;
            Set(() =>
            {
                // SingleOrNone closes item 0 (see ExpandModeRules), so the taps below start with
                // nothing open.
                page.Accordion.ExpandMode = ExpandMode.SingleOrNone;
                var native = (NativeAccordion)page.Accordion.NativeObject;
                // Each handler records its call, and the two "-ing" handlers cancel while cancel
                // is true.
                native.Expanding += (s, e) => { seen.Add("expanding " + e.Index); e.Cancel = cancel; };
                native.Collapsing += (s, e) => { seen.Add("collapsing " + e.Index); e.Cancel = cancel; };
                native.Expanded += (s, e) => seen.Add("expanded " + e.Index);
                native.Collapsed += (s, e) => seen.Add("collapsed " + e.Index);
            });

            Tap(activity, page, 2);
            Assert.Equal("", Open(page));
            cancel = false;
            Tap(activity, page, 2);
            Assert.Equal("2", Open(page));
            cancel = true;
            Tap(activity, page, 2);
            Assert.Equal("2", Open(page));
            cancel = false;
            Tap(activity, page, 2);
            Assert.Equal("", Open(page));
            // The four taps go: cancelled expand, expand, cancelled collapse, collapse. A
            // cancelled tap raises only its "-ing" event, with no "expanded" or "collapsed" event
            // and no change on screen.
            Assert.Equal(new[] { "expanding 2", "expanding 2", "expanded 2", "collapsing 2", "collapsing 2", "collapsed 2" }, seen);
            MainLoop.Invoke(activity.Finish);
        }

        [Fact]
        public void BringIntoViewScrollsTheItemOnScreen()
        {
            var (activity, page) = Show();
            Set(() =>
            {
                // With item 0 still open and item 1 opened too in Multiple mode, item 2 is pushed
                // down to or below the accordion's bottom edge, which the next assertion checks.
                page.Accordion.ExpandMode = ExpandMode.Multiple;
                page.Accordion.Items[1].IsExpanded = true;
            });
            var view = MainLoop.Invoke(() => Screen.ItemViews(page.Accordion)[2]);
            // Height of the accordion's native view in pixels, used as the visible height.
            int screen = MainLoop.Invoke(() => Platform.GetRenderer(page.Accordion).View.Height);
            Assert.True(MainLoop.Invoke(() => Screen.ScreenTop(view)) >= screen);

            Set(() => page.Accordion.BringIntoView(page.Accordion.Items[2]));
            // After BringIntoView, the whole of item 2 must fit between the top and bottom of the
            // accordion.
            MainLoop.Invoke(() => Assert.InRange(Screen.ScreenTop(view), 0, screen - view.Height));
            MainLoop.Invoke(activity.Finish);
        }

        [Fact]
        public void TapOnHeaderExpandsAndCollapsesWithIconAndSize()
        {
            var (activity, page) = Show();
            Set(() => page.Accordion.ExpandMode = ExpandMode.Multiple);
            var view = MainLoop.Invoke(() => Screen.ItemViews(page.Accordion)[3]);
            var icon = MainLoop.Invoke(() => ((ExpanderHeader)Screen.Header(view)).IconView);
            int collapsed = MainLoop.Invoke(() => view.Height);
            // The header icon is at 90 degrees when the item is collapsed and at 270 degrees when
            // it is expanded.
            Assert.Equal(90f, icon.Rotation);

            Tap(activity, page, 3);
            // Item 0 stays open in Multiple mode, hence "0,3".
            Assert.Equal("0,3", Open(page));
            // The 400 is in density-independent units, multiplied by Density to compare with pixel
            // heights. At density 2, for example, the item must grow by more than 800 pixels.
            Assert.True(MainLoop.Invoke(() => view.Height) > collapsed + 400 * view.Resources.DisplayMetrics.Density);
            Assert.Equal(270f, icon.Rotation);

            Tap(activity, page, 3);
            Assert.Equal("0", Open(page));
            // Collapsing must restore the exact collapsed height.
            Assert.Equal(collapsed, MainLoop.Invoke(() => view.Height));
            Assert.Equal(90f, icon.Rotation);
            MainLoop.Invoke(activity.Finish);
        }

        // Taps on items 2, 2 and 4, then the Forms item 1 opened: what each mode leaves open after each step.
        [Theory]
        [InlineData(ExpandMode.Single, "0", "2", "2", "4", "1")]
        [InlineData(ExpandMode.SingleOrNone, "", "2", "", "4", "1")]
        [InlineData(ExpandMode.Multiple, "0", "0,2", "0", "0,4", "0,1,4")]
        public void ExpandModeRules(ExpandMode mode, string atStart, string tap2, string tap2Again, string tap4, string formsOpens1)
        {
            var (activity, page) = Show();
            Set(() => page.Accordion.ExpandMode = mode);
            Assert.Equal(atStart, Open(page));
            Tap(activity, page, 2);
            Assert.Equal(tap2, Open(page));
            Tap(activity, page, 2);
            Assert.Equal(tap2Again, Open(page));
            Tap(activity, page, 4);
            Assert.Equal(tap4, Open(page));
            Set(() => page.Accordion.Items[1].IsExpanded = true);
            Assert.Equal(formsOpens1, Open(page));
            MainLoop.Invoke(activity.Finish);
        }
    }
}
