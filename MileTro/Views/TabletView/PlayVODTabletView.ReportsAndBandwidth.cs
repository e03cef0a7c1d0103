using Xamarin.Forms;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FFImageLoading;
using System.Net.Http;
using FormsControls.Base;
using MileTro.Models;
using Newtonsoft.Json;
using MileTro.ViewModels;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
#if ORIGINAL_DUPLICATE // declared in PlayVODTabletView.xaml.cs (report_data with its initialiser)
        public string videoName { get; set; }
        Report report_data;
#endif

        /// <summary>
        /// Description: Save Reports to analyze.
        /// </summary>
        public async void SaveReports(Report report_data, string adType)
        {
            try
            {
                var uiContent = new StringContent(JsonConvert.SerializeObject(report_data));

                var uri = new Uri(App.apiLink + "/cms/add-report");
                HttpResponseMessage response = await App.hTTPClient.PostAsync(uri, uiContent);
            }
            catch (Exception)
            {

            }
        }
        #region GetUserBandwidth

        public async Task GetUserBandwidth()
        {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-image-download"));

            if (response.IsSuccessStatusCode)
            {

                var result = await response.Content.ReadAsStringAsync();
                var o = JObject.Parse(result);
                JContainer container = (JContainer)JsonConvert.DeserializeObject(result);

                await CheckConnectionSpeed((container["image_url"]).ToString());
            }
        }
        #endregion
        #region CheckImageDownload

        public async Task CheckConnectionSpeed(string URL)
        {
            try
            {
                using (HttpClient client = new HttpClient(new HttpClientHandler()))
                {
                DateTime startTime = DateTime.Now;
                byte[] data = await client.GetByteArrayAsync(URL);
                DateTime endTime = DateTime.Now;
                int dataSize = data.Length;
                double timeTaken = (endTime - startTime).TotalSeconds;
                double Speed = (dataSize * 8) / timeTaken / 1024;
                string GATrackingID = Xamarin.Forms.Application.Current.Properties["GATrackingID"].ToString();
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Bandwidth", Speed.ToString(), videoName, GATrackingID);
                }
            }
            catch (Exception e)
            {

            }



        }
        #endregion
    }
}
