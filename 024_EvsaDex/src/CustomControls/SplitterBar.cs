/*
 * Acts as a horizontal drag bar: mouse down sets a flag, mouse up clears it, and each mouse move
 * while the flag is set raises SpliterMoved so a listener can resize neighbouring controls.
 */
using System;
using System.Windows.Forms;

namespace EvsaDex.CustomControls
{
    public partial class SplitterBar : UserControl
    {
        private bool _mouseDown;
        public float? HeightPercentage { get; set; }
        public SplitterBar()
        {
            InitializeComponent();
            this.Height = 4;
            this.Cursor = Cursors.HSplit;
            this.BackColor = System.Drawing.Color.FromArgb(31,31,31);
        }
        private void SplitterBar_MouseDown(object sender, MouseEventArgs e)
        {
            _mouseDown = true;
        }
        private void SplitterBar_MouseUp(object sender, MouseEventArgs e)
        {
            _mouseDown = false;
        }
        private void SplitterBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown)
            {
                // The MouseEventArgs travels as plain EventArgs, so handlers must cast it to read
                // the pointer position.
                this.SpliterMoved?.Invoke(this, e);
            }
        }
        public event EventHandler SpliterMoved;
    }
}
