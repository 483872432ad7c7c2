// Plays the device: starts MainActivity as Android would, then types each URL into the page and taps Save.
using System;
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace videophotodownloader.Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var alerts = new BlockingCollection<string>();
            Page.AlertShown += (title, message, cancel) => alerts.Add($"[{title}] {message}");

            new Droid.MainActivity().PerformCreate(null);
            var page = ((MainPage)Application.Current.MainPage).GetDownloadPage();
            var info = page.FindByName<Label>("InfoLabel");
            Console.WriteLine($"{page.Title}: {info.Text}");

            foreach (string url in args)
            {
                page.FindByName<Entry>("EntryField").Text = url;
                page.FindByName<Button>("SaveButton").SendClicked();
                Console.WriteLine(alerts.TryTake(out string alert, TimeSpan.FromMinutes(1)) ? alert : "(no alert within a minute)");
                Console.WriteLine(info.Text);
            }
        }
    }
}
