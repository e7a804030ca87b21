/*
 * Ties a toolbar combo box, a menu item and a context menu to the Main form. Picking a different
 * family in the combo box clears both menus and briefly shows a progress window centered on the
 * form. The constructor names the combo box, and the change handler switches on that name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RunScript
{
    class CommandLoader
    {
        private ToolStripComboBox m_cmb;
        private ToolStripMenuItem m_mm;
        private Main m_me;
        private ContextMenuStrip m_cm;
        /// <summary>
        /// Name of the last family picked; it starts empty, so the first selection always counts as
        /// a change.
        /// </summary>
        private string strCurrentFamily = "";

        public CommandLoader(Main me, ToolStripComboBox cmb, ToolStripMenuItem mm, ContextMenuStrip cm)
        {
            //setup the stuff
            m_me = me;
            m_cmb = cmb;
            m_mm = mm;
            m_cm = cm;

            //setup the other stuff
            m_cmb.Name = "cmbInstrument";
            m_cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmb.FlatStyle = FlatStyle.Standard;
            m_cmb.Width = 50;
            // The handler switches on the sender's Name, so it reacts only while the name set
            // above stays cmbInstrument.
            m_cmb.SelectedIndexChanged +=
                new EventHandler(m_cmb_SelectedIndexChanged);

        }

        public void LoadFamily()
        {
        }

        void m_cmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            ToolStripComboBox cmb = (ToolStripComboBox)sender;
            int index;
            string strTheme;



            switch (cmb.Name)
            {
                case "cmbInstrument":

                    //setup
                    index = cmb.SelectedIndex;
                    strTheme = cmb.Items[cmb.SelectedIndex].ToString();

                    //check if family is already in the list
                    if (strCurrentFamily != strTheme)
                    {
                        // Reselecting the current family does nothing; only a new name clears the
                        // menus.
                        strCurrentFamily = strTheme;
                        //clear the family menu
                        m_mm.DropDownItems.Clear();
                        
                        // clear the popup menu
                        m_cm.Items.Clear();

                        // show progress bar
                        ProgressBar Progress = new ProgressBar();
                        // Centers the window horizontally and puts its top at the form's middle. A
                        // form at X 100 and 800 wide, with a window 300 wide, gives X = 100 + 400
                        // - 150 = 350.
                        Progress.Location = new Point(m_me.Location.X + (m_me.Width / 2) - (Progress.Width / 2)
                            , m_me.Location.Y + (m_me.Height / 2));
                        Progress.LoadBar.Value = 0;
                        Progress.TopMost = true;
                        Progress.Text = "Loading " + strTheme + " Family Command...";
                        // Shown with the form as owner; DoEvents then lets it paint once before it
                        // is disposed right away.
                        Progress.Show(m_me);

                        // let it do the task: before we close it
                        Application.DoEvents();

                        // close it
                        Progress.Dispose();

                    }


                    break;
            }
        }

        /// <summary>
        /// Tag is cast straight to string, so it must hold a string or null.
        /// </summary>
        private void mm_Click(object obj, EventArgs e)
        {
            ToolStripMenuItem mm = (ToolStripMenuItem)obj;
            string strFamily = (string)mm.Tag;

            int intCount = mm.DropDownItems.Count;



            if (intCount == 0)
            {
            }
        }
        private void mm_UserDefined_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mm = (ToolStripMenuItem)sender;
            string strFamily = (string)mm.Tag;

            int intCount = mm.DropDownItems.Count;


            if (intCount == 0)
            {
            }
        }

    }
}
