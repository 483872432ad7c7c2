/*
 * Takes an Instagram page URL from the entry field, finds the page's og:video or og:image meta tag
 * for the media address, downloads it while updating the progress bar, and writes it into a
 * SavedMedia folder under public Pictures storage. The click handler starts the lookup, and the
 * lookup hands its result to the download handler, which saves the bytes as an image or a video.
 * GetMediaURL sets the shared mediaType field and StartDownloadHandler reads it afterwards, so the
 * lookup must finish first. Both the success and the failure paths restore the entry field and the
 * button and hide the bar.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Java.IO;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Net.Http;
using Android.OS;
using Android.Content;


namespace videophotodownloader
{
    public partial class DownloadPage : ContentPage
    {

        /// <summary>
        /// Set by GetMediaURL to "video" or "image"; any value other than "image" makes
        /// StartDownloadHandler save a video.
        /// </summary>
        public String mediaType;

        /// <summary>
        /// Progress snapshot passed through IProgress; PercentComplete is a 0–1 fraction, e.g. 5000
        /// of 20000 bytes gives 0.25, which matches the ProgressBar range.
        /// </summary>
        public class DownloadBytesProgress
        {
            public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
            {
                this.Filename = fileName;
                this.BytesReceived = bytesReceived;
                this.TotalBytes = totalBytes;
            }

            public int TotalBytes { get; private set; }

            public int BytesReceived { get; private set; }

            public float PercentComplete => (float)BytesReceived / TotalBytes;

            public string Filename { get; private set; }

            public bool IsFinished => BytesReceived == TotalBytes;
        }


        public DownloadPage()
        {
            InitializeComponent();
            DownloadProgressBar.Progress = 0.00;
        }

        /// <summary>
        /// async void, so SaveButtonClicked returns before the lookup finishes; an empty result
        /// means the fetch failed or no meta tag matched, and the form is reset with an alert.
        /// </summary>
        public async void RetrieveAndDownloadMedia(String page_url)
        {
            string media_url = await GetMediaURL(page_url);
            if(media_url != string.Empty)
            {
                StartDownloadHandler(media_url);
            }
            else
            {
                InfoLabel.Text = "Paste Instagram Video or Photo URL";
                DownloadProgressBar.IsVisible = false;
                EntryField.IsVisible = true;
                SaveButton.IsVisible = true;
                await DisplayAlert("Error", "There was an error saving your Video/Photo. Please check your URL and Try Again.", "OK");
            }
        }

        /// <summary>
        /// Fetches the page HTML, picks the og:video pattern if "og:video" appears anywhere and the
        /// og:image pattern otherwise, and lazily captures the content attribute up to the next
        /// quote. Returns empty when URI parsing, the request or the match fails.
        /// </summary>
        public async Task<string> GetMediaURL(String page_url)
        {
            String media_url_regex = "<meta property=\"og:video\" content=\"(.*?)\" />";
            String media_image_regex = "<meta property=\"og:image\" content=\"(.*?)\" />";
            String httpResponse = string.Empty;
            String matchRegex;
            String media_url = string.Empty;

            try
            {
                httpResponse = await new HttpClient().GetStringAsync(new Uri(page_url));
                System.Console.WriteLine("webpage");
                System.Console.WriteLine(httpResponse);
            }
            catch (System.Exception e)
            {
                return string.Empty;
            } 
            

            // mediaType is set before matching, so it changes even when the match below fails.
            if(httpResponse.Contains("og:video"))
            {
                matchRegex = media_url_regex;
                mediaType = "video";
            }
            else
            {
                matchRegex = media_image_regex;
                mediaType = "image";
            }



            Match m = Regex.Match(httpResponse, matchRegex);
            System.Console.WriteLine(m.Success);
            System.Console.WriteLine(m.Groups[1].Value);
            if (m.Success)
            {
                media_url = m.Groups[1].Value;
            }


            System.Console.WriteLine(media_url);
            return media_url;
        }

        /// <summary>
        /// Streams the URL in reads of at most 10000 bytes and reports the cumulative count against
        /// Content-Length, then returns bytes from a separate DownloadDataTaskAsync request. A
        /// missing Content-Length makes int.Parse throw, and the exception is rethrown.
        /// </summary>
        public static async Task<byte[]> CreateDownloadTask(string urlToDownload, IProgress<DownloadBytesProgress> progessReporter)
        {
            try
            {
                var webClient = new WebClient();

              
                const int bytesToRead = 10000;

                using (var stream = await webClient.OpenReadTaskAsync(urlToDownload))
                {

                    var buffer = new byte[bytesToRead];
                    var totalBytesRead = 0;
                    int readBytes;

                    while ((readBytes = await stream.ReadAsync(buffer, 0, bytesToRead)) > 0)
                    {
                        totalBytesRead += readBytes;
                        // A 25000-byte response read in full chunks reports 10000, 20000 and
                        // 25000, giving 0.4, 0.8 and 1.0.
                        progessReporter.Report(new DownloadBytesProgress(urlToDownload, totalBytesRead, int.Parse(webClient.ResponseHeaders[HttpResponseHeader.ContentLength])));
                        // Yields so that queued progress callbacks on the UI context can run
                        // between reads.
                        await Task.Yield();
                    }
                }

                return await webClient.DownloadDataTaskAsync(urlToDownload);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private async void StartDownloadHandler(string media_url)
        {
            try
            {
                // Progress<T> captures the UI synchronization context when it is created here, so
                // ProgressChanged runs where the bar can be updated.
                var progress = new Progress<DownloadBytesProgress>();
                progress.ProgressChanged += (s, args) =>
                {
                    UpdateProgressBar(args.PercentComplete);
                };
                byte[] fileBytes = await CreateDownloadTask(media_url, progress);
                if (mediaType == "image")
                {
                    SaveImage(fileBytes);
                }
                else
                {
                    SaveVideo(fileBytes);
                }
                
                InfoLabel.Text = "Paste Instagram Video or Photo URL";
                DownloadProgressBar.IsVisible = false;
                EntryField.IsVisible = true;
                SaveButton.IsVisible = true;
                await DisplayAlert("Success", "Your Video/Photo has been Succesfully Saved", "OK");
            }
            catch (System.Exception e)
            {
                // Any download or save failure ends here with the same reset as the success path,
                // plus an error alert.
                InfoLabel.Text = "Paste Instagram Video or Photo URL";
                DownloadProgressBar.IsVisible = false;
                EntryField.IsVisible = true;
                SaveButton.IsVisible = true;
                await DisplayAlert("Error", "There was an error saving your Video/Photo. Please check your URL and Try Again.", "OK");
            }
        }

        public void SaveButtonClicked(object sender, EventArgs e)
        {
            System.Console.WriteLine("clicked!");

            String MediaURL = EntryField.Text;
            // Only text that contains "instagram" proceeds; null or other text shows an alert and
            // leaves the form unchanged.
            if( MediaURL != null && MediaURL.Contains("instagram"))
            {
                InfoLabel.Text = "Saving ...";
                DownloadProgressBar.IsVisible = true;
                EntryField.IsVisible = false;
                SaveButton.IsVisible = false;
                // Returns at its first await; the form stays hidden until a later success or error
                // path restores it.
                this.RetrieveAndDownloadMedia(MediaURL);
            }
            else
            {
                //alert popup displayed
                DisplayAlert("Error", "Please enter a valid Instagram Video or Photo URL", "OK");
            }



        }


        public void UpdateProgressBar(float percentage)
        {
            DownloadProgressBar.Progress = percentage;
        }


        /// <summary>
        /// Writes to Pictures/SavedMedia under a GUID-based name so repeated saves get distinct
        /// files, then broadcasts a media-scanner request so gallery apps index the file. The .png
        /// extension is fixed whatever the downloaded format.
        /// </summary>
        public void SaveImage(byte[] fileContentBuffer)
        {
            var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
            var filePath = new Java.IO.File(sdCardPath, "SavedMedia");

            if (!filePath.Exists())
            {
                filePath.Mkdirs(); // Create new directory
            }
            var file = new Java.IO.File(filePath, $"image_{System.Guid.NewGuid()}.png");// Set the file name and extension here

            System.IO.File.WriteAllBytes(file.ToString(), fileContentBuffer);


            Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(file); //out is your output file
            mediaScanIntent.SetData(contentUri);
            Forms.Context.SendBroadcast(mediaScanIntent);


        }


        /// <summary>
        /// Same steps as SaveImage but with a video_ prefix and an .mp4 extension; videos also go
        /// to the SavedMedia folder under Pictures.
        /// </summary>
        public void SaveVideo(byte[] fileContentBuffer)
        {
            var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
            var filePath = new Java.IO.File(sdCardPath, "SavedMedia");

            if (!filePath.Exists())
            {
                filePath.Mkdirs(); // Create new directory
            }
            var file = new Java.IO.File(filePath, $"video_{System.Guid.NewGuid()}.mp4");// Set the file name

            System.IO.File.WriteAllBytes(file.ToString(), fileContentBuffer);

            Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(file); //out is your output file
            mediaScanIntent.SetData(contentUri);
            Forms.Context.SendBroadcast(mediaScanIntent);

        }
    }
}
