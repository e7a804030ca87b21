/*
 * A TreeView that swallows left-button double-click messages, so the base TreeView never receives
 * them and its default double-click handling does not run.
 */
using System;
using System.Windows.Forms;
using AppFramworkComponents;

namespace AppFramworkComponents.ControlObjects
{
    public class CustTreeView : TreeView
    {
        protected override void OnDoubleClick(EventArgs e)
        {
          

            base.OnDoubleClick(e);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {

            if (m.Msg == 0x203) //WM_LBUTTONDBLCLK
            {
                m.Result = IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);


        }
    }
}
