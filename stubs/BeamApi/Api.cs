// Stands in for the streaming service's API: the data loaded from data.json, the state kept in
// memory and the endpoints (routes under /api/v1, plus the VAST document and media files).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BeamApi
{
    public sealed partial class Server
    {
        sealed class Account
        {
            public string UserId, Email, Password, Name, ProfileImage, Rating, ActivationCode, ResetCode, SessionId;
            public bool Activated = true;
            public DateTime SessionSeen;
            public Subscription Sub;
            public readonly List<JObject> History = new List<JObject>();
            public readonly HashSet<string> Purchases = new HashSet<string>(), Pending = new HashSet<string>();
        }

        sealed class Subscription
        {
            public string Plan, RefCode;
            public DateTime Start, End;
            public bool PromptSeen;
            public bool Active => End > DateTime.Now;
        }

        readonly List<Account> accounts = new List<Account>();
        readonly Random random = new Random();
        List<JObject> channels, videos, trailers, banners, plans, ads;
        JArray categories;
        Dictionary<string, JToken> pages;
        string trackingId, embaStatus, vast;

        const string ChannelCategory = "34049", VideoCategory = "34048", TrailerCategory = "35371";
        static readonly string[] AdFields = { "id", "ad_type", "skippable", "permalink", "ad_time", "ad_table_id", "ad_tag_url", "ad_source", "ad_url_link", "ad_server_type", "ads_settings_status", "ad_status", "created_by", "created_date", "updated_by", "updated_date", "content_name", "provider_name", "numbering" };
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        void Load(JObject d)
        {
            trackingId = (string)d["tracking_id"] ?? "";
            embaStatus = (string)d["emba_status"] ?? "0";
            vast = (string)d["vast"] ?? "";
            categories = (JArray)d["categories"] ?? new JArray();
            plans = List(d, "plans");
            channels = List(d, "channels");
            videos = List(d, "videos");
            trailers = List(d, "trailers");
            channels.ForEach(c => Normalize(c, true));
            videos.Concat(trailers).ToList().ForEach(c => Normalize(c, false));
            banners = List(d, "banners");
            foreach (var b in banners)
            {
                Default(b, "title", (string)b["permalink"] ?? "");
                Default(b, "original", "{host}/media/banners/" + b["title"] + ".jpg");
                Default(b, "desc", "");
                Default(b, "id", "");
                if (!(b["story"] is JObject)) b["story"] = new JObject { ["ga"] = "" };
            }
            ads = List(d, "ads");
            foreach (var a in ads)
            {
                Default(a, "ads_settings_status", "1");
                Default(a, "ad_status", "1");
                foreach (var f in AdFields)
                    Default(a, f, "");
            }
            pages = ((JObject)d["pages"] ?? new JObject()).Properties().ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase);
            foreach (JObject u in List(d, "users"))
            {
                var a = new Account
                {
                    UserId = (string)u["userid"] ?? NextUserId(),
                    Email = (string)u["email"],
                    Password = (string)u["password"],
                    Name = (string)u["name"] ?? "",
                    ProfileImage = (string)u["profile_image"] ?? "",
                    Rating = (string)u["rating"] ?? "",
                    Activated = (bool?)u["activated"] ?? true,
                    ActivationCode = (string)u["activation_code"],
                };
                foreach (var m in (JArray)u["purchases"] ?? new JArray()) a.Purchases.Add((string)m);
                foreach (var m in (JArray)u["pending"] ?? new JArray()) a.Pending.Add((string)m);
                accounts.Add(a);
                if (u["subscription"] is JObject s)
                    Subscribe(a, (string)s["plan"] ?? "Monthly", (int?)s["days_left"] ?? 30);
            }
        }

        static List<JObject> List(JObject d, string key) => ((JArray)d[key] ?? new JArray()).Cast<JObject>().ToList();

        static void Default(JObject o, string key, JToken value)
        {
            if (o[key] == null || o[key].Type == JTokenType.Null) o[key] = value;
        }

        /// <summary>Fills the fields every reader of a content item expects; a channel's story becomes JSON text.</summary>
        static void Normalize(JObject it, bool channel)
        {
            string link = (string)it["permalink"] ?? ((string)it["name"] ?? "").ToLowerInvariant().Replace(' ', '-');
            it["permalink"] = link;
            string id = (string)it["id"] ?? link;
            it["id"] = id;
            Default(it, "movie_id", id);
            Default(it, "movie_stream_id", "5" + id);
            Default(it, "muvi_uniq_id", "mu" + id);
            Default(it, "movie_stream_uniq_id", "st" + id);
            Default(it, "is_ppv", "0");
            Default(it, "release_date", "2024-01-01");
            Default(it, "video_duration", "");
            Default(it, "genre", new JArray(channel ? "Live-tv" : "Trailer"));
            Default(it, "viewStatus", new JObject { ["viewcount"] = (string)it["viewcount"] ?? "0" });
            it.Remove("viewcount");
            Default(it, "allposters", new JObject { ["thumb"] = "{host}/media/posters/" + link + ".jpg" });
            Default(it, "feed_url", channel ? "{host}/media/live/" + link + ".m3u8" : "");
            var meta = it["custom_meta_data"] as JObject ?? new JObject();
            foreach (var k in new[] { "director1", "cast1", "episode_genre", "full_video_permalink" }) Default(meta, k, "");
            it["custom_meta_data"] = meta;
            var story = it["story"] as JObject ?? new JObject();
            Default(story, "desc", "");
            Default(story, "ga", "");
            it["story"] = channel ? (JToken)story.ToString(Formatting.None) : story;
        }

        string NextUserId() => (accounts.Select(a => int.TryParse(a.UserId, out var n) ? n : 0).DefaultIfEmpty(500).Max() + 1).ToString();

        Account Find(string email) => string.IsNullOrWhiteSpace(email) ? null : accounts.FirstOrDefault(a => Eq(a.Email, email.Trim()));

        static bool Eq(object a, object b) => a != null && b != null && string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);

        IEnumerable<JObject> AllContent => videos.Concat(channels).Concat(trailers);

        static JObject ByLink(IEnumerable<JObject> list, string link) => list.FirstOrDefault(c => Eq(c["permalink"], link));

        JObject Plan(string name) => plans.FirstOrDefault(p => Eq(p["name"], name));

        string Code() => random.Next(100000, 1000000).ToString();

        void Subscribe(Account a, string planName, int daysLeft)
        {
            var plan = Plan(planName);
            int days = (int?)plan?["days"] ?? 30;
            var end = DateTime.Now.AddDays(daysLeft);
            a.Sub = new Subscription { Plan = (string)plan?["name"] ?? planName, End = end, Start = end.AddDays(-days) };
            a.Sub.RefCode = "REF" + a.UserId + a.Sub.Start.ToString("yyyyMMdd");
            a.History.Add(new JObject
            {
                ["subscribed_date"] = a.Sub.Start.ToString("yyyy-MM-dd"),
                ["payment_remarks"] = a.Sub.Plan + " Subscription",
                ["payment_amount"] = (string)plan?["price"] ?? "0.00",
            });
        }

        bool HeldByOther(Account a, string uniqueId) =>
            a.SessionId != null && a.SessionId != uniqueId && DateTime.Now - a.SessionSeen < SessionTimeout;

        JObject UserReply(Account a) => new JObject
        {
            ["msg"] = "Login successful",
            ["token"] = Guid.NewGuid().ToString("N"),
            ["userid"] = a.UserId,
            ["email"] = a.Email,
            ["display_name"] = a.Name,
            ["nick_name"] = a.Name,
            ["profile_image"] = a.ProfileImage,
        };

        Reply Route(Request q)
        {
            string p = q.Path;
            if (p.StartsWith("/media/")) return Media(p);
            if (p == "/ads/vast.xml") return Text(200, "application/xml", vast);
            if (!p.StartsWith("/api/v1/")) return Msg(404, "Unknown endpoint");
            p = p.Substring("/api/v1".Length);
            if (p.StartsWith("/play/movie/"))
                return ByLink(AllContent, p.Split('/')[3]) != null ? Media(".m3u8") : Msg(404, "Content not found");
            var a = Find(q.Get("email", "Email", "UserEmail", "customerEmail", "reason"));
            switch (p)
            {
                // ---- accounts ----
                case "/auth-new":
                    a = Find(q.Get("email", "user"));
                    if (a == null || a.Password == null || a.Password != q.Get("password")) return Msg(401, "Incorrect email or password");
                    if (!a.Activated) return Msg(403, "Please activate your account with the code sent to your email");
                    return Json(200, UserReply(a));
                case "/register":
                {
                    string email = q.Get("email")?.Trim(), password = q.Get("password");
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Msg(400, "Email and password are required");
                    if (a != null && a.Activated) return Msg(200, "Email already exist");
                    if (a == null) accounts.Add(a = new Account { UserId = NextUserId(), Email = email, ProfileImage = "", Rating = "", Activated = false });
                    a.Name = q.Get("name", "fname") ?? "";
                    a.Password = password;
                    a.ActivationCode = LastActivationCode = Code();
                    Console.WriteLine("[BeamApi] activation code for " + email + ": " + a.ActivationCode);
                    return Json(200, new JObject { ["msg"] = "An activation code has been sent to " + email, ["code"] = a.ActivationCode });
                }
                case "/register-submit-new":
                    if (a == null) return Msg(404, "No registration found for this email");
                    if (a.Activated) return Msg(409, "This account is already activated");
                    if (a.ActivationCode == null || a.ActivationCode != q.Get("activationCode", "activation_code")?.Trim()) return Msg(400, "Invalid activation code");
                    a.Activated = true;
                    a.ActivationCode = null;
                    a.Name = q.Get("name", "fname") ?? a.Name;
                    a.Password = q.Get("password") ?? a.Password;
                    return Msg(200, "Registration successful");
                case "/auth/reset":
                    if (a == null) return Msg(404, "Email not found");
                    a.ResetCode = LastResetCode = Code();
                    Console.WriteLine("[BeamApi] reset code for " + a.Email + ": " + a.ResetCode);
                    return Json(200, new JObject { ["msg"] = "A reset code has been sent to your email", ["code"] = a.ResetCode });
                case "/auth/reset_submit":
                {
                    if (a == null) return Msg(404, "Email not found");
                    string password = q.Get("password", "newPassword") ?? "", again = q.Get("confirmpassword", "retypePassword") ?? "";
                    if (a.ResetCode == null || a.ResetCode != q.Get("code", "resetCode")?.Trim()) return Msg(400, "Invalid reset code");
                    if (password != again) return Msg(400, "Passwords do not match");
                    if (password.Length < 8) return Msg(400, "Password must have 8 characters or more");
                    a.Password = password;
                    a.ResetCode = null;
                    return Msg(200, "Your password has been changed");
                }
                case "/auth/social-auth":
                    if (string.IsNullOrWhiteSpace(q.Get("email"))) return Msg(400, "Your account has no email address");
                    if (a == null)
                        accounts.Add(a = new Account { UserId = NextUserId(), Email = q.Get("email").Trim(), Name = q.Get("fullname", "nick_name") ?? "", ProfileImage = "", Rating = "" });
                    a.Activated = true;
                    return Json(200, UserReply(a));
                case "/auth/check_user_subscriptionV2":
                    if (a == null) return Json(404, new JObject { ["msg"] = "User not found", ["is_subscribed"] = "0" });
                    if (a.Sub == null || !a.Sub.Active) return Json(404, new JObject { ["msg"] = "No active subscription", ["is_subscribed"] = "0" });
                    return Json(200, new JObject
                    {
                        ["msg"] = "Subscribed",
                        ["is_subscribed"] = "1",
                        ["plan"] = a.Sub.Plan,
                        ["payment_remarks"] = a.Sub.Plan + " Subscription",
                        ["date_subscribed"] = a.Sub.Start.ToString("yyyy-MM-dd"),
                        ["expiration_date"] = a.Sub.End.ToString("yyyy-MM-dd"),
                    });
                case "/auth/check_user_rating":
                    if (a == null) return Msg(404, "User not found");
                    return a.Rating == "" ? Msg(404, "User has not rated yet") : Json(200, new JObject { ["msg"] = "User has rated", ["rating"] = a.Rating });
                case "/auth/update-user-rating":
                {
                    if (a == null) return Msg(404, "User not found");
                    if (!double.TryParse(q.Get("rating"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var r) || r <= 0 || r > 5)
                        return Msg(400, "Rating must be from 1 to 5");
                    a.Rating = q.Get("rating");
                    return Msg(200, "Thank you for rating us");
                }
                case "/auth/check_subscription_days":
                {
                    if (a == null) return Msg(404, "User not found");
                    int left = a.Sub != null && a.Sub.Active ? (int)Math.Ceiling((a.Sub.End - DateTime.Now).TotalDays) : int.MaxValue;
                    return Msg(200, left <= 7 ? "Your subscription expires in " + left + " day(s). Renew now to keep watching." : "none");
                }
                case "/auth/check_expirationprompt_status":
                    if (a?.Sub == null || a.Sub.Active || a.Sub.PromptSeen) return Msg(404, "none");
                    return Json(200, new JObject
                    {
                        ["msg"] = "Your subscription expired on " + a.Sub.End.ToString("yyyy-MM-dd") + ". Subscribe again to keep watching.",
                        ["reference_code"] = a.Sub.RefCode,
                    });
                case "/auth/update_expirationprompt_status":
                    if (a == null) return Msg(404, "User not found");
                    if (a.Sub != null && Eq(a.Sub.RefCode, q.Get("refcode", "ReferenceCode"))) a.Sub.PromptSeen = true;
                    return Msg(200, "Expiration prompt status updated");
                case "/auth/delete_user":
                    if (a == null) return Msg(404, "User not found");
                    if (a.Sub != null && a.Sub.Active) return Msg(403, "An account with an active subscription cannot be deleted");
                    accounts.Remove(a);
                    return Msg(200, "Account deleted");
                case "/auth/check_user_session":
                    if (a == null) return Msg(404, "User not found");
                    return HeldByOther(a, q.Get("unique_id"))
                        ? Msg(409, "Your account is in use on another device. Please try again later.")
                        : Msg(200, "Session available");
                case "/auth/create_user_session":
                {
                    string id = q.Get("content_id", "unique_id");
                    if (a == null) return Msg(404, "User not found");
                    if (string.IsNullOrEmpty(id)) return Msg(400, "A device id is required");
                    if (HeldByOther(a, id)) return Msg(409, "Your account is in use on another device. Please try again later.");
                    a.SessionId = id;
                    a.SessionSeen = DateTime.Now;
                    return Msg(200, "Session saved");
                }

                // ---- plans, purchases ----
                case "/get/subscription-details":
                    return Json(200, new JArray(plans.Select(x => new JObject { ["name"] = x["name"], ["price"] = x["price"] })));
                case "/get/subscription-history":
                    if (a == null) return Msg(404, "User not found");
                    return a.History.Count == 0 ? Msg(404, "No subscription history yet") : Json(200, new JArray(a.History));
                case "/check/alacarte":
                case "/check/alacarte-episode":
                case "/content/get-order-status":
                    return a != null && a.Purchases.Contains(q.Get("muviID") ?? "") ? Msg(200, "Purchased") : Msg(404, "Not purchased");
                case "/check/existing-transaction":
                    return Msg(200, a != null && a.Pending.Contains(q.Get("muvi_id") ?? "") ? "A payment for this title is being processed" : "No pending transaction");
                case "/check/video-exists":
                    return ByLink(AllContent, q.Get("permalink")) != null ? Msg(200, "Video exists") : Msg(404, "Video not found");
                case "/payment/process-payment-inapp":
                {
                    var plan = Plan(q.Get("UserPackage", "plan"));
                    if (a == null) return Msg(404, "User not found");
                    if (plan == null || plan["days"] == null) return Msg(400, "Unknown plan");
                    Subscribe(a, (string)plan["name"], (int)plan["days"]);
                    return Msg(200, "Subscription saved");
                }
                case "/payment/alacarte-payment-inapp":
                {
                    string id = q.Get("muviID", "muvi_id", "movieID", "MuviUniqueID");
                    if (a == null) return Msg(404, "User not found");
                    if (string.IsNullOrEmpty(id)) return Msg(400, "A title is required");
                    a.Purchases.Add(id);
                    a.Pending.Remove(id);
                    return Msg(200, "Purchase saved");
                }

                // ---- content ----
                case "/content/get-content-list":
                {
                    string kind = q.Get("permalink"), genre = q.Get("genre");
                    var list = Eq(kind, "tv") ? channels : Eq(kind, "movie") ? videos : Eq(kind, "trailer") ? trailers : null;
                    if (list == null) return Msg(404, "Unknown content list");
                    var items = list.Where(c => string.IsNullOrEmpty(genre) || c["genre"].Any(g => Eq(g, genre))).ToList();
                    return Json(200, new JObject { ["item_count"] = items.Count, ["data"] = new JArray(items) });
                }
                case "/content/get-content-details":
                {
                    string link = q.Get("permalink");
                    var it = (Eq(q.Get("contentType"), "trailer") ? ByLink(trailers, link) : null) ?? ByLink(AllContent, link);
                    return it == null ? Msg(404, "Content not found") : Json(200, new JObject { ["data"] = it });
                }
                case "/content/get-video-details":
                {
                    var it = AllContent.FirstOrDefault(c => Eq(c["muvi_uniq_id"], q.Get("content_uniq_id")));
                    string stream = q.Get("stream_uniq_id");
                    if (it == null || (!string.IsNullOrEmpty(stream) && !Eq(it["movie_stream_uniq_id"], stream))) return Msg(404, "Video not found");
                    string dir = "{host}/media/vod/" + it["permalink"] + "/";
                    var details = new JArray(new[] { "BEST", "720", "480", "360" }.Select(r => new JObject { ["resolution"] = r, ["url"] = dir + r.ToLowerInvariant() + ".m3u8" }));
                    return Json(200, new JObject { ["videoUrl"] = dir + "480.m3u8", ["videoDetails"] = details });
                }
                case "/content/get-trailer-list":
                    return Json(200, new JObject { ["item_count"] = trailers.Count, ["data"] = new JArray(trailers) });
                case "/content/get-banner-list":
                    return Json(200, new JObject { ["data"] = new JArray(banners) });
                case "/content/get-category-list":
                    return Json(200, new JObject { ["Reponse"] = new JObject { ["category_list"] = categories } });
                case "/content/search-data":
                    return Search(q.Get("parameter")?.Trim() ?? "");
                case "/content/get-static-pages":
                {
                    if (!pages.TryGetValue(q.Get("permalink") ?? "", out var page)) return Msg(404, "Page not found");
                    return Json(200, new JObject { ["permalink"] = q.Get("permalink"), ["content"] = page.Type == JTokenType.String ? page : page.ToString(Formatting.None) });
                }
                case "/content/get-image-download":
                    return Json(200, new JObject { ["image_url"] = "{host}/media/speedtest.bin" });
                case "/content/update-view-logs":
                {
                    viewLogs.Add(Stamp(q.Body));
                    string id = q.Get("contentId", "muviID", "content_uniq_id", "movie_id", "Item1");
                    var it = AllContent.FirstOrDefault(c => Eq(c["id"], id) || Eq(c["movie_id"], id) || Eq(c["muvi_uniq_id"], id));
                    if (it != null)
                        it["viewStatus"]["viewcount"] = (int.Parse((string)it["viewStatus"]["viewcount"] ?? "0") + 1).ToString();
                    return Msg(200, "View log saved");
                }
                case "/content/update-watch-history":
                    watchHistory.Add(Stamp(q.Body));
                    return Msg(200, "Watch history saved");

                // ---- ads, analytics, reports ----
                case "/analytics/get-tracking-id":
                    return Msg(200, trackingId);
                case "/cms/get-emba":
                    return Json(200, new JArray(new JObject { ["id"] = "1", ["emba_status"] = embaStatus, ["updated_by"] = "admin", ["updated_date"] = "2024-01-01" }));
                case "/cms/get-app-ads-settings-details":
                    return Json(200, new JArray(ads.Where(x => Eq(x["permalink"], q.Get("permalink")))));
                case "/cms/add-report":
                    reports.Add(Stamp(q.Body));
                    return Msg(200, "Report saved");
            }
            return Msg(404, "Unknown endpoint");
        }

        static JObject Stamp(JObject body)
        {
            var r = (JObject)body.DeepClone();
            r["received"] = DateTime.Now.ToString("s");
            return r;
        }

        Reply Search(string term)
        {
            var found = new JArray();
            if (term.Length > 0)
                foreach (var (cat, list) in new[] { (ChannelCategory, channels), (VideoCategory, videos), (TrailerCategory, trailers) })
                    foreach (var c in list.Where(c => ((string)c["name"]).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 || ((string)c["permalink"]).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        string form = cat == ChannelCategory ? "10859" : cat == TrailerCategory ? "10862" : Eq(c["genre"].FirstOrDefault(), "Content-partner") ? "10861" : "10860";
                        found.Add(new JObject
                        {
                            ["content_category_value"] = cat,
                            ["content_form_id"] = (string)c["content_form_id"] ?? form,
                            ["genres"] = c["genre"],
                            ["poster_url"] = c["allposters"]["thumb"],
                            ["name"] = c["name"],
                            ["permalink"] = c["permalink"],
                            ["ppv"] = (string)c["is_ppv"] == "1" ? "1" : "",
                            ["movie_id"] = c["movie_id"],
                            ["muvi_uniq_id"] = c["muvi_uniq_id"],
                        });
                    }
            return Json(200, new JObject { ["Reponse"] = new JObject { ["item_count"] = found.Count, ["search"] = found } });
        }

        /// <summary>Media under /media: playlists, one-pixel images, small video files, the bandwidth test file.</summary>
        Reply Media(string path)
        {
            switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
            {
                case ".m3u8":
                    return Text(200, "application/vnd.apple.mpegurl", "#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:10\n#EXTINF:10.0,\n{host}/media/segment.ts\n#EXT-X-ENDLIST\n");
                case ".jpg":
                case ".png":
                    return Raw(200, "image/png", Png);
                case ".mp4":
                case ".ts":
                    return Raw(200, "video/mp4", new byte[4096]);
                case ".bin":
                    return Raw(200, "application/octet-stream", new byte[256 * 1024]);
            }
            return Msg(404, "Not found");
        }
    }
}
