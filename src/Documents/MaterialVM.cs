/*
 * Holds the contact whose documents are shown, with its ID as text.
 */
namespace iReports360.Views.Documents
{
    public class MaterialVM
    {
        public string ContactName { get; set; }
        public string ContactID { get; set; }
    }
}
