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
            var db = DependencyService.Get<ISQLite>().GetConnection();
            InboxInfo = new ObservableCollection<Visits>(db.Table<Visits>().OrderBy(v => v.Id));
            // The list is a snapshot. Visits added or removed later appear only in a new instance.
            db.Close();
        }

        public ObservableCollection<Visits> InboxInfo { get; set; }
    }
}
