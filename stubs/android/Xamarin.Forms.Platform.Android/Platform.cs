// Stands in for Xamarin.Forms.Platform.Android.Platform: makes renderers for the elements on screen, follows the
// visual tree (MainPage changes, pushes, modal pages, children added or removed, list rows), sends pages Appearing and
// Disappearing, and takes the alerts, action sheets and prompts that pages show (kept for the tests to answer).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Platform
    {
        static readonly List<object> dialogs = new List<object>();

        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);
        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        /// <summary>The registered renderer for the element (else the default one), already given the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            // With no registered renderer this stub falls back to PageRenderer for pages and to
            // the non-generic ViewRenderer for other elements, whereas Xamarin.Forms falls back to
            // its DefaultRenderer. Either way, SetElement has already run when the renderer is
            // returned.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                ?? (element is Page ? new PageRenderer(context) : (IVisualElementRenderer)new ViewRenderer(context));
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The innermost page on screen (top modal page, else MainPage, down through navigation/tabs/flyout detail).</summary>
        public static Page CurrentPage { get; internal set; }

        /// <summary>Raised on the main thread when CurrentPage changes.</summary>
        public static event EventHandler<Page> PageChanged;

        /// <summary>Every AlertArguments, ActionSheetArguments and PromptArguments shown, oldest first; answer one with its SetResult.</summary>
        public static IReadOnlyList<object> Dialogs { get { lock (dialogs) return dialogs.ToList(); } }
        public static IReadOnlyList<AlertArguments> Alerts => Dialogs.OfType<AlertArguments>().ToList();
        public static event EventHandler<object> DialogShown;

        internal static void RaisePageChanged(Page page)
        {
            CurrentPage = page;
            PageChanged?.Invoke(null, page);
        }

        internal static void AddDialog(object arguments)
        {
            lock (dialogs) dialogs.Add(arguments);
            DialogShown?.Invoke(null, arguments);
        }
    }

    /// <summary>The platform of one loaded application: a root view holding MainPage's renderer and modal pages' renderers.</summary>
    sealed class HeadlessPlatform : IDisposable
    {
        readonly Context context;
        readonly Application app;
        List<Page> visible = new List<Page>();
        bool updatePosted, resumed;

        public HeadlessPlatform(Context context, Application app)
        {
            this.context = context;
            this.app = app;
            Root = new FrameLayout(context);
            app.DescendantAdded += OnDescendantAdded;
            app.DescendantRemoved += OnDescendantRemoved;
            app.PropertyChanging += OnAppPropertyChanging;
            app.PropertyChanged += OnAppPropertyChanged;
            app.ModalPushed += OnModalPushed;
            app.ModalPopped += OnModalPopped;
            // Xamarin.Forms on Android shows each alert, action sheet and prompt as a native
            // dialog. Here the arguments are only queued in Platform.Dialogs, and the page's
            // awaiting call finishes only when something calls SetResult on them.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (s, a) => Platform.AddDialog(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (s, a) => Platform.AddDialog(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (s, a) => Platform.AddDialog(a));
            if (app.MainPage != null)
                Attach(app.MainPage, Root);
            foreach (var modal in app.NavigationProxy.ModalStack)
                Attach(modal, Root);
        }

        public FrameLayout Root { get; }

        public void SetResumed(bool value)
        {
            resumed = value;
            ScheduleUpdate();
        }

        public void Dispose()
        {
            app.DescendantAdded -= OnDescendantAdded;
            app.DescendantRemoved -= OnDescendantRemoved;
            app.PropertyChanging -= OnAppPropertyChanging;
            app.PropertyChanged -= OnAppPropertyChanged;
            app.ModalPushed -= OnModalPushed;
            app.ModalPopped -= OnModalPopped;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            // The pages on screen leave it with their views (Android's PageRenderer: detached from the window).
            foreach (var page in Enumerable.Reverse(visible).ToList())
                ((IPageController)page).SendDisappearing();
            visible.Clear();
            if (app.MainPage != null)
                Detach(app.MainPage);
            foreach (var modal in app.NavigationProxy.ModalStack)
                Detach(modal);
        }

        void OnAppPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null)
                Detach(app.MainPage);
        }

        void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage))
                return;
            if (app.MainPage != null)
                Attach(app.MainPage, Root);
            ScheduleUpdate();
        }

        void OnModalPushed(object sender, ModalPushedEventArgs e) { Attach(e.Modal, Root); ScheduleUpdate(); }
        void OnModalPopped(object sender, ModalPoppedEventArgs e) { Detach(e.Modal); ScheduleUpdate(); }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (!(e.Element is VisualElement element) || Platform.GetRenderer(element) != null)
                return;
            if (element == app.MainPage)
                Attach(element, Root);
            else if (element.Parent is VisualElement parent && Platform.GetRenderer(parent) is IVisualElementRenderer parentRenderer)
                Attach(element, (global::Android.Views.ViewGroup)parentRenderer.View);
        }

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement element)
                Detach(element);
        }

        // Makes the renderer (OnElementChanged runs), then its children's, then adds its view to the container.
        void Attach(VisualElement element, global::Android.Views.ViewGroup container)
        {
            if (Platform.GetRenderer(element) != null)
                return;
            var renderer = Platform.CreateRendererWithContext(element, context);
            if (element is Page page)
                page.PropertyChanged += OnPagePropertyChanged;
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
                Attach(child, (global::Android.Views.ViewGroup)renderer.View);
            if (element is ListView list)
                AttachRows(list, (global::Android.Views.ViewGroup)renderer.View);
            container.AddView(renderer.View);
        }

        // A list's rows, as its adapter makes them: each ViewCell's view gets its renderer in the list's view, and the
        // rows follow the list's items.
        readonly Dictionary<ListView, (System.Collections.Specialized.NotifyCollectionChangedEventHandler Handler, List<View> Views)> rows =
            new Dictionary<ListView, (System.Collections.Specialized.NotifyCollectionChangedEventHandler, List<View>)>();

        void AttachRows(ListView list, global::Android.Views.ViewGroup container)
        {
            System.Collections.Specialized.NotifyCollectionChangedEventHandler sync = null;
            sync = (s, e) =>
            {
                var now = list.TemplatedItems.OfType<ViewCell>().Select(c => c.View).Where(v => v != null).ToList();
                foreach (var gone in rows[list].Views.Except(now))
                    Detach(gone);
                rows[list] = (sync, now);
                foreach (var view in now)
                    Attach(view, container);
            };
            rows[list] = (sync, new List<View>());
            list.TemplatedItems.CollectionChanged += sync;
            sync(null, null);
        }

        void DetachRows(ListView list)
        {
            if (!rows.Remove(list, out var r))
                return;
            list.TemplatedItems.CollectionChanged -= r.Handler;
            foreach (var view in r.Views)
                Detach(view);
        }

        void Detach(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element);
            if (renderer == null)
                return;
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
                Detach(child);
            if (element is ListView list)
                DetachRows(list);
            if (element is Page page)
                page.PropertyChanged -= OnPagePropertyChanged;
            (renderer.View.Parent as global::Android.Views.ViewGroup)?.RemoveView(renderer.View);
            (renderer as IReleasableRenderer)?.Release();
            renderer.Dispose();
        }

        void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail)
                || e.PropertyName == nameof(FlyoutPage.Flyout) || e.PropertyName == nameof(FlyoutPage.IsPresented))
                ScheduleUpdate();
        }

        void ScheduleUpdate()
        {
            if (updatePosted)
                return;
            updatePosted = true;
            new Handler(Looper.MainLooper).Post(UpdateVisiblePages);
        }

        // Pages that left the screen get Disappearing (innermost first), pages that came on get Appearing (outermost first).
        void UpdateVisiblePages()
        {
            // In Xamarin.Forms on Android, Appearing and Disappearing come from each PageRenderer
            // as its view is attached to or detached from the window. This stub works them out
            // from the page tree once per posted update, so several changes in one main-thread
            // turn give a single pass.
            updatePosted = false;
            var now = new List<Page>();
            if (resumed)
                Collect(app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage, now);
            foreach (var page in visible.Except(now).Reverse().ToList())
                ((IPageController)page).SendDisappearing();
            foreach (var page in now.Except(visible).ToList())
                ((IPageController)page).SendAppearing();
            visible = now;
            var top = now.LastOrDefault();
            if (top != null && top != Platform.CurrentPage)
                Platform.RaisePageChanged(top);
        }

        static void Collect(Page page, List<Page> into)
        {
            if (page == null)
                return;
            into.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.IsPresented)
                    Collect(flyout.Flyout, into);
                Collect(flyout.Detail, into);
            }
            else if (page is IPageContainer<Page> container)
                Collect(container.CurrentPage, into);
        }
    }

    public partial class FormsAppCompatActivity : global::Android.App.Activity
    {
        HeadlessPlatform platform;
        Xamarin.Forms.Application application;
        bool stopped;

        /// <summary>Makes the app current, puts its pages on screen (renderers made now) and starts it with the activity.</summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication.");
            Xamarin.Forms.Application.Current = application;
            this.application = application;
            platform?.Dispose();
            platform = new HeadlessPlatform(this, application);
            SetContentView(platform.Root);
            if (LifecycleState == "Resumed")
            {
                application.SendStart();
                platform.SetResumed(true);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (stopped) application.SendResume();
            else application.SendStart();
            stopped = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            platform?.SetResumed(true);
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (application == null)
                return;
            stopped = true;
            application.SendSleep();
        }

        protected override void OnDestroy()
        {
            platform?.Dispose();
            platform = null;
            base.OnDestroy();
            // Ending the main loop when every other activity is finishing belongs to this stub.
            // The Xamarin.Forms activity only tears down its own platform and leaves the process
            // to Android.
            if (global::Android.App.ActivityThread.Activities.All(a => a == this || a.IsFinishing))
                MainLoop.RequestQuit();
        }
    }
}
