using System.Drawing;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>Small window with one progress bar, shown while something loads.</summary>
    public class ProgressBar : Form
    {
        public System.Windows.Forms.ProgressBar LoadBar;

        public ProgressBar()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 40);
            LoadBar = new System.Windows.Forms.ProgressBar { Location = new Point(10, 10), Size = new Size(280, 20), Minimum = 0, Maximum = 100 };
            Controls.Add(LoadBar);
        }
    }
}
