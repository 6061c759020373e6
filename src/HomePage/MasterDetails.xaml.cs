/*
 * Builds a page bound to a new MasterViewModel, then fills its Company and Realname text from
 * values read through DBRepository when the page is constructed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetails : ContentPage
    {
        public MasterDetails()
        {
            // Must run first, because it creates the Company and Realname elements that are
            // assigned below.
            InitializeComponent();
            BindingContext = new MasterViewModel();

            iReports360.Portable.Data.DBRepository _Store = new iReports360.Portable.Data.DBRepository();
            string username = _Store.GetUsername();
            string company = _Store.GetLocalCompany();
            Company.Text = company;
            Realname.Text = username;

        }
        private void hamburgerButton_Clicked(object sender, EventArgs e)
        {
        }
    }
}
