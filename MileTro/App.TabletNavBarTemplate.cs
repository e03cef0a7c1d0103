/*
 * Builds a navigation bar layout in code as a Xamarin.Forms Grid. A dark band across the top two
 * rows holds a back image, a two-colour title and three section icons, and row 2 holds a
 * ContentPresenter. LoadNaviBarTemplate places every child by row and column, using two static
 * helpers for the repeated icon and button cells. It then registers key elements in a NameScope
 * attached to the grid so they can be looked up by name. Back taps go to BackCommand, and section
 * presses go to OnTappedLive, OnTappedVOD and OnTappedTrailers on App.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MileTro
{
	public partial class App : Application
	{
    internal Grid LoadNaviBarTemplate()
    {
      var barColor = Color.FromRgb(16, 37, 65);

      var naviBar = new Grid
      {
        ColumnSpacing = 0,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowSpacing = 0
      };

      // The scope is attached to the grid, so names registered below belong to this bar. Each call
      // to this method gets a fresh scope, which means repeated calls never collide on names.
      var nameScope = new NameScope();
      NameScope.SetNameScope(naviBar, nameScope);
      // Besides registering, Register copies the name into StyleId, so each element carries its
      // own name.
      void Register(string name, Element element)
      {
        ((INameScope)nameScope).RegisterName(name, element);
        element.StyleId = name;
      }

      // Row 0 is 56 units on phones and 60 on tablets. Row 1 sizes to its content, and row 2 takes
      // the remaining height for the page content.
      naviBar.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = new GridLength(56), Tablet = new GridLength(60) } });
      naviBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      naviBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

      // Spanning rows 0–1 and columns 0–5, this is added first so that every later child draws on
      // top of it.
      var barBackground = new BoxView { BackgroundColor = barColor };
      Grid.SetRow(barBackground, 0);
      Grid.SetRowSpan(barBackground, 2);
      Grid.SetColumn(barBackground, 0);
      Grid.SetColumnSpan(barBackground, 6);
      naviBar.Children.Add(barBackground);

      var backImage = new Image
      {
        Margin = new Thickness(25, 27, 25, 15),
        Aspect = Aspect.AspectFit,
        HorizontalOptions = LayoutOptions.Start,
        Source = "back_white.png",
        VerticalOptions = LayoutOptions.FillAndExpand,
        WidthRequest = 30
      };
      Grid.SetRow(backImage, 0);
      Grid.SetRowSpan(backImage, 2);
      Grid.SetColumn(backImage, 0);
      Grid.SetColumnSpan(backImage, 1);
      // The back image spans both bar rows in column 0, so taps anywhere in that cell reach
      // BackCommand.
      var backTap = new TapGestureRecognizer();
      backTap.Tapped += BackCommand;
      backImage.GestureRecognizers.Add(backTap);
      naviBar.Children.Add(backImage);

      // The title background covers columns 1–2, while the label below spans columns 1–3 and can
      // run into the live icon's cell.
      var titleBackground = new BoxView
      {
        BackgroundColor = barColor,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.CenterAndExpand
      };
      Grid.SetRow(titleBackground, 0);
      Grid.SetRowSpan(titleBackground, 2);
      Grid.SetColumn(titleBackground, 1);
      Grid.SetColumnSpan(titleBackground, 2);
      naviBar.Children.Add(titleBackground);

      // The title uses two spans so that each word can carry its own colour.
      var titleText = new FormattedString();
      titleText.Spans.Add(new Span { Text = "BEAM ", TextColor = Color.White });
      titleText.Spans.Add(new Span { Text = "TV", TextColor = Color.Red });
      var titleLabel = new Label
      {
        Margin = new Thickness(0, 17, 0, 0),
        FontAttributes = FontAttributes.Bold,
        FontFamily = (string)Resources["BoldFont"],
        HorizontalOptions = LayoutOptions.FillAndExpand,
        HorizontalTextAlignment = TextAlignment.Start,
        TextColor = Color.White,
        VerticalOptions = LayoutOptions.CenterAndExpand,
        VerticalTextAlignment = TextAlignment.Center,
        FormattedText = titleText,
        FontSize = new OnIdiom<double> { Phone = 24, Tablet = 38 }
      };
      Grid.SetRow(titleLabel, 0);
      Grid.SetRowSpan(titleLabel, 2);
      Grid.SetColumn(titleLabel, 1);
      Grid.SetColumnSpan(titleLabel, 3);
      naviBar.Children.Add(titleLabel);

      // Icons go in columns 3, 4 and 5 of row 0 only.
      var liveIcon = CreateSectionIcon("white_live.png", 3);
      naviBar.Children.Add(liveIcon);
      var vodIcon = CreateSectionIcon("white_vod.png", 4);
      naviBar.Children.Add(vodIcon);
      var trailerIcon = CreateSectionIcon("white_trailers.png", 5);
      naviBar.Children.Add(trailerIcon);

      // Buttons are added after the icons so they lie above them and receive the presses.
      var liveButton = CreateSectionButton(3);
      liveButton.Pressed += OnTappedLive;
      naviBar.Children.Add(liveButton);
      var vodButton = CreateSectionButton(4);
      vodButton.Pressed += OnTappedVOD;
      naviBar.Children.Add(vodButton);
      var trailerButton = CreateSectionButton(5);
      trailerButton.Pressed += OnTappedTrailers;
      naviBar.Children.Add(trailerButton);

      // This presenter sits below the bar in row 2 and spans all six column positions.
      var contentPresenter = new ContentPresenter
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      Grid.SetRow(contentPresenter, 2);
      Grid.SetColumn(contentPresenter, 0);
      Grid.SetColumnSpan(contentPresenter, 6);
      naviBar.Children.Add(contentPresenter);

      // Names are registered only after every child has been added to the grid.
      Register("NaviBar", naviBar);
      Register("LiveIcon", liveIcon);
      Register("VODIcon", vodIcon);
      Register("TrailerIcon", trailerIcon);
      Register("LiveButton", liveButton);
      Register("VodButton", vodButton);
      Register("TrailerButton", trailerButton);

      return naviBar;
    }

    private static CachedImage CreateSectionIcon(string source, int column)
    {
      var icon = new CachedImage
      {
        Margin = new Thickness(0, 10, 0, -8),
        Aspect = Aspect.AspectFit,
        HorizontalOptions = LayoutOptions.Center,
        Source = source,
        VerticalOptions = LayoutOptions.Center,
        WidthRequest = 100
      };
      Grid.SetRow(icon, 0);
      Grid.SetColumn(icon, column);
      Grid.SetColumnSpan(icon, 1);
      // No handler is attached to this recognizer here.
      icon.GestureRecognizers.Add(new TapGestureRecognizer());
      return icon;
    }

    private static Button CreateSectionButton(int column)
    {
      // Each button is transparent at 0.3 opacity and spans both bar rows, giving a press area
      // over its icon's column.
      var button = new Button
      {
        BackgroundColor = Color.Transparent,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Opacity = 0.3,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      Grid.SetRow(button, 0);
      Grid.SetRowSpan(button, 2);
      Grid.SetColumn(button, column);
      Grid.SetColumnSpan(button, 1);
      return button;
    }
  }
}
