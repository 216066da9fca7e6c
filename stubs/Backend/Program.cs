// Stand-in for the vendor's calculation server (not rebuilt): it answers the app's two APIs on
// loopback. The app keeps its own server address and reaches this program as its HTTP proxy
// (http_proxy=http://127.0.0.1:PORT).
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using TalnoVo.Smart.Core;

namespace Backend
{
    public static class Server
    {
        /// <summary>The release of this server, sent with every answer.</summary>
        public const string PublicationRelease = "stand-in 1.0";

        public static int Main(string[] args)
        {
            Build(args).Run();
            return 0;
        }

        /// <summary>The server; args as for any ASP.NET Core program, e.g. --urls http://127.0.0.1:5077.</summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var folder = AppContext.BaseDirectory;
            app.MapPost("{**prefix}", async context =>
            {
                var path = context.Request.Path.Value ?? string.Empty;
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                var catalogue = JsonConvert.DeserializeObject<MobileAppStartupDataResult>(File.ReadAllText(Path.Combine(folder, "catalogue.json")));
                IMobileAppResult answer;
                if (path.EndsWith("/api/getstartupdata", StringComparison.OrdinalIgnoreCase))
                {
                    answer = catalogue;
                }
                else if (path.EndsWith("/api/getcalculationresult", StringComparison.OrdinalIgnoreCase))
                {
                    answer = new Calculation(catalogue, Path.Combine(folder, "outbox")).Calculate(JsonConvert.DeserializeObject<MobileAppCalculationRequest>(body));
                }
                else
                {
                    context.Response.StatusCode = StatusCodes.Status404NotFound;
                    return;
                }

                answer.ResultInfo = answer.ResultInfo ?? new MobileAppCalcResultInfo();
                answer.ResultInfo.PublicationRelease = PublicationRelease;
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
            });
            return app;
        }
    }
}
