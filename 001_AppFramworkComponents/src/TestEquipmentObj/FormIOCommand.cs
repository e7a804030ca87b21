/*
 * Gives a console for the equipment named by EquipmentID. Each line confirmed with Enter is
 * logged, then sent either as a query, whose reply is also logged, or as a plain command. A
 * toolbar button opens a script window. On load and on resize, the log box is re-sized from the
 * form's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AppFramworkComponents.TestEquipmentObj
{
    public partial class FormIOCommand : Form
    {
        public static List<FormIOCommand> lCommandForm;
        #region --------Public Membervariables-----------
        public string EquipmentID = "";
        #endregion
        public FormIOCommand()
        {
            InitializeComponent();
        }

        private void txtCommand_KeyDown(object sender, KeyEventArgs e)
        {
            // An empty input box ignores every key, Enter included.
            if (txtCommand.Text == "")
                return;
            if (e.KeyCode == Keys.Return)
            {
                // Any text containing a question mark is a query that expects a reply. If Query
                // throws, only the Query line stays in the log.
                if (txtCommand.Text.Contains("?"))
                {
                    richTextBoxIOCommandLog.AppendText("Query: " + txtCommand.Text + "\n");
                    try
                    {
                        string sRet = Equipment.GetEquipment(EquipmentID).Query(txtCommand.Text);
                        richTextBoxIOCommandLog.AppendText("Respond: " + sRet + "\n");
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    richTextBoxIOCommandLog.AppendText("Command: " + txtCommand.Text + "\n");
                    Equipment.GetEquipment(EquipmentID).WriteCmd(txtCommand.Text);
                }
                // The box is cleared after both queries and commands, ready for the next line.
                txtCommand.Text = "";
            }
        }
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            RunScript.Main script = new RunScript.Main("","");
            script.Show();
        }

        private void FormIOCommand_Resize(object sender, EventArgs e)
        {
            richTextBoxIOCommandLog.Location = new System.Drawing.Point(0, 30);
            // The width matches the form's outer width and the height is 90 less, so a 629 by 385
            // form gives a 629 by 295 log.
            richTextBoxIOCommandLog.Size = this.Size - new System.Drawing.Size(0, 90);
        }

        private void FormIOCommand_Load(object sender, EventArgs e)
        {
            richTextBoxIOCommandLog.Location = new System.Drawing.Point(0, 30);
            richTextBoxIOCommandLog.Size = this.Size - new System.Drawing.Size(0, 90);
        }

    }
}
