using Xamarin.Forms;

namespace videophotodownloader
{
    public class App : Application
    {
        /// <summary>
        /// MainPage is set in the constructor, so a root page exists before any lifecycle callback
        /// runs.
        /// </summary>
        public App()
        {
            // Here is how you instantiate your custom page from code!
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
