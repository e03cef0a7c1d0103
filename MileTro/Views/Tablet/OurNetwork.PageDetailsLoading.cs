/*
 * Gives OurNetwork a fire-and-forget entry point that awaits GetPageDetails, which adds one more
 * WebView on each successful fetch.
 */
using MileTro.ViewModels;
using FFImageLoading;
using FormsControls.Base;
using System;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace MileTro.Views.Tablet
{
    public partial class OurNetwork : ContentPage, IAnimationPage
    {
        async void LoadPageDetails()
        {
            await GetPageDetails();
        }
    }
}
