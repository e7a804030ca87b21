/*
 * Holds a test tree under a single root Node, which must be a group, and runs recursive operations
 * over it. These operations add a node under the group named by its GroupTag, collect groups,
 * tests or selected nodes depth first, and find or delete nodes by name plus tag. Nodes can also
 * be looked up by any string property. Nodes are identified by the pair TestNodeName and Tag, so
 * ForceAssignTagIfTagNotFound gives untagged nodes distinct tags. When a condition is added or
 * removed, the two Adjust methods add or remove the matching TestVar in every test's condition
 * iterations.
 */
using AppFramworkComponents;
using AppFramworkComponents.TestConditionsObj;
using AppFramworkComponents.TestListObj;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.FWAppObj;
using static AppFrameWork.Helpers;
using System.Xml.Serialization;

namespace AppFramworkComponents.TestListObj
{
    [Serializable]
    public class TestTree
    {
        /// <summary>
        /// Every tree will have a root node which will contain the test merged together
        /// </summary>
        public TestNode Node;

        /// <summary>
        /// The app name to which this tree belongs
        /// </summary>
        public string AppName;

        /// <summary>
        /// license with which this test tree is associated.
        /// </summary> 
        public string AppLicenseName;
        #region Methods

        /// <summary>
        /// Adjust the Node that contains a right condition tag ( i.e a condition which got removed) and remove it
        /// The test tree conditions var will have a Test Var which combines the parent var and condition var. this var
        /// should be removed if not the Application will crash 
        /// </summary>
        /// <param name="oCondition"></param>
        public void AdjustTreeNodeWhenConditionRemoved(TestCondition oCondition)
        {
            // An empty tree has nothing to adjust; GetAllTestName would also return null for a
            // null root.
            if ((Node) == (null)) { return; }


            // Only non-group nodes are collected, so group nodes keep their condition lists
            // untouched.
            var ltests = GetAllTestName(Node);
            foreach (var test in ltests)
            {
                if ((test) == (null)) {continue;}
                if ((test.TestConditions) == (null)) { continue; }

                for (int i = 0; i < test.TestConditions.Count; i++)
                {
                    if ((test.TestConditions[i]) == (null)) {continue;}
                    if ((test.TestConditions[i].lTestVars) == (null)) { continue; }
                    // Matches are collected first and removed after the scan, because removing
                    // inside the index loop would shift later items and skip one.
                    var ltestVarsToRemoves = new List<TestVar>(); 
                    for (int j = 0; j < test.TestConditions[i].lTestVars.Count; j++)
                    {
                        var testvar = test.TestConditions[i].lTestVars[j];
                        if ((testvar) == (null)) { continue; }
                        // Vars are matched on ParentVar against the removed condition's tag, and
                        // every var with that parent is removed, not only the first.
                        if (testvar.ParentVar == oCondition.ConditionTag)
                        {
                            ltestVarsToRemoves.Add(testvar);
                        }
                    }

                    //Remove the item
                    if ((ltestVarsToRemoves) != (null))
                    {
                        if (ltestVarsToRemoves.Count != 0)
                        {
                            for (int temp = 0; temp < ltestVarsToRemoves.Count; temp++)
                            {
                                // Each collected var is an element of this same list, so Remove
                                // finds and deletes each one.
                                test.TestConditions[i].lTestVars.Remove(ltestVarsToRemoves[temp]);
                            }
                        }
                    }
                }
            }
        }


        public void AdjustTreeNodeWhenConditionAdd(TestCondition oCondition)
        {
            if ((Node) == (null)) { return; }


            var ltests = GetAllTestName(Node);
            foreach (var test in ltests)
            {
                if ((test) == (null)) { continue; }
                if ((test.TestConditions) == (null)) { continue; }

                for (int i = 0; i < test.TestConditions.Count; i++)
                {
                    if ((test.TestConditions[i]) == (null)) { continue; }
                    if ((test.TestConditions[i].lTestVars) == (null)) { continue; }


                    //Add a new entry
                    var testVar = new TestVar();
                    // Every existing iteration of every test gets one var for the new condition,
                    // set to "All". Iterations with a null var list gain nothing, and calling this
                    // twice for one condition adds a second var.
                    testVar.ParentVar = oCondition.ConditionTag;
                    testVar.Variable = "All";
                    test.TestConditions[i].lTestVars.Add(testVar);
                }
            }
        }

