using Xamarin.Forms;

namespace videophotodownloader
{
    public partial class MainPage : TabbedPage
    {
        DownloadPage downloadPage;
        public MainPage()
        {
            InitializeComponent();
        }

        public DownloadPage GetDownloadPage()
        {
            return downloadPage;
        }
    }


}
