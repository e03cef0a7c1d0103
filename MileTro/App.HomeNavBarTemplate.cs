namespace MileTro
{
    using Syncfusion.Licensing;
    using Xamarin.Forms;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using Xamarin.Forms.Xaml;
    using global::System;

#if ORIGINAL_DUPLICATE
    // XamlG puts XamlFilePath on the class from App.xaml.
    [XamlFilePath("App.xaml")]
#endif
    public partial class App : Application
    {
        /// <summary>
        /// Builds the page frame: a header with menu, title and search, and the page content below it.
        /// </summary>
        internal View CreatePageTemplate()
        {
            var headerColor = Color.FromHex("#102541");

            var grid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(grid, nameScope);

            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new OnIdiom<GridLength> { Phone = 56, Tablet = 80 }
            });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Menu button area
            var menuArea = new BoxView { BackgroundColor = headerColor };
            var menuAreaTap = new TapGestureRecognizer();
            menuAreaTap.Tapped += SideMenu;
            menuArea.GestureRecognizers.Add(menuAreaTap);
            Grid.SetColumnSpan(menuArea, 1);
            grid.Children.Add(menuArea, 0, 0);

            var hamburger = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                Source = "burger2.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                StyleId = "Hamburger"
            };
            nameScope.RegisterName("Hamburger", hamburger);
            var hamburgerTap = new TapGestureRecognizer();
            hamburgerTap.Tapped += SideMenu;
            hamburger.GestureRecognizers.Add(hamburgerTap);
            hamburger.Margin = new OnIdiom<Thickness>
            {
                Phone = new Thickness(25, 20, 25, 15),
                Tablet = new Thickness(25, 20, 25, 15)
            };
            Grid.SetColumnSpan(hamburger, 1);
            grid.Children.Add(hamburger, 0, 0);

            // Title area
            var titleArea = new BoxView
            {
                BackgroundColor = headerColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumnSpan(titleArea, 3);
            grid.Children.Add(titleArea, 1, 0);

            var title = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)Resources["BoldFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 24, Tablet = 40 }
            };
            title.SetBinding(Label.FormattedTextProperty, new TemplateBinding("Parent.HomeTitle"));
            Grid.SetColumnSpan(title, 3);
            grid.Children.Add(title, 1, 0);

            // Search button area
            var searchArea = new BoxView { BackgroundColor = headerColor };
            var searchAreaTap = new TapGestureRecognizer();
            searchAreaTap.Tapped += OpenSearch;
            searchArea.GestureRecognizers.Add(searchAreaTap);
            Grid.SetColumnSpan(searchArea, 1);
            grid.Children.Add(searchArea, 4, 0);

            var search = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                Source = "search2.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            };
            var searchTap = new TapGestureRecognizer();
            searchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new TemplateBinding("Parent.StateParams"));
            searchTap.Tapped += OpenSearch;
            search.GestureRecognizers.Add(searchTap);
            search.Margin = new OnIdiom<Thickness>
            {
                Phone = new Thickness(25, 20, 25, 15),
                Tablet = new Thickness(25, 20, 25, 15)
            };
            Grid.SetColumnSpan(search, 1);
            grid.Children.Add(search, 4, 0);

            // Page content
            var content = new ContentPresenter
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumnSpan(content, 5);
            grid.Children.Add(content, 0, 1);

            return grid;
        }
    }
}