        /// <summary>
        /// Add a new node to tree. This node will be a part of Group Node.
        /// GroupTag is used to put the node into correct group
        /// </summary>
        /// <param name="oNode"></param>
        public void AddNodeToTree(TestNode oNode)
        {
            // The first node becomes the root only if it is a group; a test added to an empty tree
            // is rejected with a message and not stored.
            if (Node == null)
            {
                if (oNode.IsGroup)
                {
                    Node = oNode;
                }
                else
                {
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: You must add a test group node before adding a test.");
                }
            }
            else
            {
                // The target is the first node, depth first, whose Tag equals the new node's
                // GroupTag, and the new node is appended as its last child; with no match nothing
                // is added.
                var jnode = SearchGroupNode(Node, oNode.GroupTag);
                if ((jnode) == (null))
                {
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: The test group for this node was not found.");
                    return;
                }
                // Child lists are created lazily, so a group may have a null ListTreeNode until it
                // gets its first child.
                if (((jnode.ListTreeNode) == (null)))
                {
                    jnode.ListTreeNode = new List<TestNode>();
                }
                jnode.ListTreeNode.Add(oNode);
            }
        }

        /// <summary>
        /// Get the node which is a group
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public TestNode GetGroupNode(TestNode oNode)
        {
            //This will help to get the group of the test from its tag
            var lgroupnodes = GetAllGroupsName(Node);
            // Returns the first group, in depth-first order, that has a direct child with oNode's
            // name and tag, or null if no group has one.
            foreach (var EachTest in lgroupnodes)
            {
                if (EachTest.ListTreeNode != null)
                {
                    foreach (var EachGroup in EachTest.ListTreeNode)
                    {
                        if (EachGroup.TestNodeName == oNode.TestNodeName)
                        {
                            if (EachGroup.Tag == oNode.Tag)
                            {
                                return EachTest;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get all objects which are group
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public List<TestNode> GetAllGroupsName(TestNode oNode)
        {
            if (oNode == null) return null;

            // Pre-order: a group is listed before the groups nested under it, and a null start
            // node returns null instead of an empty list.
            var ltestList = new List<TestNode>();
            if (oNode != null)
            {
                if (oNode.IsGroup)
                {
                    ltestList.Add(oNode);
                }
            }

            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (TestNode EachNode in oNode.ListTreeNode)
                    {
                        ltestList.AddRange(GetAllGroupsName(EachNode));
                    }
                }
            }
            return ltestList;
        }

        /// <summary>
        /// Get all node which are not a test group
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public List<TestNode> GetAllTestName(TestNode oNode)
        {
            if (oNode == null) return null;

            var ltestList = new List<TestNode>();
            if (oNode != null)
            {
                // Pre-order: a test is listed before its descendants, and tests nested under other
                // tests are included too.
                if (oNode.IsGroup == false)
                {
                    ltestList.Add(oNode);
                }
            }

            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (TestNode EachNode in oNode.ListTreeNode)
                    {
                        ltestList.AddRange(GetAllTestName(EachNode));
                    }
                }
            }
            return ltestList;
        }

        /// <summary>
        /// Delete Specific node from teh root node
        /// </summary>
        /// <param name="oNode"></param>
        /// <param name="oDeleteNode"></param>
        /// <returns></returns>
        public bool DeleteNode(TestNode oNode, TestNode oDeleteNode)
        {
            // Checks a node's direct children first, then recurses into each child in order, and
            // deletes only the first node matching name and tag.
            if (oNode == null) return false;

            // The root is refused by reference identity, with a message and a false result.
            if (oDeleteNode == Node)
            {
                var strMsg = "You cannot delete root Node";
                FWHost.ShowMessage(strMsg, AppFrameWork.Helpers.AppName);
                return false;
            }
            if (oNode.ListTreeNode == null) return false;

            foreach (TestNode LeftOverNode in oNode.ListTreeNode)
            {
                if (LeftOverNode.TestNodeName == oDeleteNode.TestNodeName)
                {
                    if (LeftOverNode.Tag == oDeleteNode.Tag)
                    {
                        // Returning right after Remove matters: continuing the foreach over the
                        // modified list would throw.
                        oNode.ListTreeNode.Remove(LeftOverNode);
                        return true;
                    }
                }
            }
            // Stops at the first subtree in which a match was deleted.
            foreach (TestNode Eachtest in oNode.ListTreeNode)
            {
                if (DeleteNode(Eachtest, oDeleteNode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get all nodes which are selected
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public List<TestNode> GetSelectedTests(TestNode oNode)
        {
            // Unlike the other collectors, a null node yields an empty list, and groups are
            // included when they are selected.
            var ltestList = new List<TestNode>();
            if (oNode == null) return ltestList;
            if (oNode != null)
            {
                if (oNode.TestSelected)
                {
                    ltestList.Add(oNode);
                }
            }
            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (TestNode EachNode in oNode.ListTreeNode)
                    {
                        ltestList.AddRange(GetSelectedTests(EachNode));
                    }
                }
            }
            return ltestList;
        }

        /// <summary>
        /// Search the node with the same name and tag
        /// </summary>
        /// <param name="oNode"></param>
        /// <param name="oNodeTag"></param>
        /// <returns></returns>
        public TestNode GetNode(TestNode oNode, TestNode oNodeTag)
        {
            // Pre-order search on TestNodeName and Tag with string equality, so two null tags
            // count as equal; returns the first hit or null.
            TestNode oRetNode = null;
            if (oNode == null) return null;
            if (oNode.TestNodeName == oNodeTag.TestNodeName)
            {
                if (oNode.Tag == oNodeTag.Tag)
                {
                    return oNode;
                }
            }
            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (TestNode EachNode in oNode.ListTreeNode)
                    {
                        oRetNode = GetNode(EachNode, oNodeTag);
                        if ((oRetNode) != (null))
                        {
                            break;
                        }
                    }
                }
            }
            return oRetNode;
        }

        /// <summary>
        /// Search and return the node whose given property matches the string
        /// </summary>
        /// <param name="oNode"></param>
        /// <param name="strMatchString"></param>
        /// <param name="strPropertyName"></param>
        /// <returns></returns>
        public TestNode GetNode(TestNode oNode, string strMatchString, string strPropertyName)
        {
            TestNode oRetNode = null;
            if (oNode == null) return null;
            // strPropertyName must name a public string property of TestNode, such as "GroupTag";
            // otherwise GetProperty returns null or the cast fails, and the exception propagates.
            // A node whose property is null never matches.
            if (oNode.GetType().GetProperty(strPropertyName).GetValue(oNode, null) != null)
            {
                if ((string)oNode.GetType().GetProperty(strPropertyName).GetValue(oNode, null) == strMatchString)
                {
                    return oNode;
                }
            }
            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (TestNode EachNode in oNode.ListTreeNode)
                    {
                        oRetNode = GetNode(EachNode, strMatchString, strPropertyName);
                        if ((oRetNode) != (null))
                        {
                            break;
                        }
                    }
                }
            }
            return oRetNode;
        }

