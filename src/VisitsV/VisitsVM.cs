/*
 * Keeps each picked value of a visit as text. It raises PropertyChanged for a property only when
 * that value really changes, so views bound to it refresh when a popup writes a new pick. IDs and
 * names are separate properties, so a picker sets both.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace iReports360.Views.VisitsV
{
    // The visit being entered, shared by AddVisit (or CheckIN) and the popups that pick its values.
    public class VisitsVM : INotifyPropertyChanged
    {
        string visitTypeID;
        string visitType;
        string contactID;
        string contactName;
        string doubleID;
        string doubleName;
        string product;
        string productID;

        public event PropertyChangedEventHandler PropertyChanged;

        public string VisitTypeID
        {
            get => visitTypeID;
            set => Set(ref visitTypeID, value);
        }

        public string VisitType
        {
            get => visitType;
            set => Set(ref visitType, value);
        }

        public string ContactID
        {
            get => contactID;
            set => Set(ref contactID, value);
        }

        public string ContactName
        {
            get => contactName;
            set => Set(ref contactName, value);
        }

        public string DoubleID
        {
            get => doubleID;
            set => Set(ref doubleID, value);
        }

        public string DoubleName
        {
            get => doubleName;
            set => Set(ref doubleName, value);
        }

        public string Product
        {
            get => product;
            set => Set(ref product, value);
        }

        public string ProductID
        {
            get => productID;
            set => Set(ref productID, value);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. For example, setting ContactName
        /// to "A" raises PropertyChanged with "ContactName"; setting "A" again raises nothing, so a
        /// two-way binding writing back its own value does not loop.
        /// </summary>
        void Set(ref string field, string value, [CallerMemberName] string propertyName = null)
        {
            // Strings compare by value: null to null is no change, but null to empty is a change.
            if (field != value)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
