// The device stand-in (stubs/Device): plays the phone. It launches the app's main launcher
// activity, shows the screen as text and reads commands from standard input. Settings:
// DEVICE_DATA (the app's folder), DEVICE_FRESH=1 (a fresh install), DEVICE_LOCALE (e.g. de_DE),
// DEVICE_IDIOM (Phone or Tablet), DEVICE_PACKAGES (extra installed apps, package=scheme,...),
// DEVICE_NETWORK=off, FASTSUPPORT_SERVER (the backend the phone's HTTP goes to).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string value && value != "" ? value : fallback;
            var packages = Setting("DEVICE_PACKAGES", "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            var screen = new Screen(
                Setting("DEVICE_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fastsupport-device")),
                Setting("DEVICE_FRESH", "") == "1",
                Setting("DEVICE_LOCALE", "en_US"),
                Enum.Parse<TargetIdiom>(Setting("DEVICE_IDIOM", "Phone")),
                packages,
                Setting("DEVICE_NETWORK", "on") != "off");
            var shown = screen.Render();
            Console.WriteLine(shown);
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (true)
            {
                if (commands.TryTake(out var command, 50))
                {
                    if (command.Trim() == "quit")
                        break;
                    Console.WriteLine("> " + command);
                    Console.WriteLine(screen.Do(command));
                    shown = screen.Render();
                }
                else if (commands.IsCompleted)
                    break;
                // What the app shows once its background work is done is shown without asking.
                if (!screen.Phone.MainThread.RunOne(TimeSpan.FromMilliseconds(10)) && screen.Render() is var now && now != shown)
                    Console.WriteLine("(the screen changed)" + Environment.NewLine + (shown = now));
            }
        }
    }
}
