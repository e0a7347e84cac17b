// Stand-in for the grain cooperative's mobile HTTP API (the Calnorex Dorvenia app's server),
// which can't be had here. It serves the routes the app calls (README names them) with the same
// JSON envelope and field names, from data.json, and does the real work: passwords and tokens,
// paging and filtering by company / harvest year / date, offer checks and prices, stored
// subscriptions and Cérétrace forms.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// Starts the server, from the command line or in-process from a test.
    /// </summary>
    public static class ApiServerHost
    {
        /// <summary>
        /// Builds and starts the server on <paramref name="url"/> (e.g. http://127.0.0.1:5080).
        /// The data comes from <paramref name="dataFile"/>, else data.json beside the assembly,
        /// else the copy embedded in it. The caller stops it (StopAsync / DisposeAsync).
        /// </summary>
        public static WebApplication Start(string url, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                ApplicationName = typeof(ApiServerHost).Assembly.GetName().Name
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(ApiState.Load(dataFile));
            var app = builder.Build();
            var state = app.Services.GetRequiredService<ApiState>();
            app.Use(async (ctx, next) =>
            {
                System.Threading.Interlocked.Increment(ref state.InFlight);
                try
                {
                    await next();
                }
                finally
                {
                    state.LastAnswer = DateTime.Now;
                    System.Threading.Interlocked.Decrement(ref state.InFlight);
                }
            });
            ApiRoutes.Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// The live state of a started server: tests use it to shorten token lifetimes, move the
        /// clock, or make the next PUT fail.
        /// </summary>
        public static ApiState StateOf(WebApplication app) => app.Services.GetRequiredService<ApiState>();
    }

    /// <summary>
    /// Command line: --urls http://127.0.0.1:5080 [--data path/data.json] [--tokenSeconds 30].
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var app = ApiServerHost.Start(Arg("--urls") ?? "http://127.0.0.1:5080", Arg("--data"));
            if (int.TryParse(Arg("--tokenSeconds"), out var seconds))
            {
                ApiServerHost.StateOf(app).TokenLifetime = TimeSpan.FromSeconds(seconds);
            }
            Console.WriteLine("ApiServer listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
