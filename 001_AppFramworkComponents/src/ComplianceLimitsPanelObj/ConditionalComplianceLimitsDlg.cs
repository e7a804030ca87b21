/*
 * Lets the user choose which combinations of test variables get conditional compliance limits, by
 * moving them between a left list of available combinations and a right list of chosen ones. On
 * load, when the assigned TestNode is conditional, GetAllPossibleConditionToMatch builds the
 * combinations from the global test condition container, and DicMapSubset records for each one the
 * combinations it is a parent or child set of. Combinations already saved in the node's
 * ConditionalLimits are then moved to the right list. Add and Remove move an item together with
 * its related items, hiding or restoring them in the left list, and SortListBoxes puts the lists
 * back in generation order. GetSelectedNode reads the right list.
 */
using AppFramworkComponents.TestConditionsObj;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    public class ConditionalComplianceLimitsDlg : Form
    {
        private ListBox listBoxAdd;
        private ListBox listBoxRemove;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Must be assigned before the form is shown, because Load reads it; Load does nothing when
        /// it is null or not conditional.
        /// </summary>
        public TestListObj.TestNode TestNode = null;
        /// <summary>
        /// Holds the generated combinations in generation order, and SortListBoxes uses that order
        /// for both lists.
        /// </summary>
        public List<ConditionIteration> listCondIter = new List<ConditionIteration>();
        /// <summary>
        /// Maps each combination to the combinations it is a parent or child set of. Load fills it,
        /// and Add and Remove read it to hide and restore related items.
        /// </summary>
        Dictionary<ConditionIteration, List<ConditionIteration>> DicMapSubset = new Dictionary<ConditionIteration, List<ConditionIteration>>();
        private System.ComponentModel.IContainer components = null;

        public ConditionalComplianceLimitsDlg()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns a new list holding the right list's items in their current display order.
        /// </summary>
        public List<ConditionIteration> GetSelectedNode()
        {
            List<ConditionIteration> listContdNode = new List<ConditionIteration>();
            foreach(ConditionIteration condNode in this.listBoxRemove.Items)
            {
                listContdNode.Add(condNode);
            }
            return listContdNode;
        }
        
        private void ConditionalComplianceLimitsDlg_Load(object sender, EventArgs e)
        {
            if (TestNode==null)
            {
                return;
            }

            if (TestNode.IsConditional)
            {
                // Passed by ref so the helper can replace a null list with a new one.
                GetAllPossibleConditionToMatch(ref this.listCondIter);
                // Cleared before it is refilled, because Dictionary.Add throws on a key that is
                // already present.
                DicMapSubset.Clear();

                foreach (var condIter in listCondIter)
                {
                    List<ConditionIteration> listSubset = new List<ConditionIteration>();
                    foreach (var subset in listCondIter)
                    {
                        if(condIter.IsParentSet(subset))
                        {
                            listSubset.Add(subset);
                        }
                        else if (condIter.IsChildSet(subset))
                        {
                            listSubset.Add(subset);
                        }
                    }
                    DicMapSubset.Add(condIter, listSubset);
                    listBoxAdd.Items.Add(condIter);
                }

                if(TestNode!=null)
                {
                    if(TestNode.ConditionalLimits!=null)
                    {
                        listBoxAdd.SelectedIndices.Clear();

                        List<int> indexes = new List<int>();
                        // Saved items are matched to generated ones by ToString text, not by
                        // reference. The matching indices are collected and then selected
                        // together, so one call to AddItemFromSelectedIndexes moves them all.
                        foreach (var item in TestNode.ConditionalLimits.lConditionalItems)
                        {
                            foreach(var addItem in listBoxAdd.Items)
                            {
                                if(addItem.ToString()== item.ToString())
                                {
                                    if(listBoxAdd.Items.IndexOf(addItem)!=-1)
                                    {
                                       indexes.Add(listBoxAdd.Items.IndexOf(addItem));
                                    }
                                }
                            }
                        }
                        foreach (var index in indexes)
                        {
                            listBoxAdd.SelectedIndices.Add(index);
                        }
                        AddItemFromSelectedIndexes();
                        // Clears the leftover selection so the left list opens with nothing
                        // highlighted.
                        listBoxAdd.SelectedIndices.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Builds combinations in passes, recursing until a pass adds nothing. With conditions
        /// A(a1,a2) and B(b1), pass one gives [a1], [a2] and [b1]. Pass two adds [a1,b1] and
        /// [a2,b1]; a1 and a2 never pair because they share a ParentVar. Pass three adds nothing,
        /// so the recursion stops at 5 items.
        /// </summary>
        public void GetAllPossibleConditionToMatch(ref List<ConditionIteration> listCondIter)
        {
            if (listCondIter == null)
            {
                listCondIter = new List<ConditionIteration>();
            }
            // count is the size at the start of the pass, and only those items are extended. Items
            // added during the pass are combined on the next call.
            int count = listCondIter.Count;
            for (int i = 0; i < AppFrameWorkHelper.TestConditionContainer.lTestConditon.Count; i++)
            {
                TestCondition c = AppFrameWorkHelper.TestConditionContainer.lTestConditon[i];
                for (int j = 0; j < c.lTestVars.Count; j++)
                {
                    ConditionIteration lconditer = new ConditionIteration();
                    lconditer.lTestVars = new List<TestVar>();
                    lconditer.lTestVars.Add(c.lTestVars[j]);

                    for (int k = 0; k < count; k++)
                    {
                        lconditer = new ConditionIteration();
                        lconditer.lTestVars = new List<TestVar>();

                        lconditer.lTestVars.Add(c.lTestVars[j]);



                        // A combination may not hold two vars with the same ParentVar or the same
                        // Variable, so such pairings are skipped.
                        bool found = false;
                        ConditionIteration citem = listCondIter[k];
                        foreach (TestVar v in citem.lTestVars)
                        {
                            if (v.ParentVar == c.lTestVars[j].ParentVar)
                            {
                                found = true;
                                break;
                            }
                            else if (v.Variable == c.lTestVars[j].Variable)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            continue;
                        }
                        lconditer.lTestVars.AddRange(citem.lTestVars);

                        // The duplicate check ignores order. A candidate counts as present when
                        // some listed item matches all of its vars by both Variable and ParentVar;
                        // for example, [b1,a1] against a listed [a1,b1] matches 2 of 2.
                        bool isdupli = false;

                        for (int g = 0; g < listCondIter.Count; g++)
                        {
                            int cuunt = 0;
                            for (int gg = 0; gg < listCondIter[g].lTestVars.Count; gg++)
                            {
                                TestVar s = listCondIter[g].lTestVars[gg];
                                foreach (TestVar ss in lconditer.lTestVars)
                                {
                                    if (ss.Variable == s.Variable)
                                    {
                                        if (ss.ParentVar == s.ParentVar)
                                        {
                                            cuunt++;
                                        }
                                    }
                                }
                                if (cuunt == lconditer.lTestVars.Count)
                                {
                                    isdupli = true;
                                }
                            }
                        }
                        if (!isdupli)
                        {
                            listCondIter.Add(lconditer);
                        }                      

                    }
                    // On the first pass the inner loop does not run, so each single variable is
                    // added as a combination of its own.
                    if (count == 0)
                    {
                        listCondIter.Add(lconditer);
                    }
                }
            }

            if (listCondIter.Count == count)
            {
                return;
            }
            else
                GetAllPossibleConditionToMatch(ref listCondIter);
        }

        /// <summary>
        /// Moves the selected left-list items, and hides their related items, then sorts the right
        /// list. It does nothing when no item is selected.
        /// </summary>
        private void AddItemFromSelectedIndexes()
        {
            if(listBoxAdd.SelectedIndex==-1)
            {
                return;
            }
            // The selected objects are copied first, because removing items below changes
            // SelectedIndices.
            List<ConditionIteration> listSelectedNode = new List<ConditionIteration>();
            foreach (int index in listBoxAdd.SelectedIndices)
            {
                ConditionIteration condSelectedNode = (ConditionIteration)listBoxAdd.Items[index];
                listSelectedNode.Add(condSelectedNode);
            }


            // When two related items are both selected, the one whose IsChildSet against the other
            // is true is dropped, and only the other one moves.
            List<ConditionIteration> lCondNode = new List<ConditionIteration>();
            foreach(var condIterNode in listSelectedNode)
            {
                if(DicMapSubset[condIterNode]!=null)
                {
                    foreach (var subsetNode in DicMapSubset[condIterNode])
                    {
                        if(listSelectedNode.Contains(subsetNode))
                        {
                            if(subsetNode.IsChildSet(condIterNode))
                            {
                                lCondNode.Add(subsetNode);
                            }
                        }
                    }
                }
            }
            foreach(var condIterNode in lCondNode)
            {
                listSelectedNode.Remove(condIterNode);
            }

            // Each moved item also removes its related items from the left list. The dictionary
            // indexer needs every item to be one of DicMapSubset's keys, which holds for items
            // added in Load.
            foreach(ConditionIteration citem in listSelectedNode)
            {
                listBoxAdd.Items.Remove(citem);
                foreach(var it in DicMapSubset[citem])
                {
                    listBoxAdd.Items.Remove(it);
                }
            }

            foreach (ConditionIteration citem in listSelectedNode)
            {
                listBoxRemove.Items.Add(citem);          
            }

            this.SortListBoxes(this.listBoxRemove);
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddItemFromSelectedIndexes();       
        }

        /// <summary>
        /// Moves the selected right-list items back to the left list and restores their related
        /// items where allowed, then sorts the left list.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if(listBoxRemove.SelectedIndex==-1)
            {
                return;
            }

            List<ConditionIteration> listSelectedNode = new List<ConditionIteration>();
            foreach (int index in listBoxRemove.SelectedIndices)
            {
                ConditionIteration condSelectedNode = (ConditionIteration)listBoxRemove.Items[index];
                listSelectedNode.Add(condSelectedNode);
            }

            foreach (var item in listSelectedNode)
            {
                if(!listBoxAdd.Items.Contains(item))
                {
                    listBoxAdd.Items.Add(item);
                }
                // A related item returns to the left list only when no other item still in the
                // right list is its parent or child set. While some chosen combination still
                // relates to it, it stays hidden.
                foreach(var subset in DicMapSubset[item])
                {
                    bool isAvailable = false;
                    foreach(ConditionIteration remove in listBoxRemove.Items)
                    {
                        // Skips the item being removed, which stays in the right list until the
                        // end of this iteration.
                        if(remove==item)
                        {
                            continue;
                        }
                        if(subset.IsParentSet(remove))
                        {
                            isAvailable = true;
                        }
                        if(subset.IsChildSet(remove))
                        {
                            isAvailable = true;
                        }
                    }
                    if(isAvailable)
                    {
                        continue;
                    }
                    if(!listBoxAdd.Items.Contains(subset))
                    {
                        listBoxAdd.Items.Add(subset);
                    }
                }
                listBoxRemove.Items.Remove(item);
            }
            SortListBoxes(this.listBoxAdd);
        }
        /// <summary>
        /// Reorders listBox in place to follow listCondIter, swapping each found item into position
        /// i. Example: with listCondIter [x,y,z] and items [z,x], x at index 1 swaps with z at
        /// index 0, giving [x,z]; y is absent; z is already at index 1.
        /// </summary>
        public void SortListBoxes(ListBox listBox)
        {
            int i = 0;
            foreach(var item in listCondIter)
            {
                if(listBox.Items.Contains(item))
                {
                    int index = listBox.Items.IndexOf(item);
                    if(index==i)
                    {
                        i++;
                        continue;
                    }
                    // index is always above i here, because positions before i already hold
                    // earlier items. So removing both items and then inserting at i and at index
                    // keeps every insert position in range.
                    ConditionIteration citem = (ConditionIteration)listBox.Items[i];
                    ConditionIteration sorteditem = (ConditionIteration)listBox.Items[index];
                    listBox.Items.Remove(citem);
                    listBox.Items.Remove(sorteditem);
                    listBox.Items.Insert(i, sorteditem);
                    listBox.Items.Insert(index, citem);
                    i++;
                }
            }
        }
        #region WinForm Designs
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both list boxes use MultiExtended, so SelectedIndices can hold several items. OK and
        /// Cancel close the dialog through their DialogResult, with no click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxAdd = new System.Windows.Forms.ListBox();
            this.listBoxRemove = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxAdd
            // 
            this.listBoxAdd.FormattingEnabled = true;
            this.listBoxAdd.Location = new System.Drawing.Point(30, 12);
            this.listBoxAdd.Name = "listBoxAdd";
            this.listBoxAdd.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxAdd.Size = new System.Drawing.Size(169, 225);
            this.listBoxAdd.TabIndex = 0;
            // 
            // listBoxRemove
            // 
            this.listBoxRemove.FormattingEnabled = true;
            this.listBoxRemove.Location = new System.Drawing.Point(336, 12);
            this.listBoxRemove.Name = "listBoxRemove";
            this.listBoxRemove.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxRemove.Size = new System.Drawing.Size(168, 212);
            this.listBoxRemove.TabIndex = 1;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(229, 52);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add >>";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(229, 94);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "<< Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(56, 262);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(163, 40);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(303, 262);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(163, 40);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ConditionalComplianceLimitsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(529, 351);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.listBoxRemove);
            this.Controls.Add(this.listBoxAdd);
            this.Name = "ConditionalComplianceLimitsDlg";
            this.ShowIcon = false;
            this.Text = "Conditional Compliance Limit";
            this.Load += new System.EventHandler(this.ConditionalComplianceLimitsDlg_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
