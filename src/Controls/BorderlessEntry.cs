using Xamarin.Forms;

namespace iReports360.Controls
{
    // A phone renderer draws it without a border.
    public class BorderlessEntry : Entry
    {
    }
}
