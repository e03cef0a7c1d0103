/*
 * Handles the taps on the live TV page. A channel image opens the info drawer, a tab icon swaps
 * between description and schedule, a weekday label picks that day's list, and a channel row or
 * frame changes the channel. The page layout also adapts to orientation. OnTappedSchedule2 reads
 * the channel's Description as JSON holding "desc", "ga" and "mon" through "sun" arrays. It fills
 * seven per-day collections and shows today's list; OnSwitchDays later reads those same
 * collections to size the list the user picks. ChannelListView_ItemTapped stops both players and
 * resets ad state, saves watched seconds when ads are on, then checks DRM and the unbroadcast
 * window before handing the channel to OnLoadingContent.
 */
using Syncfusion.SfNavigationDrawer.XForms;
using FormsControls.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using FormsVideoLibrary;
using MileTro.Models;
using Xamarin.Forms.Internals;
using System.Timers;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Essentials.Permissions;
using static MileTro.Views.ViewLiveTv;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// The sender must be an Image whose BindingContext is a LiveNowObject, and that object's
        /// Description must be JSON text, or parsing throws before the drawer is touched.
        /// </summary>
        public void OnTappedSchedule2(object sender, EventArgs e)
        {
            
            // A non-Image sender throws InvalidCastException here. A BindingContext of another
            // type makes test null, so the next line throws NullReferenceException.
            LiveNowObject test = ((Image)sender).BindingContext as LiveNowObject;
            SharedContentPermalink = test.Permalink;
            SharedContentChannelName = test.LiveChannelName;
            // JObject.Parse throws on text that is not a JSON object, and the JObject indexer
            // returns null for a missing key, so a Description without "ga" throws on ToString.
            var scheduleJson = JObject.Parse(test.Description);
            SharedContentTrackingID = scheduleJson["ga"].ToString();
            // DayOfWeek counts from Sunday = 0 to Saturday = 6, which is why case 0 below selects
            // the Sunday list.
            int dayOfWeek = (int)DateTime.Now.DayOfWeek;
            // ToggleDrawer flips the drawer's state rather than forcing it open, so tapping while
            // it is already open closes it.
            navigationDrawer.ToggleDrawer();
            // Every open starts on the description tab, whichever tab was showing when the drawer
            // was last closed.
            ScheduleTab.IsVisible = false;
            DescriptionTab.IsVisible = true;
            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
            ScheduleIcon.Source = ImageSource.FromFile("schedule_white.png");
            // All seven lists are hidden and all seven labels whitened first, so the switch only
            // has to turn one day on; without this reset, the day chosen earlier would stay
            // visible next to today's.
            MonSchedList.IsVisible = false;
            TueSchedList.IsVisible = false;
            WedSchedList.IsVisible = false;
            ThuSchedList.IsVisible = false;
            FriSchedList.IsVisible = false;
            SatSchedList.IsVisible = false;
            SunSchedList.IsVisible = false;
            MonLabel.BackgroundColor = Color.White;
            TueLabel.BackgroundColor = Color.White;
            WedLabel.BackgroundColor = Color.White;
            ThuLabel.BackgroundColor = Color.White;
            FriLabel.BackgroundColor = Color.White;
            SatLabel.BackgroundColor = Color.White;
            SunLabel.BackgroundColor = Color.White;
            // On a Wednesday dayOfWeek is 3, so only WedSchedList shows and WedLabel gets the
            // highlight colour. The default branch falls back to Monday only for a value outside
            // 0–6, which DateTime.Now.DayOfWeek does not produce.
            switch (dayOfWeek)
            {
                case 0:
                    SunSchedList.IsVisible = true;
                    SunLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 1:
                    MonSchedList.IsVisible = true;
                    MonLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 2:
                    TueSchedList.IsVisible = true;
                    TueLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 3:
                    WedSchedList.IsVisible = true;
                    WedLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 4:
                    ThuSchedList.IsVisible = true;
                    ThuLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 5:
                    FriSchedList.IsVisible = true;
                    FriLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                case 6:
                    SatSchedList.IsVisible = true;
                    SatLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
                default:
                    MonSchedList.IsVisible = true;
                    MonLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    break;
            }
            // Parses the same Description text again, so it yields the same content as
            // scheduleJson.
            var customItem = JObject.Parse(test.Description);
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            var meta = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
            var style = "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}body {font-family: CenturyGothic;font-size: medium;text-align: justify;color: white;background-color: #212121;padding-left: 20;padding-right: 20;margin: 0;}</style>";
            // The "desc" text is inserted unescaped into the paragraph, so any markup it contains
            // is rendered as HTML rather than shown as text.
            var l = meta + style + $"<body>" + $"<p>{customItem["desc"].ToString()}</p>" + "</body></html>";
            htmlSource.Html = l;
            ContentTitle.Text = test.LiveChannelName;
            // A Description without a "desc" key throws here, because the indexer returns null.
            ContentDescription.Text = customItem["desc"].ToString();
            // The show-more/less button is hidden only when desc is exactly the empty string;
            // whitespace-only text still shows it.
            ShowMoreOrLessButton = customItem["desc"].ToString() == "" ? false : true;
            // Clearing all seven collections up front means a day key absent from this channel's
            // JSON leaves that collection empty instead of holding the previously tapped channel's
            // entries.
            monSchedList.Clear();
            tueSchedList.Clear();
            wedSchedList.Clear();
            thuSchedList.Clear();
            friSchedList.Clear();
            satSchedList.Clear();
            sunSchedList.Clear();
            //spawning monday sched items
            if (customItem["mon"] != null)
            {
                // The list is detached while its collection is refilled and reattached afterwards,
                // so it takes the finished collection in one assignment.
                MonSchedList.ItemsSource = null;
                monSchedList.Clear();
                foreach (var schedItem in customItem["mon"])
                {
                    // Each entry is "time|program": "06:00|Morning News" gives Time "06:00" and
                    // ProgramName "Morning News". An entry with no '|' throws
                    // IndexOutOfRangeException at items[1], and anything after a second '|' is
                    // dropped.
                    string[] items = schedItem.ToString().Split('|');
                    monSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                // Binds the rebuilt collection. OnSwitchDays later reads monSchedList's count to
                // size this list.
                MonSchedList.ItemsSource = monSchedList;
            }
            //spawning tue sched items
            if (customItem["tue"] != null)
            {
                // Same detach, refill and rebind steps as Monday, applied to the "tue" array.
                TueSchedList.ItemsSource = null;
                tueSchedList.Clear();
                foreach (var schedItem in customItem["tue"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    tueSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                TueSchedList.ItemsSource = tueSchedList;
            }
            //spawning wed sched items 
            if (customItem["wed"] != null)
            {
                // Same pattern for "wed"; if the key is absent, the list keeps its earlier
                // ItemsSource, which now points at a cleared or never-filled collection.
                WedSchedList.ItemsSource = null;
                wedSchedList.Clear();
                foreach (var schedItem in customItem["wed"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    wedSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                WedSchedList.ItemsSource = wedSchedList;
            }

            //spawning thu sched items 
            if (customItem["thu"] != null)
            {
                // Same pattern for the "thu" array.
                ThuSchedList.ItemsSource = null;
                thuSchedList.Clear();
                foreach (var schedItem in customItem["thu"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    thuSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                ThuSchedList.ItemsSource = thuSchedList;
            }
            //spawning fri sched items
            if (customItem["fri"] != null)
            {
                // Same pattern for the "fri" array.
                FriSchedList.ItemsSource = null;
                friSchedList.Clear();
                foreach (var schedItem in customItem["fri"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    friSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                FriSchedList.ItemsSource = friSchedList;
            }
            //spawning sat sched items
            if (customItem["sat"] != null)
            {
                // Same pattern for the "sat" array.
                SatSchedList.ItemsSource = null;
                satSchedList.Clear();
                foreach (var schedItem in customItem["sat"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    satSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                SatSchedList.ItemsSource = satSchedList;
            }
            //spawning sun sched items
            if (customItem["sun"] != null)
            {
                // Same pattern for the "sun" array, the last of the seven day keys read from the
                // JSON.
                SunSchedList.ItemsSource = null;
                sunSchedList.Clear();
                foreach (var schedItem in customItem["sun"])
                {
                    string[] items = schedItem.ToString().Split('|');
                    sunSchedList.Add(new ScheduleObject
                    {
                        Time = items[0],
                        ProgramName = items[1]
                    });
                }
                SunSchedList.ItemsSource = sunSchedList;
            }
        }

        /// <summary>
        /// This handler also toggles rather than closes, so it depends on the drawer being open
        /// when the close control is tapped.
        /// </summary>
        public void OnClosedSchedule(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }

        /// <summary>
        /// Shows the schedule tab, hides the description tab and swaps the icon images to mark
        /// schedule as active. OnTappedDescription does the exact reverse.
        /// </summary>
        public void OnTappedSchedule(object sender, EventArgs e)
        {
            ScheduleTab.IsVisible = true;
            DescriptionTab.IsVisible = false;
            ScheduleIcon.Source = ImageSource.FromFile("schedule_yellow.png");
            DescriptionIcon.Source = ImageSource.FromFile("description_white.png");
        }

        public void OnTappedDescription(object sender, EventArgs e)
        {
            ScheduleTab.IsVisible = false;
            DescriptionTab.IsVisible = true;
            ScheduleIcon.Source = ImageSource.FromFile("schedule_white.png");
            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
        }

        /// <summary>
        /// The sender must be a Label whose first gesture recognizer is a TapGestureRecognizer with
        /// a string CommandParameter from "Mon" to "Sun". A null or unmatched parameter changes
        /// nothing, and a non-Label sender throws on the next line.
        /// </summary>
        public void OnSwitchDays(object sender, EventArgs e)
        {
            var _label = sender as Label;
            var tapped = (_label.GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as string;
            if (tapped != null) switch (tapped)
            {
                case "Mon":
                    MonSchedList.IsVisible = true;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.White;
                    // The list's height is set to rows times row height, so 6 entries at a
                    // RowHeight of 40 gives 240. This sizing happens only on a day tap; the list
                    // OnTappedSchedule2 shows for today is not sized this way.
                    MonSchedList.HeightRequest = monSchedList.Count() * MonSchedList.RowHeight;
                    break;
                case "Tue":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = true;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.White;
                    // Same show-one, highlight-one and size steps as Monday, applied to the
                    // Tuesday list and label.
                    TueSchedList.HeightRequest = tueSchedList.Count() * TueSchedList.RowHeight; ; 
                    break;
                case "Wed":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = true;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.White;
                    // Wednesday's list height comes from wedSchedList, the collection
                    // OnTappedSchedule2 filled from "wed".
                    WedSchedList.HeightRequest = wedSchedList.Count() * WedSchedList.RowHeight; 
                    break;
                case "Thu":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = true;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.White;
                    // Thursday's list height comes from thuSchedList, the collection filled from
                    // "thu".
                    ThuSchedList.HeightRequest = thuSchedList.Count() * ThuSchedList.RowHeight; 
                    break;
                case "Fri":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = true;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.White;
                    // Friday's list height comes from friSchedList, the collection filled from
                    // "fri".
                    FriSchedList.HeightRequest = friSchedList.Count() * FriSchedList.RowHeight; 
                    break;
                case "Sat":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = true;
                    SunSchedList.IsVisible = false;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    SunLabel.BackgroundColor = Color.White;
                    // Saturday's list height comes from satSchedList, the collection filled from
                    // "sat".
                    SatSchedList.HeightRequest = satSchedList.Count() * SatSchedList.RowHeight; 
                    break;
                case "Sun":
                    MonSchedList.IsVisible = false;
                    TueSchedList.IsVisible = false;
                    WedSchedList.IsVisible = false;
                    ThuSchedList.IsVisible = false;
                    FriSchedList.IsVisible = false;
                    SatSchedList.IsVisible = false;
                    SunSchedList.IsVisible = true;
                    MonLabel.BackgroundColor = Color.White;
                    TueLabel.BackgroundColor = Color.White;
                    WedLabel.BackgroundColor = Color.White;
                    ThuLabel.BackgroundColor = Color.White;
                    FriLabel.BackgroundColor = Color.White;
                    SatLabel.BackgroundColor = Color.White;
                    SunLabel.BackgroundColor = Color.FromHex("#e91d5a");
                    // Sunday's list height comes from sunSchedList, the collection filled from
                    // "sun".
                    SunSchedList.HeightRequest = sunSchedList.Count() * SunSchedList.RowHeight; 
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switches channel from the list. Both players are stopped and pointed at the bundled
        /// black video, and every ad flag is cleared before anything else runs, so no ad or old
        /// stream carries over to the next channel.
        /// </summary>
        private async void ChannelListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            show_ads_button = false;
            skip_button.IsVisible = false;
            ad_redirection_link.Text = "";
            ad_link_label.IsVisible = false;
            videoPlayer.Source = VideoSource.FromResource("black_video.mp4");
            videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
            LocalAdIsPlaying = false;
            PrerollIsPlaying = false;
            MidrollIsPlaying = false;
            // After the 500 ms pause both players are stopped a second time, now that their
            // sources have been swapped to the black video.
            await Task.Delay(500);
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            // The ad player's row and height are collapsed to 0, it is hidden and it is lowered
            // beneath the main player. The call only queues this work on the main thread and is
            // not awaited, so the code below may run before the layout changes apply.
            Device.BeginInvokeOnMainThread(async () =>
            {
                VideoForAdsRowHeight.Height = new GridLength(0);
                videoPlayerForAds.HeightRequest = 0;
                VideoContainerForAds.IsVisible = false;
                VideoGrid.LowerChild(videoPlayerForAds);
            });
            ads.IsEnabled = true;
            recordAccumalation = false;
            // When ads are on, the current secs are added to beam's accumulated seconds and saved.
            // secs is reset only if saveData reports success; otherwise the count is kept for a
            // later save.
            if (!noAds)
            {
                //saves accumulated time before changing channel
                int oldVal = secs + beam.getAccumulatedSecs(); //get the remainder seconds
                                                               //saves the accumulated time
                if (beam.saveData(beam.SECOND(), oldVal, "none")) //save the remainder seconds to the db
                {
                    secs = 0; //resets the timer            
                }
            }
            
            // The cast gives null for an item of another type, and that null is still passed on to
            // OnLoadingContent below.
            var data = e.Item as LiveNowObject;
            // The DRM check runs first; while it reports true, only the prompt opens and the
            // channel is not loaded.
            if (await drm.checkDrmStatuS()) { 
                drm.openGenericPrompt(true, false); 
            } 
            else 
            {
                // Both ends of the unbroadcast window count as inside it. For a 01:00–05:00
                // window, a tap at 05:00 still pauses playback and shows the prompt instead of
                // loading the channel.
                if (DateTime.Now >= unbroadcastStartTime && DateTime.Now <= unbroadcastEndTime)
                {
                    videoPlayer.Pause();
                    notBroadcastingPrompt.IsVisible = true;
                }
                else
                {
                    // The video view is marked inactive before the new channel is loaded.
                    videoViewIsActive = false;
                    await OnLoadingContent(data, liveChannelsItems);
                }
                
            }
        }

        /// <summary>
        /// Hides the prompt and leaves the page. The PopAsync task is not awaited, so the handler
        /// returns before navigation completes.
        /// </summary>
        private void CloseNotBroadcastingPrompt(object sender, EventArgs e)
        {
            notBroadcastingPrompt.IsVisible = false;
            Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Pops the current page off the main navigation stack, awaiting the pop.
        /// </summary>
        public async void BackCommand(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// The size is compared against the width and height fields, so a repeated call with an
        /// unchanged size does no layout work.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Width greater than height counts as landscape; an exactly square size falls into
                // the portrait branch.
                if (width > height) //Landscape
                {
                    // Landscape hides the navigation bar, status bar and drawer. Both video
                    // containers then span two rows, and each player's height matches the main
                    // page so the video fills the screen.
                    NaviBar.IsVisible = false;
                    DependencyService.Get<IStatusBar>().HideStatusBar();
                    navigationDrawer.IsVisible = false;
                    Grid.SetRowSpan(videoContainter, 2);
                    Grid.SetRowSpan(VideoContainerForAds, 2);
                    videoPlayer.HeightRequest = (float)Application.Current.MainPage.Height;
                    videoPlayerForAds.HeightRequest = (float)Application.Current.MainPage.Height;
                    VideoGrid.ForceLayout();
                    
                }
                else //Portrait
                {
                    // Portrait restores the bars and drawer, returns both containers to one row
                    // and sets both players back to a fixed 250 height.
                    NaviBar.IsVisible = true;
                    DependencyService.Get<IStatusBar>().ShowStatusBar();
                    navigationDrawer.IsVisible = true;
                    Grid.SetRowSpan(videoContainter, 1);
                    Grid.SetRowSpan(VideoContainerForAds, 1);
                    videoPlayer.HeightRequest = 250;
                    videoPlayerForAds.HeightRequest = 250;
                    VideoGrid.ForceLayout();
                }
            }
        }

        /// <summary>
        /// The frame's first gesture recognizer must carry a LiveNowObject as its CommandParameter;
        /// any other type throws InvalidCastException. Unlike the channel-list handler, this path
        /// loads the channel without stopping players, saving seconds or checking DRM or broadcast
        /// hours.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            TapGestureRecognizer test = ((Frame)sender).GestureRecognizers[0] as TapGestureRecognizer;
            LiveNowObject data = (LiveNowObject)test.CommandParameter;
            await OnLoadingContent(data, liveChannelsItems);
        }
    }
}
