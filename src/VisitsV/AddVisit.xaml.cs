/*
 * Records a new visit on a Xamarin.Forms page and saves it, with any products staged for it, to
 * the local SQLite file iReports360.db3. The constructor empties the VisitsProductsTMP staging
 * table. Focus handlers open popups for contacts, visit types, doubles and products, each sharing
 * the page's VisitsVM as binding context. ImageButton_Clicked adds one product row to the staging
 * table and refreshes listView2. SfButton_Clicked validates the form, inserts a Visits row under a
 * random ID, copies every staged row into VisitsProducts with that ID and empties the staging
 * table again.
 */
using iReports360.Controls;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVisit : ContentPage
    {
        public ObservableCollection<object> Typ { get; set; }

        public AddVisit()
        {
            InitializeComponent();
            BindingContext = new VisitsVM();
            VisitDate.Text = DateTime.Now.ToString();
           
                // Index 0 is "Individual" and index 1 is "Double"; the handlers below treat
                // SelectedIndex 1 as the double case.
                List<string> callTypes = new List<string>
                 {
                     "Individual", "Double",
                 };
            CallType.ItemsSource = callTypes;
            var connection = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);
            // Drops staged products left over from an earlier page that was never saved, so the
            // product list starts empty for this visit.
            connection.DeleteAll<Sqlite.VisitsProductsTMP>();
            connection.Close();
            if (Device.RuntimePlatform == "iOS")
            {
                listView2.ForceUpdateItemSize(2);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                listView2.RefreshListViewItem(2, 2, false);
            }

        }

        private void ContactNameEntry_Focused(object sender, FocusEventArgs e)
        {
            PopupNavigation.PushAsync(new ContactsView { BindingContext = this.BindingContext });
        }

        private void VisitTypeEntryID_Focused(object sender, FocusEventArgs e)
        {
            PopupNavigation.PushAsync(new VistTypesView { BindingContext = this.BindingContext });
        }

        private void CallType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Choosing "Double" shows the double picker and pulls the comment border up 15 units
            // to close the gap; any other choice restores it.
            if (CallType.SelectedIndex == 1)
            {
                DoubleBor.IsVisible = true;
                CommentEntryBOr.Margin = new Thickness(0, -15, 0, 0);
            }
            else
            {
                DoubleBor.IsVisible = false;
                CommentEntryBOr.Margin = new Thickness(0, 0, 0, 0);

            }

        }

        private void DoubleEntry_Focused(object sender, FocusEventArgs e)
        {
            PopupNavigation.PushAsync(new DoublesView { BindingContext = this.BindingContext });
        }

        private void SfButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(VisitTypeEntry.Text))
                {
                    Portable.ShowToast.ShowAsError("Visit type is required ");
                }
                else if (string.IsNullOrEmpty(ContactNameEntry.Text) & VisitTypeEntryID.Text == "0")
                {
                    Portable.ShowToast.ShowAsError("Contact name is required ");
                }
                else if (CallType.SelectedIndex < 0)
                {
                    Portable.ShowToast.ShowAsError("AM/PM is required ");
                }
                else if (CallType.SelectedIndex == 1 & string.IsNullOrEmpty(DoubleEntry.Text))
                {
                    Portable.ShowToast.ShowAsError("Double name is required ");
                }
                else if (string.IsNullOrEmpty(CommentEntry.Text))
                {
                    Portable.ShowToast.ShowAsError("Commment is required ");
                }
                else
                {
                    // Maps the picker to stored codes: "Double" (index 1) gives callType 2 and the
                    // parsed double ID, anything else gives callType 1 with doubleID 0.
                    int callType = 0;
                    int doubleID = 0;
                    if (CallType.SelectedIndex == 1)
                    {
                        callType = 2;
                        doubleID = int.Parse(DoubleIDEntry.Text);
                    }
                    else
                    {
                        callType = 1;
                    }
                    // Random.Next excludes its upper bound, so IDs fall between 1,000,000 and
                    // 99,999,999; the same value links the visit to its product rows below.
                    int ID = new Random().Next(1000000, 100000000);
                    var connection = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);
                    Sqlite.Visits visit = new Sqlite.Visits();
                    // Parses back the text set in the constructor from DateTime.Now.ToString(),
                    // using the same current culture.
                    visit.VisitDate = Convert.ToDateTime(VisitDate.Text.ToString());
                    visit.Id = ID;
                    visit.ContactID = int.Parse(ContactNameEntryID.Text);
                    visit.Comment = CommentEntry.Text;
                    // For a nonzero visit type the stored ContactName is the visit type text;
                    // VisitTypeEntry_PropertyChanged has already set ContactNameEntryID to "0" in
                    // that case.
                    if (int.Parse(VisitTypeEntryID.Text) != 0)
                    {
                        visit.ContactName = VisitTypeEntry.Text;
                    }
                    else
                    {
                        visit.ContactName = ContactNameEntry.Text;

                    }
                    visit.VisitType = int.Parse(VisitTypeEntryID.Text);
                    visit.AMPM = AMPM.Text;
                    visit.CallType = callType;
                    visit.DoubleID = doubleID;
                    connection.Insert(visit);


                    //VISIT PRODUCTS
                    Sqlite.VisitsProducts VisitDosage = new Sqlite.VisitsProducts();

                    // One VisitsProducts object is reused: each pass overwrites its fields with a
                    // staged row and inserts it again, stamped with the new visit ID rather than
                    // the staged VisitId.
                    foreach (var item in connection.Table<Sqlite.VisitsProductsTMP>())
                    {
                        VisitDosage.VisitId = ID;
                        VisitDosage.Samples = item.Samples;
                        VisitDosage.ProductID = item.ProductID;
                        VisitDosage.Product = item.Product;
                        VisitDosage.Rosheta = item.Rosheta;
                        VisitDosage.Visibility = item.Visibility;
                        connection.Insert(VisitDosage);


                    }
                    // Emptying the staging table after the copy keeps these products from carrying
                    // over into the next visit.
                    connection.DeleteAll<Sqlite.VisitsProductsTMP>();
                    connection.Close();
                    Portable.ShowToast.ShowAsInfo("Visit Saved Successfully");
                    Navigation.PushAsync(new AllVisitsV());
                }

            }
            catch (Exception)
            {

                // Any exception, such as a failed int.Parse or database error, lands here; rows
                // already inserted before the failure are not removed.
                Portable.ShowToast.ShowAsError("Visit Not Saved");
            }

        }

        private void VisitTypeEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A nonzero visit type hides the contact and product sections and forces the contact
            // ID to "0", so the save handler's int.Parse still succeeds.
            if (VisitTypeEntryID.Text != "0")
            {
                ContactNameEntryBOr.IsVisible = false;
                ContactNameEntryID.Text = "0";
                ProductsGrid.IsVisible = false;
                listView2.IsVisible = false;
                ProductsLBL.IsVisible = false;
            }
            else
            {
                ContactNameEntryBOr.IsVisible = true;
                ProductsGrid.IsVisible = true;
                listView2.IsVisible = true;
                ProductsLBL.IsVisible = true;
            }
        }

        private void ProductEntryBor_Focused(object sender, FocusEventArgs e)
        {
            PopupNavigation.PushAsync(new ProductsView { BindingContext = this.BindingContext });
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ProductID.Text))
            {
                Portable.ShowToast.ShowAsError("Product is required ");
            }
            else
            {
                try
                {
                    //DATA BASE 
                    var connection = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);
                    Sqlite.VisitsProductsTMP Dosage = new Sqlite.VisitsProductsTMP();
                    // The product ID fills Id and VisitId as well; VisitId here is not read when
                    // the rows are copied on save.
                    Dosage.ProductID = int.Parse(ProductID.Text);
                    Dosage.Id = int.Parse(ProductID.Text);
                    Dosage.VisitId = int.Parse(ProductID.Text);
                    Dosage.Product = ProductEntry.Text;
                    Dosage.Samples = int.Parse(SamplesEntry.Text);
                    connection.Insert(Dosage);

                    // Reloads the whole staging table, so listView2 shows every product staged so
                    // far, not only the new one.
                    var table = connection.Table<Sqlite.VisitsProductsTMP>().ToList();
                    connection.Close();
                    listView2.ItemsSource = table;

                    // Clears the inputs for the next product, with samples reset to "0"; the stack
                    // grows 45 units per added product to fit the longer list.
                    ProductEntry.Text = null;
                    SamplesEntry.Text = "0";
                    ProductID.Text = null;
                    ProductStack.HeightRequest = ProductStack.HeightRequest + 45;
                }
                catch (Exception)
                {
                    Portable.ShowToast.ShowAsError("Product Not Added");
                }
            }

        }
    }
}
