using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Backend;
using Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ModernHttpClient;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// Starts the backend stand-in on a free loopback port for each test and points the phone's
    /// HTTP at it.
    /// </summary>
    public abstract class WithBackend : IDisposable
    {
        protected static readonly string Folder = Path.Combine(Path.GetTempPath(), "fastsupport-tests");
        private readonly WebApplication _Backend;

        public Store Store { get; }

        protected WithBackend()
        {
            _Backend = Server.Create("http://127.0.0.1:0");
            _Backend.StartAsync().Wait();
            Store = _Backend.Services.GetRequiredService<Store>();
            NativeMessageHandler.Server = _Backend.Urls.First();
        }

        public void Dispose()
        {
            Android.Phone.Current?.MainThread.RunUntilQuiet(500);
            NativeMessageHandler.Server = null;
            StopBackend();
        }

        protected void StopBackend() => Task.Run(() => _Backend.StopAsync()).Wait();

        /// <summary>
        /// A fresh install signed in as anna@example.com, on the events list; the package, if
        /// given, is the service-board app.
        /// </summary>
        protected static Screen SignedIn(string package = null)
        {
            var screen = new Screen(Folder, true, packages: package == null ? null : new Dictionary<string, string> { { package, "tapio-serviceboard" } });
            Assert.True(screen.WaitFor("(StartupPage)"));
            screen.Do("tap Login");
            screen.Do("type anna@example.com");
            Assert.True(screen.WaitFor("# 0250000001"), screen.Render());
            return screen;
        }

        protected JsonObject Event(int id)
        {
            lock (Store)
                return Store.Data["events"].AsArray().Select(e => e.AsObject()).Single(e => (int)e["eventId"] == id);
        }

        protected bool Closed(int id) => (bool)Event(id)["closed"];
    }
}
