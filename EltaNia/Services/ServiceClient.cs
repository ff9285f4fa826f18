using CalbeVo;
using EltaNia.Model;
using EltaNia.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.Services
{
    /// <summary>
    /// Calls the back end at the base address + the relative url ("AuthWS/UserAppLogin"). Each
    /// call returns the response body, the JSON of a WSResponse, or null when it fails; none
    /// throws. Every call sends the app's API token; a call that is not anonymous also sends the
    /// user's access token. When the back end no longer knows that token (401), the user is asked
    /// to log in again in ExpiredTokenPopup, except for the logout's own log and for uploads that
    /// run in the background.
    /// </summary>
    public static class ServiceClient
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        /// <summary>
        /// When set, it is used instead of Session.BASE_URL, which every login overwrites.
        /// </summary>
        public static string BaseAddress { get; set; }

        public static Task<string> GetData(string url, INavigation navigation, bool isAnonymous = false)
        {
            return Send(() => new HttpRequestMessage(HttpMethod.Get, GetUrl(url)), isAnonymous, true);
        }

        public static Task<string> SendData(string url, object request, INavigation navigation, bool isAnonymous = false)
        {
            return Send(() => new HttpRequestMessage(HttpMethod.Post, GetUrl(url))
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            }, isAnonymous, url != "SharedWS/SendUserLog");
        }

        /// <summary>
        /// Sends the record as the multipart part "request" and its files as "photos", "videos"
        /// and "audios". Audio paths that are not local files (those already on the server) are
        /// left out.
        /// </summary>
        public static Task<string> SendDataWithPhotoAudioAndVideo(string url, SaveContentRequest request, List<PhotoVideoToSend> photos, List<PhotoVideoToSend> videos, List<string> audioPaths, INavigation navigation, bool isManually = false)
        {
            return Send(() =>
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    { new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"), "request" }
                };
                AddFiles(content, "photos", photos);
                AddFiles(content, "videos", videos);
                foreach (string path in audioPaths)
                {
                    if (File.Exists(path))
                    {
                        content.Add(new ByteArrayContent(File.ReadAllBytes(path)), "audios", Path.GetFileName(path));
                    }
                }
                return new HttpRequestMessage(HttpMethod.Post, GetUrl(url)) { Content = content };
            }, false, isManually);
        }

        private static void AddFiles(MultipartFormDataContent content, string name, List<PhotoVideoToSend> files)
        {
            foreach (PhotoVideoToSend file in files)
            {
                byte[] bytes;
                if (file.Stream == null)
                {
                    bytes = File.ReadAllBytes(file.FilePath);
                }
                else
                {
                    // The caller's stream is copied, not handed over, so it stays open for the
                    // caller.
                    if (file.Stream.CanSeek)
                    {
                        file.Stream.Position = 0;
                    }
                    MemoryStream memory = new MemoryStream();
                    file.Stream.CopyTo(memory);
                    bytes = memory.ToArray();
                }
                content.Add(new ByteArrayContent(bytes), name, Path.GetFileName(file.FilePath));
            }
        }

        private static string GetUrl(string url)
        {
            string baseUrl = string.IsNullOrEmpty(BaseAddress) ? Session.BASE_URL : BaseAddress;
            return baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
        }

        private static async Task<string> Send(Func<HttpRequestMessage> createRequest, bool isAnonymous, bool askLogin)
        {
            try
            {
                using (HttpRequestMessage request = createRequest())
                {
                    request.Headers.Add("X-Api-Token", Session.API_TOKEN ?? string.Empty);
                    if (!isAnonymous && !string.IsNullOrEmpty(Session.AccessJWT))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Session.AccessJWT);
                    }

                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        if (response.StatusCode == HttpStatusCode.Unauthorized && !isAnonymous && askLogin && !PopupNavigation.Instance.PopupStack.Any(x => x is ExpiredTokenPopup))
                        {
                            Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PushAsync(new ExpiredTokenPopup()));
                        }
                        if (response.IsSuccessStatusCode)
                        {
                            return body;
                        }

                        // A refusal keeps its body when it is a WSResponse, so the caller shows
                        // its message; any other failure is null.
                        return JsonConvert.DeserializeObject<WSResponse>(body) != null ? body : null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
