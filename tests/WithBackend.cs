using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ModernHttpClient;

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
            NativeMessageHandler.Server = null;
            StopBackend();
        }

        protected void StopBackend() => Task.Run(() => _Backend.StopAsync()).Wait();

        protected JsonObject Event(int id)
        {
            lock (Store)
                return Store.Data["events"].AsArray().Select(e => e.AsObject()).Single(e => (int)e["eventId"] == id);
        }

        protected bool Closed(int id) => (bool)Event(id)["closed"];
    }
}
