/*
 * Lets the user choose whether an event runs a Python script or a visual script, and opens an
 * editor for that script. DownLoadInfoFromObject fills the name box and the radio buttons from an
 * EventObj, and GetScriptName reads the typed name back. The Edit Script button turns the name
 * into a file path. For Python it writes a starter file if none exists and then launches IDLE
 * through the configured Python executable. For visual scripts it opens the visual script form on
 * an XML file in the app's visualscripts folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppFrameWork;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace AppFramworkComponents.EventPanelObj
{
  public class FormEvent : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnScript;
    private System.Windows.Forms.TextBox txtEventScript;
    private System.Windows.Forms.Button btnOK;
    public System.Windows.Forms.RadioButton rbPython;
    public System.Windows.Forms.RadioButton rbVisual;

    public FormEvent()
    {
      InitializeComponent();
    }

    private void btnScript_Click(object sender, System.EventArgs e)
    {
      // An empty name stops here, so no file is created and no editor is started.
      if (this.txtEventScript.Text == "")
      {
        string strMessage = "You must defined a script to be able to edit";
        FWAppObj.FWHost.ShowMessage(strMessage);
        return;
      }

      if(rbPython.Checked)  // Python script
      {
        // A bare name is resolved under the app script folder; e.g. "Test1" becomes "<script
        // path>\Test1" and gets ".py" added below.
        string strScriptPath = AppFrameWorkHelper.GetAppScriptPath() + "\\" + this.txtEventScript.Text;
        // see if already full path
        if (this.txtEventScript.Text.Contains("\\") || this.txtEventScript.Text.Contains("/"))
        {
          // A name that contains a slash or backslash is taken as a path as typed, and gets ".py"
          // added if it lacks that ending.
          if (!this.txtEventScript.Text.ToUpper().EndsWith(".PY"))
          {
            strScriptPath = this.txtEventScript.Text + ".py";
          }
          else
          {
            strScriptPath = this.txtEventScript.Text;
          }
        }

        // Both ".py" and ".pyw" endings are accepted in any letter case; any other name gets
        // ".py", so "Test1" becomes "Test1.py".
        if ((!strScriptPath.ToUpper().EndsWith(".PY")) && (!strScriptPath.ToUpper().EndsWith(".PYW")))
        {
          strScriptPath += ".py";
        }

        // Only a missing file gets the starter script, so an existing script is never overwritten.
        if (File.Exists(strScriptPath) == false)
        {
          // Create a simple python script to start
          StreamWriter myOutFile;
          myOutFile = new StreamWriter(strScriptPath);
          myOutFile.WriteLine("import sys;");
          myOutFile.WriteLine("import FWTCPIPClient;");
          myOutFile.WriteLine("from FWAppObj import *");
          myOutFile.WriteLine("from ResultReport import *");
          myOutFile.WriteLine("from Equipment import *");
          myOutFile.WriteLine();
          myOutFile.WriteLine();
          myOutFile.WriteLine("FWAppObj.UpdateRunStats(\"Start Running Test\\n\")");
          // print with parentheses reads the same in Python 2 and 3.
          myOutFile.WriteLine("print(FWAppObj.GetCurrentTestName())\n");
          myOutFile.Close();
        }

        Process myProcess = new Process();
        myProcess.StartInfo.FileName = AppFrameWorkHelper.PythonPath;
        // The path is quoted so that a path containing spaces reaches IDLE as one argument.
        myProcess.StartInfo.Arguments = "-m idlelib.idle \"" + strScriptPath.Replace('\\', Path.DirectorySeparatorChar) + "\"";
        myProcess.Start();
      }
      else   // visual script
      {
        // Visual scripts are always looked up as "<name>.xml" under the visualscripts folder of
        // the app path, whatever the name contains.
        string strScriptPath = AppFrameWorkHelper.GetAppPath() + "\\visualscripts\\" + txtEventScript.Text + ".xml";
        // make sure visualscript directory exist
        if( !Directory.Exists(AppFrameWorkHelper.GetAppPath() + "\\visualscripts"))
          Directory.CreateDirectory(AppFrameWorkHelper.GetAppPath() + "\\visualscripts");

        RunScript.Main visualScriptForm = new RunScript.Main(strScriptPath, "");
        visualScriptForm.Show();
      }
    }

    public void DownLoadInfoFromObject(EventObj oEvent)
    {
      // A null event leaves the form as it is, with Python checked by default.
      if (oEvent != null)
      {
        txtEventScript.Text = oEvent.strScriptName;
        // Any script type other than exactly "Python" selects the visual script button.
        if (oEvent.ScriptType == "Python")
        {
          rbPython.Checked = true;
        }
        else
        {
          rbVisual.Checked = true;
        }

      }
    }

    public string GetScriptName()
    {
      return txtEventScript.Text;
    }

    /// <summary>
    /// The button's DialogResult is set to OK in InitializeComponent, so the form closes through
    /// that setting and not through this handler.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {

    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnScript = new System.Windows.Forms.Button();
      this.txtEventScript = new System.Windows.Forms.TextBox();
      this.btnOK = new System.Windows.Forms.Button();
      this.rbPython = new System.Windows.Forms.RadioButton();
      this.rbVisual = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // btnScript
      // 
      this.btnScript.Location = new System.Drawing.Point(329, 62);
      this.btnScript.Name = "btnScript";
      this.btnScript.Size = new System.Drawing.Size(75, 23);
      this.btnScript.TabIndex = 0;
      this.btnScript.Text = "Edit Script";
      this.btnScript.UseVisualStyleBackColor = true;
      this.btnScript.Click += new System.EventHandler(this.btnScript_Click);
      // 
      // txtEventScript
      // 
      this.txtEventScript.Location = new System.Drawing.Point(34, 62);
      this.txtEventScript.Name = "txtEventScript";
      this.txtEventScript.Size = new System.Drawing.Size(265, 20);
      this.txtEventScript.TabIndex = 1;
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(111, 117);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(90, 23);
      this.btnOK.TabIndex = 2;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // rbPython
      // 
      this.rbPython.AutoSize = true;
      this.rbPython.Checked = true;
      this.rbPython.Location = new System.Drawing.Point(34, 39);
      this.rbPython.Name = "rbPython";
      this.rbPython.Size = new System.Drawing.Size(58, 17);
      this.rbPython.TabIndex = 3;
      this.rbPython.TabStop = true;
      this.rbPython.Text = "Python";
      this.rbPython.UseVisualStyleBackColor = true;
      // 
      // rbVisual
      // 
      this.rbVisual.AutoSize = true;
      this.rbVisual.Location = new System.Drawing.Point(143, 39);
      this.rbVisual.Name = "rbVisual";
      this.rbVisual.Size = new System.Drawing.Size(83, 17);
      this.rbVisual.TabIndex = 4;
      this.rbVisual.Text = "Visual Script";
      this.rbVisual.UseVisualStyleBackColor = true;
      // 
      // FormEvent
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(453, 190);
      this.Controls.Add(this.rbVisual);
      this.Controls.Add(this.rbPython);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.txtEventScript);
      this.Controls.Add(this.btnScript);
      this.Name = "FormEvent";
      this.ShowIcon = false;
      this.Text = "Event";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

  }
}
