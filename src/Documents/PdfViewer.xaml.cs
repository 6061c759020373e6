/*
 * Reads a PDF named "dd.pdf" from the "ProductsMterials" folder under the app's documents
 * directory and shows it in the page's PDF viewer control as soon as the page is built.
 */
using System;
using System.IO;
using System.Reflection;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : ContentPage
    {
        public PdfViewer()
        {
            InitializeComponent();
            // This is the same folder that the materials download in MasterViewModel writes files
            // into.
            var path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ProductsMterials"), "dd.pdf");
            Stream fileStream = new MemoryStream(File.ReadAllBytes(path));
            pdfViewerControl.LoadDocument(fileStream);

        }
    }
}
