// Stand-in for the back end: the SharedWS endpoints (parameters and logs).
using CalbeVo;
using System;

namespace Server
{
    public partial class BackEnd
    {
        private void MapShared()
        {
            endpoints["SharedWS/GetApplicationParameter"] = call => Ok(Store.Parameters);

            endpoints["SharedWS/SendMailToSupport"] = call =>
            {
                SendMailToSupportRequest request = call.Read<SendMailToSupportRequest>();
                if (string.IsNullOrWhiteSpace(request.Object) || string.IsNullOrWhiteSpace(request.Body))
                {
                    return Refuse("Compilare oggetto e testo");
                }

                Store.SendMail(Store.SupportEmail, request.Object, $"Da {call.User.Name} {call.User.Surname} ({request.Email}, {request.Telephone}):\n{request.Body}");
                return Ok();
            };

            // A logout also ends the session of its access token.
            endpoints["SharedWS/SendUserLog"] = call =>
            {
                SendUserLogRequest request = call.Read<SendUserLogRequest>();
                Store.UserLogs.Add($"{DateTime.UtcNow:o} {call.User.Username} {request.Typology}");
                if (request.Typology == "LOGOUT")
                {
                    Store.Sessions.Remove(call.Token);
                }
                return Ok();
            };

            endpoints["SharedWS/SendLog"] = call =>
            {
                Store.Logs.Add(call.Read<UpdateLogRequest>());
                return Ok();
            };
        }
    }
}
