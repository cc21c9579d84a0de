// Stand-in for modernhttpclient (no registry serves it): the phone's HTTP stack. When the setting
// FASTSUPPORT_SERVER (for example http://127.0.0.1:5000) is given, every request goes to that
// server instead, with its path and query kept; no product address is changed.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public static string Server { get; set; } = Environment.GetEnvironmentVariable("FASTSUPPORT_SERVER");

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(Server))
            {
                var server = new Uri(Server);
                request.RequestUri = new UriBuilder(request.RequestUri)
                {
                    Scheme = server.Scheme,
                    Host = server.Host,
                    Port = server.Port,
                }.Uri;
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
