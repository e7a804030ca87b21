/*
 * Lets the user enter a report file name and shows the folder it will go to. OK stores the text
 * box value in FileName and sets DialogResult true. Cancel clears FileName and sets it false.
 * Change folder opens a Windows Forms folder browser. If the user confirms, it replaces ReportPath
 * and refreshes the label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PowerApp.Controls
{
    /// <summary>
    /// Interaction logic for SaveReportDialog.xaml
    /// </summary>
    public partial class SaveReportDialog : Window
    {
        public string ReportPath { get; set; }
        public string FileName { get; set; }
        public SaveReportDialog(string ReportPath)
        {
            InitializeComponent();
            this.ReportPath = ReportPath;
            txtReportPath.Text = "(The file will be saved to the " + this.ReportPath + " directory)";
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            FileName = txtboxFileName.Text;
            DialogResult = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            FileName = "";
            DialogResult = false;
        }
        private void btnChangeFolder_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen folder gets a trailing backslash, so C:\Reports becomes C:\Reports\.
                // The constructor keeps its argument exactly as given.
                this.ReportPath = dlg.SelectedPath + @"\";
                txtReportPath.Text = "(The file will be saved to the " + this.ReportPath + " directory)";
            }
        }
    }
}
