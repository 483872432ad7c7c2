/*
 * Runs the app against a small local web server and checks what the download page shows and saves.
 * The constructor serves fixed bytes on a free loopback port: pages with og:video and og:image
 * meta tags, a page with neither, a page whose image points elsewhere, and random video and image
 * bodies. It then points EXTERNAL_STORAGE at a fresh temporary folder, starts MainActivity and
 * takes its download page. Tests drive that page through Save and AssertFormIsBack. xUnit builds a
 * new instance for each test, and Dispose stops the server and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace videophotodownloader.Tests
{
    // Drives the app as the launcher does, against Instagram-like pages served on localhost.
    public class AppTests : IDisposable
    {
        const string SaveError = "Error: There was an error saving your Video/Photo. Please check your URL and Try Again.";
        const string Saved = "Success: Your Video/Photo has been Succesfully Saved";

        readonly string storage = Directory.CreateTempSubdirectory().FullName;
        readonly HttpListener server = new HttpListener();
        readonly string site;
        readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        readonly DownloadPage page;

        public AppTests()
        {
            // Port 0 makes the system pick a free loopback port. Stopping the probe releases that
            // port, so HttpListener can bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            site = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            server.Prefixes.Add(site);
            server.Start();
            string imageTag = $"<meta property=\"og:image\" content=\"{site}a.png\" />";
            served["/instagram/both"] = Encoding.UTF8.GetBytes($"<meta property=\"og:video\" content=\"{site}a.mp4\" />{imageTag}");
            served["/instagram/photo"] = Encoding.UTF8.GetBytes(imageTag);
            served["/instagram/none"] = Encoding.UTF8.GetBytes("<html></html>");
            // Points the image at port 1 on localhost, which this server does not serve, so the
            // page parses but the download of its image fails.
            served["/instagram/gone"] = Encoding.UTF8.GetBytes(imageTag.Replace(site, "http://localhost:1/"));
            // Random bodies of different sizes let the tests compare saved files byte for byte and
            // tell the video from the image.
            served["/a.mp4"] = RandomNumberGenerator.GetBytes(25000);
            served["/a.png"] = RandomNumberGenerator.GetBytes(12000);
            Task.Run(Serve);

            // The stub's GetExternalStoragePublicDirectory reads this variable, so saved media
            // land under the temporary folder. It must be set before MainActivity starts.
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", storage);
            new Droid.MainActivity().PerformCreate(null);
            page = ((MainPage)Application.Current.MainPage).GetDownloadPage();
        }

        async Task Serve()
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                // Answers with the served bytes for the request path, without blocking while the
                // body is flushed.
                context.Response.Close(served[context.Request.Url.AbsolutePath], false);
            }
        }

        T Find<T>(string name)
        {
            return page.FindByName<T>(name);
        }

        // Types the URL, taps Save and returns the alert that follows.
        string Save(string url)
        {
            var alert = new TaskCompletionSource<string>();
            // TrySetResult keeps the first alert and ignores any later one instead of throwing.
            Action<string, string, string> shown = (title, message, cancel) => alert.TrySetResult($"{title}: {message}");
            // AlertShown is static and shared by every instance, so the handler is removed again
            // once this save is done.
            Page.AlertShown += shown;
            Find<Entry>("EntryField").Text = url;
            Find<Button>("SaveButton").SendClicked();
            // The save may finish after SendClicked returns. Wait gives false after a minute
            // instead of throwing, which then yields "no alert".
            alert.Task.Wait(TimeSpan.FromMinutes(1));
            Page.AlertShown -= shown;
            return alert.Task.IsCompleted ? alert.Task.Result : "no alert";
        }

        void AssertFormIsBack()
        {
            Assert.Equal("Paste Instagram Video or Photo URL", Find<Label>("InfoLabel").Text);
            Assert.True(Find<Entry>("EntryField").IsVisible && Find<Button>("SaveButton").IsVisible);
            Assert.False(Find<ProgressBar>("DownloadProgressBar").IsVisible);
        }

        [Fact]
        public void StartsOnTheDownloadPageAndRefusesUrlsThatAreNotInstagrams()
        {
            Assert.Equal("Download", page.Title);
            AssertFormIsBack();
            // A null entry and a non-Instagram URL both get the validation message rather than the
            // save error.
            Assert.Equal("Error: Please enter a valid Instagram Video or Photo URL", Save(null));
            Assert.Equal("Error: Please enter a valid Instagram Video or Photo URL", Save("http://example.com/x"));
        }

        [Fact]
        public void SavesTheVideoOfAPageWithBothTagsAndThePhotoOfAPageWithOne()
        {
            Assert.Equal(Saved, Save(site + "instagram/both"));
            AssertFormIsBack();
            Assert.Equal(Saved, Save(site + "instagram/photo"));
            AssertFormIsBack();
            // Pictures is the stub's DirectoryPictures under the temporary storage. Assert.Single
            // proves each kind was saved once, so the page with both tags saved its video and no
            // photo.
            string saved = Path.Combine(storage, "Pictures", "SavedMedia");
            Assert.Equal(served["/a.mp4"], File.ReadAllBytes(Assert.Single(Directory.GetFiles(saved, "video_*.mp4"))));
            Assert.Equal(served["/a.png"], File.ReadAllBytes(Assert.Single(Directory.GetFiles(saved, "image_*.png"))));
        }

        [Fact]
        public void GivesBackTheFormAfterAUrlWithoutSchemeAPageWithoutMediaAndAFailedDownload()
        {
            // A URL with no scheme passes the Instagram check but gets the save error, and the
            // form must still come back.
            Assert.Equal(SaveError, Save("instagram.com/p/abc"));
            AssertFormIsBack();
            Assert.Equal(SaveError, Save(site + "instagram/none"));
            AssertFormIsBack();
            Assert.Equal(SaveError, Save(site + "instagram/gone"));
            AssertFormIsBack();
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(storage, true);
        }
    }
}
