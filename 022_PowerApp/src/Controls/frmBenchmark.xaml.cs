/*
 * Keeps a list of imported HTML benchmark sessions and binds it to the window's items control, so
 * adding or removing an entry updates the display through the observable collection. The import
 * handler appends one session for each chosen file. The remove handler takes the session from the
 * clicked button's Tag.
 */
using PowerApp.Benchmark;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SelvaDex;
using static SelvaDex.UsbPDHelper;

namespace PowerApp.Controls
{
    /// <summary>
    /// Interaction logic for frmBenchmark.xaml
    /// </summary>
    public partial class frmBenchmark : Window
    {
        ObservableCollection<HTMLBenchmark> ListOfHTMLImports;

        public frmBenchmark()
        {
            InitializeComponent();
            // Set before any data arrives so the embedded chart behaves as a standalone graph from
            // the start.
            chrtStandalone.isStandaloneGraph = true;
            ListOfHTMLImports = new ObservableCollection<HTMLBenchmark>();
            // Binding the observable collection itself, not a copy, lets later Add and Remove
            // calls show up in the UI without rebinding.
            itemsControlHTMLImport.ItemsSource = ListOfHTMLImports;
            
        }

        private void btnImportHTML_Click(object sender, RoutedEventArgs e)
        {

            string path = "";

            var dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = dlg.FileName;
            }
            else
            {
                // A cancelled dialog leaves the list unchanged, so no session is built from an
                // empty path.
                return;
            }

            HTMLBenchmark newTestSession = new HTMLBenchmark(path);

            ListOfHTMLImports.Add(newTestSession);

        }

        private void RemoveHTMLFromBenchmark(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
            // The cast expects each remove button's Tag to hold the HTMLBenchmark it belongs to,
            // and it throws if the Tag holds something else.
            HTMLBenchmark tag = (HTMLBenchmark)btn.Tag;
            ListOfHTMLImports.Remove(tag);
        }
    }
}
