// Stand-in for the app's back end: the web API the app calls, on loopback, with only the
// endpoints the app uses, under /api/<Area>WS/<Name>. The data is held in memory, loaded at start
// from a JSON data file (data.json beside the program). Every answer is a WSResponse written with
// Newtonsoft.Json's default settings, as the app reads it.
using CalbeVo;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// One call to an endpoint: its request and the user of its access token (null on the
    /// anonymous endpoints).
    /// </summary>
    public class Call
    {
        public HttpContext Context { get; set; }
        public User User { get; set; }
        public string Token { get; set; }
        public string Body { get; set; }
        public IFormCollection Form { get; set; }

        public T Read<T>() => JsonConvert.DeserializeObject<T>(Body ?? string.Empty);
    }

    public partial class BackEnd
    {
        /// <summary>
        /// Endpoints that are called before or without a login: no access token is asked for.
        /// </summary>
        private static readonly HashSet<string> anonymous = new HashSet<string>
        {
            "SharedWS/GetApplicationParameter", "SharedWS/SendLog", "AuthWS/UserAppLogin", "AuthWS/ModifyExpiredPassword",
            "AuthWS/RecoveryPassword", "AuthWS/CheckCompanyExist", "AuthWS/RegisterAccount"
        };

        private readonly Dictionary<string, Func<Call, WSResponse>> endpoints = new Dictionary<string, Func<Call, WSResponse>>();

        public Store Store { get; }
        public WebApplication App { get; private set; }

        /// <summary>
        /// The address the app is pointed at: "http://127.0.0.1:PORT/api/".
        /// </summary>
        public string ApiAddress => App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/api/";

        private BackEnd(string dataFile)
        {
            Store = Store.Load(dataFile);
            MapAuth();
            MapShared();
            MapApps();
            MapData();
            MapNews();
        }

        /// <summary>
        /// Starts the server on url ("http://127.0.0.1:5080", port 0 for a free one) with the data
        /// of dataFile.
        /// </summary>
        public static BackEnd Start(string url, string dataFile)
        {
            BackEnd backEnd = new BackEnd(dataFile);
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            backEnd.App = builder.Build();
            backEnd.App.Map("/api/{area}/{name}", backEnd.Answer);
            backEnd.App.MapGet("/api/Media/{guid}/{name}", (string guid, string name) => backEnd.Store.Files.TryGetValue($"Media/{guid}/{name}", out byte[] file)
                ? Results.File(file, "application/octet-stream", name) : Results.NotFound());
            backEnd.App.StartAsync().Wait();
            return backEnd;
        }

        private async Task Answer(HttpContext context, string area, string name)
        {
            string route = area + "/" + name;
            Call call = new Call { Context = context, Token = context.Request.Headers.Authorization.ToString().Replace("Bearer ", "") };
            // A record comes as a multipart form: the request in the part "request", then its files.
            if (context.Request.HasFormContentType)
            {
                call.Form = await context.Request.ReadFormAsync();
                call.Body = call.Form["request"];
            }
            else
            {
                call.Body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            }
            WSResponse response;
            lock (Store)
            {
                if (!Store.ApiTokens.Contains((string)context.Request.Headers["X-Api-Token"]))
                {
                    context.Response.StatusCode = 403;
                    response = Refuse("Applicazione non autorizzata", 403);
                }
                else if (!anonymous.Contains(route) && (call.User = Store.UserOfToken(call.Token)) == null)
                {
                    context.Response.StatusCode = 401;
                    response = Refuse("Sessione scaduta", 401);
                }
                else if (!endpoints.TryGetValue(route, out Func<Call, WSResponse> endpoint))
                {
                    context.Response.StatusCode = 404;
                    response = Refuse("Servizio non trovato", 404);
                }
                else
                {
                    response = endpoint(call);
                }
            }
            Console.WriteLine($"{route}: {(response.IsValid ? "valid" : response.RequestRefusedInfo.Message)}");
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// The items of one page, the first being page 1.
        /// </summary>
        private static IEnumerable<T> Page<T>(IEnumerable<T> items, int pageNumber, int pageSize)
        {
            return items.Skip((Math.Max(pageNumber, 1) - 1) * pageSize).Take(pageSize);
        }

        private static WSResponse Ok(params object[] data)
        {
            return new WSResponse(true, new RequestAccepted { ListData = data.ToList() }, new RequestFailed());
        }

        private static WSResponse Refuse(string message, int code = 0)
        {
            return new WSResponse(false, new RequestAccepted(), new RequestFailed { Code = code, Message = message });
        }
    }
}
