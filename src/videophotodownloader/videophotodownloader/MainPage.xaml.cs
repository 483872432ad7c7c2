/*
 * Tab container whose constructor takes the first XAML-defined tab as the DownloadPage; the cast
 * throws if that tab is another type.
 */
using Xamarin.Forms;

namespace videophotodownloader
{
    public partial class MainPage : TabbedPage
    {
        DownloadPage downloadPage;
        public MainPage()
        {
            InitializeComponent();
            downloadPage = (DownloadPage)Children[0];
        }

        public DownloadPage GetDownloadPage()
        {
            return downloadPage;
        }
    }


}
