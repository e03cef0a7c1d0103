using MileTro.Models;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IGAService = MileTro.App.IGAService;

namespace MileTro.Views
{ 
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        private EventHandler Clicked(TapGestureRecognizer value, string Permalink)
        {
            return async (sender, e) =>
            {
                if (authServices.CheckIfUserLoggedIn())
                {
                    Label lbl = (Label)sender;
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Text = "You should check out our Mobile App in Google Playstore and Appstore!", Uri = App.beamlink + "/vod/" + ContentPartnerPermalink.ToLower().Replace("cp-", "") + "/" + Permalink,
                        Title = "Share Web Link"
                    });
                    JContainer su = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    DependencyService.Get<IGAService>().Track_App_Event("Share", ((NewVideoOnDemandObject)(value.CommandParameter)).VideoTitle, su["Email"].ToString());
                    popupLayout.Dismiss();
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new Account.Login(), true);
                }
            };
        }
    }
}
