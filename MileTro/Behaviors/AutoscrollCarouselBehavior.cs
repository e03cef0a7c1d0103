/*
 * Turns a banner carousel to its next item every Delay milliseconds while the behavior is
 * attached (ViewVideoOnDemand.xaml, LiveTvTabletView.xaml, VODTabletView); after the last item it
 * starts again at the first.
 */
using System;
using System.Collections;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;

namespace MileTro.Behaviors
{
    public class AutoscrollCarouselBehavior : Behavior<CarouselViewControl>
    {
        public int Delay { get; set; } = 3000;

        private bool attached;

        protected override void OnAttachedTo(CarouselViewControl carousel)
        {
            base.OnAttachedTo(carousel);
            attached = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(Delay), () =>
            {
                int count = (carousel.ItemsSource as ICollection)?.Count ?? 0;
                if (attached && count > 0)
                    carousel.Position = (carousel.Position + 1) % count;
                return attached;
            });
        }

        protected override void OnDetachingFrom(CarouselViewControl carousel)
        {
            attached = false;
            base.OnDetachingFrom(carousel);
        }
    }
}
