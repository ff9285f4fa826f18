// Stand-in for the back end: the app list, for users (AuthWS/GetListApp) and developers
// (DevWS/GetListApp).
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public partial class BackEnd
    {
        private static bool IsDeveloper(User user) => user.UserType == "DEVELOPER" || user.UserType == "ADMIN DEVELOPER";

        /// <summary>
        /// The apps with what the user's list shows of each.
        /// </summary>
        private WSResponse ListApps(User user, IEnumerable<AppData> apps)
        {
            return Ok(apps.Select(x =>
            {
                List<RecordData> records = Store.VisibleRecords(x, user).ToList();
                DateTime? lastSave = records.Where(y => y.UserId == user.Id).Select(y => (DateTime?)y.CreationDate).Max();
                return new AppPlusCustomValues(x.App, x.CustomValues, records.Count, lastSave, new List<UserAppCountState>());
            }).ToList());
        }

        private void MapApps()
        {
            endpoints["AuthWS/GetListApp"] = call =>
                ListApps(call.User, Store.Apps.Where(x => Store.IsAssociated(x, call.User)));

            // A developer works on the apps of the developer's company.
            endpoints["DevWS/GetListApp"] = call => IsDeveloper(call.User)
                ? ListApps(call.User, Store.Apps.Where(x => x.App.CompanyId == call.User.CompanyId))
                : Refuse("Operazione non consentita");

            endpoints["AuthWS/AssociateUsersApp"] = call =>
            {
                string code = call.Read<AssociateUsersAppRequest>().AppCode;
                AppData app = Store.Apps.FirstOrDefault(x => string.Equals(x.App.Code, code, System.StringComparison.OrdinalIgnoreCase));
                AppUsers association = app == null ? null : Store.AppUsers.FirstOrDefault(x => x.AppId == app.App.Id && x.UserId == call.User.Id);
                if (app == null)
                {
                    return Refuse("Codice app non valido");
                }
                if (association != null)
                {
                    return Refuse(association.IsValid ? "App già associata" : "Richiesta già inviata");
                }

                Store.AppUsers.Add(new AppUsers { AppId = app.App.Id, UserId = call.User.Id, Username = call.User.Username, Name = call.User.Name, Surname = call.User.Surname, IsValid = false });
                return Ok();
            };
        }
    }
}
