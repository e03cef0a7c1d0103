// Stand-in for Xamarin.Forms.Maps (assembly Xamarin.Forms.Maps): a plain Forms View that keeps its map type,
// the region it was last moved to and its pins. Drawing the map is the device's work.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street }

    public enum PinType { Generic, Place }

    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public class MapSpan
    {
        public MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        // The region last asked for with MoveToRegion.
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// In this stub VisibleRegion is set at once. In Xamarin.Forms.Maps, MoveToRegion only asks
        /// the platform map to move, and VisibleRegion changes when the renderer reports the region
        /// the map shows.
        /// </summary>
        public void MoveToRegion(MapSpan region)
        {
            VisibleRegion = region ?? throw new ArgumentNullException(nameof(region));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
