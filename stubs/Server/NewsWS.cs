// Stand-in for the back end: the apps' news (DataWS/GetInfoContent, CountNotReadInfoContent,
// UpdateReadInfoContentUser), read or not by each user.
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>
    /// A news item of an app; in the data file its date is DaysAgo days before the server's start.
    /// </summary>
    public class NewsData : InfoContent
    {
        public string AppGuid { get; set; }
        public int DaysAgo { get; set; }

        /// <summary>
        /// The date it is out: its scheduled one when it was set for later.
        /// </summary>
        public DateTime? Published => DateDeferred ? ScheduledTime : Timestamp;
    }

    public partial class BackEnd
    {
        /// <summary>
        /// The app's news that are out: visible, and past their date when it was set for later.
        /// </summary>
        private IEnumerable<NewsData> PublishedNews(string appGuid)
        {
            return Store.News.Where(x => x.AppGuid == appGuid && x.Visible && (!x.DateDeferred || x.ScheduledTime <= DateTime.UtcNow));
        }

        private bool IsRead(NewsData news, User user) => Store.NewsReads.Any(x => x.ContentId == news.Id && x.UserId == user.Id && x.Read);

        private void MapNews()
        {
            endpoints["DataWS/GetInfoContent"] = call =>
            {
                GetInfoContentRequest request = call.Read<GetInfoContentRequest>();
                if (AssociatedApp(call, request.AppGuid) == null)
                {
                    return Refuse("App non associata");
                }

                List<NewsData> found = PublishedNews(request.AppGuid)
                    .Where(x => x.Published?.Date >= request.DateFrom.Date && x.Published?.Date <= request.DateTo.Date)
                    .Where(x => string.IsNullOrWhiteSpace(request.SearchText) || (x.Title + " " + x.Text).IndexOf(request.SearchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .Where(x => request.State != InfoContentState.Read || IsRead(x, call.User))
                    .Where(x => request.State != InfoContentState.ToRead || !IsRead(x, call.User))
                    .OrderByDescending(x => x.Published).ToList();
                List<InfoContent> page = Page(found, request.PageNumber, request.PageSize).Select(x => new InfoContent
                {
                    Id = x.Id, Guid = x.Guid, Title = x.Title, Text = x.Text, Timestamp = x.Timestamp, AppId = x.AppId, Visible = x.Visible,
                    ScheduledTime = x.ScheduledTime, DateDeferred = x.DateDeferred, CountRead = x.CountRead, Read = IsRead(x, call.User),
                    ListUriImages = Absolute(call, x.ListUriImages), ListUriAudio = Absolute(call, x.ListUriAudio), ListUriOther = Absolute(call, x.ListUriOther)
                }).ToList();
                return Ok(new InfoContentPlusCount(page, found.Count));
            };

            // The dates and paging of the request are not used: all the app's news count.
            endpoints["DataWS/CountNotReadInfoContent"] = call =>
            {
                string appGuid = call.Read<GetInfoContentRequest>().AppGuid;
                return Ok(AssociatedApp(call, appGuid) == null ? 0 : PublishedNews(appGuid).Count(x => !IsRead(x, call.User)));
            };

            endpoints["DataWS/UpdateReadInfoContentUser"] = call =>
            {
                UpdateReadInfoContentUserRequest request = call.Read<UpdateReadInfoContentUserRequest>();
                NewsData news = PublishedNews(request.AppGuid).FirstOrDefault(x => x.Id == request.ContentId);
                if (news == null)
                {
                    return Refuse("Notizia non trovata");
                }

                InfoContentUser read = Store.NewsReads.FirstOrDefault(x => x.ContentId == news.Id && x.UserId == call.User.Id);
                if (read == null)
                {
                    read = new InfoContentUser { ContentId = news.Id, UserId = call.User.Id, Username = call.User.Username, Name = call.User.Name, Surname = call.User.Surname, Timestamp = DateTime.UtcNow, Read = true };
                    Store.NewsReads.Add(read);
                    news.CountRead++;
                }
                read.CountRead++;
                read.LastDateModified = DateTime.UtcNow;
                return Ok();
            };
        }
    }
}
