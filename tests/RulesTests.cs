/*
 * Checks Model and Common rules directly, without screen or backend: URL building in a REST
 * service, localized text filtering and conversion, and application state written to and read back
 * from its JSON file under a temporary HOME.
 */
using System.Collections.Generic;
using System.IO;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Converters;
using Renravan.FastSupport.Apps.Common.Service;
using Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Model.Backend;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// The rules the app rests on in Model and Common.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Subclass that exposes the protected GetParametrizedUrl; with Event as the type argument,
        /// the path is events.
        /// </summary>
        private class EventUrls : GenericRestServiceBase<Event>
        {
            public string Url(Dictionary<string, string> parameters) => GetParametrizedUrl(parameters);
        }

        [Fact]
        public void UrlJoinsParametersWithAmpersandsAndLeavesNoQueryWhenThereAreNone()
        {
            var urls = new EventUrls();
            // Pairs are joined in insertion order with '&'; a null value keeps its key with
            // nothing after '='.
            Assert.Equal("events?closed=false&hash=", urls.Url(new Dictionary<string, string> { { "closed", "false" }, { "hash", null } }));
            // No parameters gives the bare path without '?'.
            Assert.Equal("events", urls.Url(new Dictionary<string, string>()));
        }

        [Fact]
        public void LocalizedTextPicksTheLanguageIgnoringCaseOrKeepsAll()
        {
            var text = new LocalizedText { { "en", "Saw blade worn" }, { "de", "Sägeblatt verschlissen" } };
            // Matching ignores case and keeps only the matching entry.
            Assert.Equal("Sägeblatt verschlissen", Assert.Single(text.Localize("DE")).Value);
            // An unknown code returns text equal to the original, keeping all languages.
            Assert.True(text.Equals(text.Localize("fr")));
            var converter = new LocalizedTextToStringConverter();
            // Empty text converts to '-', while null converts to an empty string.
            Assert.Equal("-", converter.Convert(new LocalizedText(), null, null, null));
            Assert.Equal(string.Empty, converter.Convert(null, null, null, null));
            Assert.Equal("Saw blade worn", converter.Convert(text.Localize("en"), null, null, null));
        }

        [Fact]
        public void ApplicationStateIsWrittenAndReadBack()
        {
            var home = Path.Combine(Path.GetTempPath(), "fastsupport-state");
            // Wiped so the first loads find no file and fall back to defaults.
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", home);
            var service = new ApplicationStateServiceJson(new FileSystemServiceJson());
            // With no file yet, both the async and sync loads default to Integration.
            Assert.Equal(ApplicationEnvironment.Integration, service.LoadFromDiskAsync().Result.Environment);
            Assert.Equal(ApplicationEnvironment.Integration, service.LoadFromDisk().Environment);
            service.PersistToDiskAsync(new ApplicationState { Environment = ApplicationEnvironment.Production, EmailAddress = "a@b.c", ShowClosedEvents = true }).Wait();
            // A new service instance must read the values back, so they came from disk.
            var loaded = new ApplicationStateServiceJson(new FileSystemServiceJson()).LoadFromDiskAsync().Result;
            Assert.Equal(ApplicationEnvironment.Production, loaded.Environment);
            Assert.Equal("a@b.c", loaded.EmailAddress);
            Assert.True(loaded.ShowClosedEvents);
            var file = Path.Combine(home, "Documents", "FastSupport", "applicationState.json");
            File.Delete(file);
            // A directory at the file's path makes the next write fail.
            Directory.CreateDirectory(file);
            Assert.ThrowsAny<System.Exception>(() => service.PersistToDiskAsync(new ApplicationState()).Wait());
            // After the failed write, Current still holds the last saved state.
            Assert.Equal("a@b.c", service.Current.EmailAddress);
        }
    }
}
