/*
 * A content partner's video list: VODListInfo is filled from get-content-list for the partner's
 * genre permalink. The parameterless constructor serves the copy stored in Preferences.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MileTro.ViewModels
{
    /// <summary>
    /// The collection is filled in place while the request runs, so a view bound to it sees the
    /// items appear.
    /// </summary>
    public class VODListViewModel
    {
        public ObservableCollection<VODListInfo> VODListInfo { get; set; } = new ObservableCollection<VODListInfo>();

        public bool IsBusy { get; set; }

        /// <summary>
        /// Leaves the list empty and IsBusy false. No request is made.
        /// </summary>
        public VODListViewModel()
        {
        }

        public VODListViewModel(string permalink)
        {
            IsBusy = true;
            // Fire-and-forget: the constructor returns before any item is loaded. IsBusy stays
            // true until LoadAsync finishes.
            _ = LoadAsync(permalink);
        }

        private async Task LoadAsync(string permalink)
        {
            try
            {
                // The content type is fixed to movie; the partner's permalink goes in as the genre
                // filter.
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=" + permalink));
                if (response.IsSuccessStatusCode)
                {
                    JObject results = JObject.Parse(await response.Content.ReadAsStringAsync());
                    foreach (var item in results["data"])
                    {
                        // A missing or empty release_date becomes today's date, so ParseExact
                        // always gets a yyyy-MM-dd string in that case. A date in any other format
                        // throws and ends the loop.
                        string releaseDate = string.IsNullOrEmpty(item["release_date"]?.ToString()) ? DateTime.Now.ToString("yyyy-MM-dd") : item["release_date"].ToString();
                        // A missing viewStatus or viewcount gives null, which maps to a view count
                        // of 0 below.
                        string viewCount = item["viewStatus"]?["viewcount"]?.ToString();
                        VODListInfo.Add(new VODListInfo
                        {
                            ImageUrl = item["allposters"]["thumb"].ToString(),
                            Permalink = item["permalink"].ToString(),
                            VideoTitle = item["name"].ToString(),
                            DateUpload = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                            ViewCount = string.IsNullOrEmpty(viewCount) ? 0 : int.Parse(viewCount),
                            IsPpv = item["is_ppv"]?.ToString() == "1",
                            MuviID = item["movie_id"]?.ToString(),
                            VODGATrackingID = item["story"]?["ga"]?.ToString()
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
            // Set after success and after a swallowed failure alike. Items added before an
            // exception stay in the list. IsBusy is a plain property, so no change notification is
            // raised.
            IsBusy = false;
        }
    }
}
