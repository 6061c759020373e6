/*
 * A popup page that shows only the text "Loading...".
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace iReports360.Portable.Loading
{
    public class LoadingG : PopupPage
    {
        public LoadingG()
        {
            Content = new Label { Text = "Loading..." };
        }
    }
}
