/*
 * The video view the pages play streams and ads in. Playback itself is the device's: here the
 * player changes Status and Position only when told to (Play, Pause, Stop, Position), and raises
 * UpdateStatus every 100 ms, as the pages' status handlers expect.
 */
using System;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    /// <summary>
    /// VideoPlayer also implements IVideoPlayerController. The public Status and Duration
    /// properties have getters only, so they can be written only through that interface (457, 472)
    /// or by SetValue inside this class.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        public event EventHandler UpdateStatus;

        public VideoPlayer()
        {
            // The callback always returns true, so this timer keeps firing every 100 ms. Each
            // VideoPlayer instance starts its own timer when it is constructed.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                UpdateStatus?.Invoke(this, EventArgs.Empty);
                return true;
            });
        }

        /// <summary>
        /// Assigning a new Source runs OnSourceChanged, which resets the player and may start it.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).OnSourceChanged());

        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        /// <summary>
        /// Status starts as NotReady and changes only through Play, Pause, Stop, OnSourceChanged or
        /// the interface setter.
        /// </summary>
        public static readonly BindableProperty StatusProperty =
            BindableProperty.Create(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);

        public VideoStatus Status
        {
            get { return (VideoStatus)GetValue(StatusProperty); }
        }

        VideoStatus IVideoPlayerController.Status
        {
            get { return Status; }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// A change to either Duration or Position recomputes TimeToEnd. For example, a Duration of
        /// 90 s and a Position of 30 s give a TimeToEnd of 60 s.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), new TimeSpan(),
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).SetTimeToEnd());

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
        }

        TimeSpan IVideoPlayerController.Duration
        {
            get { return Duration; }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(VideoPlayer), new TimeSpan(),
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).SetTimeToEnd());

        public TimeSpan Position
        {
            get { return (TimeSpan)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly BindableProperty TimeToEndProperty =
            BindableProperty.Create(nameof(TimeToEnd), typeof(TimeSpan), typeof(VideoPlayer), new TimeSpan());

        public TimeSpan TimeToEnd
        {
            get { return (TimeSpan)GetValue(TimeToEndProperty); }
            private set { SetValue(TimeToEndProperty, value); }
        }

        /// <summary>
        /// Nothing clamps the result, so a Position beyond Duration gives a negative TimeToEnd.
        /// </summary>
        void SetTimeToEnd()
        {
            TimeToEnd = Duration - Position;
        }

        /// <summary>
        /// Setting Position to zero first makes TimeToEnd equal Duration. The status then drops to
        /// NotReady. When the new Source is null, it stays NotReady because Play is skipped.
        /// </summary>
        void OnSourceChanged()
        {
            Position = TimeSpan.Zero;
            SetValue(StatusProperty, VideoStatus.NotReady);
            if (Source != null && AutoPlay)
            {
                Play();
            }
        }

        /// <summary>
        /// With a null Source this does nothing. Otherwise the status becomes Playing from any
        /// state, including NotReady.
        /// </summary>
        public void Play()
        {
            if (Source != null)
            {
                SetValue(StatusProperty, VideoStatus.Playing);
            }
        }

        /// <summary>
        /// Only the Playing state changes. NotReady and Paused are left as they are.
        /// </summary>
        public void Pause()
        {
            if (Status == VideoStatus.Playing)
            {
                SetValue(StatusProperty, VideoStatus.Paused);
            }
        }

        /// <summary>
        /// Stop rewinds to zero. It leaves the player Paused when a Source is set and NotReady when
        /// it is not.
        /// </summary>
        public void Stop()
        {
            Position = TimeSpan.Zero;
            SetValue(StatusProperty, Source == null ? VideoStatus.NotReady : VideoStatus.Paused);
        }
    }

    /// <summary>
    /// Each factory wraps the given string unchanged in the matching subclass, without checking it.
    /// </summary>
    public abstract class VideoSource : Element
    {
        public static VideoSource FromUri(string uri)
        {
            return new UriVideoSource { Uri = uri };
        }

        public static VideoSource FromResource(string path)
        {
            return new ResourceVideoSource { Path = path };
        }
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }
    }

    public class ResourceVideoSource : VideoSource
    {
        public string Path { get; set; }
    }

    public class PositionSlider : Slider
    {
    }
}
