using System.Collections.ObjectModel;
using iReports360.Sqlite;
using Xamarin.Forms;

namespace iReports360.Views.VisitsV
{
    // The pending visits in the order AllVisitsV lists them, so that a swiped row's index finds its visit.
    public class ListViewSwipingViewModel
    {
        public ListViewSwipingViewModel()
        {
            InboxInfo = new ObservableCollection<Visits>(DependencyService.Get<ISQLite>().GetConnection().Table<Visits>().OrderBy(v => v.Id));
        }

        public ObservableCollection<Visits> InboxInfo { get; set; }
    }
}
