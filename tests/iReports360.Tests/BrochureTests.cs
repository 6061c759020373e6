/*
 * Tests the brochure menu items on a fresh phone and server, logged in as the seeded agent sara.
 * Item "8" should store a row for each brochure the server lists and download each file into the
 * ProductsMterials folder of Documents. Item "81" should list the stored rows and open the tapped
 * file. PdfViewer should read dd.pdf from that folder.
 */
using System;
using System.IO;
using System.Linq;
using Headless;
using iReports360.Data;
using iReports360.Views.Documents;
using Syncfusion.SfPdfViewer.XForms;
using Xunit;

namespace iReports360.Tests
{
    public class BrochureTests : PhoneTest
    {
        string Materials => Path.Combine(Documents, "ProductsMterials");

        [Fact]
        public void Download_Brochures_stores_and_downloads_each_file_and_refuses_a_name_leaving_the_folder()
        {
            LogIn();
            // MatURL climbs out of the materials folder. The row should still be stored, but no
            // file should be written outside the folder.
            Sara.Brochures.Add(new Server.Brochure { Product = "Amoxal 500mg", ProductID = 703, MatURL = "../x.pdf" });
            var console = new StringWriter();
            var standardOut = Console.Out;
            // The refusal is reported on standard output rather than as a toast, so output is
            // captured. The finally block restores it even if Menu throws.
            Console.SetOut(console);
            try
            {
                Menu("8");
            }
            finally
            {
                Console.SetOut(standardOut);
            }

            var stored = Db.Table<ProductsMaterial>().OrderBy(m => m.Id).ToList();
            // Rows are compared in Id order: the two seeded brochures first, then the one added
            // above.
            Assert.Equal(new[] { "cardiolin.pdf", "gastrofix.pdf", "../x.pdf" }, stored.Select(m => m.MatURL));
            foreach (var name in new[] { "cardiolin.pdf", "gastrofix.pdf" })
            {
                // Each download must match byte for byte the file the server serves from the
                // Brochures folder next to the binaries.
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Brochures", name)), File.ReadAllBytes(Path.Combine(Materials, name)));
            }
            Assert.Contains("ERROR: invalid file name ../x.pdf", console.ToString());
            Assert.False(File.Exists(Path.Combine(Documents, "x.pdf")));
            Assert.Contains("All materials downloaded successfully.", Phone.Toasts);
        }

        [Fact]
        public void Download_Brochures_waits_for_the_downloads_and_reports_one_that_fails()
        {
            LogIn();
            // Inserting at index 1 puts amoxal.pdf between the two seeded brochures. The server
            // has no such file and answers 404 for it.
            Sara.Brochures.Insert(1, new Server.Brochure { Product = "Amoxal 500mg", ProductID = 703, MatURL = "amoxal.pdf" });

            Menu("8");

            Assert.True(File.Exists(Path.Combine(Materials, "cardiolin.pdf")));
            Assert.Contains("Something Wrong please try again", Phone.Toasts);
            // A single failed download must suppress the success toast, while the file before it
            // is still downloaded.
            Assert.DoesNotContain("All materials downloaded successfully.", Phone.Toasts);
        }

        [Fact]
        public void Products_Brochures_lists_the_downloaded_files_and_opens_the_tapped_one_or_says_it_cannot()
        {
            LogIn();
            Directory.CreateDirectory(Materials);
            var file = Path.Combine(Materials, "cardiolin.pdf");
            File.WriteAllText(file, "%PDF-1.4");
            Db.Insert(new ProductsMaterial { Product = "Cardiolin 10mg", ProductID = 701, MatURL = "cardiolin.pdf", FileLocation = file });
            // No file is written for this row, so tapping it cannot open anything.
            Db.Insert(new ProductsMaterial { Product = "Gastrofix syrup", ProductID = 702, MatURL = "gastrofix.pdf", FileLocation = Path.Combine(Materials, "gastrofix.pdf") });

            Menu("81");

            Assert.IsType<ProductsMaterialV>(Phone.Shown);
            Phone.TapItem(List, List.DataSource.DisplayItems[0]);
            Assert.Equal(new[] { file }, Phone.OpenedFiles);
            Phone.TapItem(List, List.DataSource.DisplayItems[1]);
            // The second tap must add nothing to the opened files and only give the failure toast.
            Assert.Equal(new[] { file }, Phone.OpenedFiles);
            Assert.Contains("Something Wrong please try again", Phone.Toasts);
        }

        [Fact]
        public void PdfViewer_loads_the_stored_dd_pdf()
        {
            LogIn();
            Directory.CreateDirectory(Materials);
            File.WriteAllText(Path.Combine(Materials, "dd.pdf"), "%PDF-1.4 dd");
            PdfViewer page = null;

            // The page is built inside the main loop, so work its constructor starts finishes
            // before the viewer is inspected.
            Phone.Run(() => page = new PdfViewer());

            var viewer = Phone.Find<SfPdfViewer>(page);
            Assert.Equal("%PDF-1.4 dd", new StreamReader(viewer.InputFileStream).ReadToEnd());
        }
    }
}