        /// <summary>
        /// Tag counters live on this TestTree instance and only grow, starting from 0 in each new
        /// instance; tags already present in the nodes are not checked against them.
        /// </summary>
        private int iTagCount = 0;

        private int iTestGroupTagCount = 0;

        /// <summary>
        /// Go through each test and assigns TAG if not set
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public bool ForceAssignTagIfTagNotFound(TestNode oNode)
        {
            // bool1 is always true, so the OR below just marks that at least one tag was assigned.
            var bool1 = true;
            var bRetVal = false;
            if (oNode == null) return false;

            // Leaves return false, so the result is true only if some descendant got a tag; the
            // start node's own tag is never assigned here.
            if (oNode.ListTreeNode == null) return false;

            if (oNode.ListTreeNode.Count == 0) return false;

            foreach (TestNode oTestNode in oNode.ListTreeNode)
            {
                if (oTestNode.Tag == null || (oTestNode.Tag == ""))
                {
                    bRetVal = bool1 | bRetVal ;

                    if (oTestNode.IsGroup)
                    {
                        // Groups and tests use separate counters. For example, the first untagged
                        // group becomes TestGroupTag0, and the first two untagged tests become
                        // TestTag0 and TestTag1.
                        oTestNode.Tag = "TestGroupTag" + iTestGroupTagCount;
                        iTestGroupTagCount++;
                    }
                    else
                    {
                        oTestNode.Tag = "TestTag" + iTagCount;
                        iTagCount++;
                    }
                    // Only newly tagged nodes get GroupTag set to their direct parent's tag, which
                    // links them for SearchGroupNode. Under an untagged root this copies its null
                    // or empty tag.
                    oTestNode.GroupTag = oNode.Tag;
                }

                //continue to next test
                bRetVal |= ForceAssignTagIfTagNotFound(oTestNode);

            }
            return bRetVal ;
        }
        #endregion Methods

        /// <summary>
        /// Search the node which contains the test group tag
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        public TestNode SearchGroupNode(TestNode oNode, string strGroupTag)
        {
            // Matches on Tag alone without checking IsGroup, in pre-order. A test whose Tag equals
            // strGroupTag can therefore be returned, and a null strGroupTag matches the first node
            // whose Tag is null.
            TestNode oRetNode = null;
            if (oNode == null)
            {
                return null;
            }
            if (oNode.Tag == strGroupTag)
            {
                return oNode;
            }

            if (oNode.ListTreeNode != null)
            {
                if (oNode.ListTreeNode.Count != 0)
                {
                    foreach (var EachNode in oNode.ListTreeNode)
                    {
                        oRetNode = SearchGroupNode(EachNode, strGroupTag);
                        if ((oRetNode) != (null))
                        {
                            break;
                        }
                    }
                }
            }
            return oRetNode;
        }
    }
}
