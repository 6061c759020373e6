using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace iReports360.Helper
{
    // Tapping a row of the list closes the row that is swiped open.
    public class Behavior : Behavior<SfListView>
    {
        protected override void OnAttachedTo(SfListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemTapped += (sender, e) => bindable.ResetSwipe();
        }
    }
}
