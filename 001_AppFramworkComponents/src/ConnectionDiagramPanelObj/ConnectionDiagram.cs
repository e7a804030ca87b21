/*
 * Finds the diagram entry for a test node by expanding the node's ConnectionTag with each entry's
 * placeholder rules and comparing the result with that entry's own Tag.
 */
using AppFramworkComponents.TestListObj;
using System;
using System.Collections.Generic;

namespace AppFramworkComponents.ConnectionDiagramPanelObj
{
    public class ConnectionDiagram
    {
        public List<ConnectionDescription> lConnectionDiagram = new List<ConnectionDescription>();
        public ConnectionDescription GetConnectionDiagram(TestNode oNode)
        {
            if (oNode == null)
            {
                return null;
            }
            if (oNode.ConnectionTag != null)
            {
                if (oNode.ConnectionTag.Trim() != "")
                {
                    // List order matters because the first matching entry wins; a null node, a
                    // null or blank tag, or no match gives null.
                    foreach (var p in lConnectionDiagram)
                    {
                        if (p.GetModConnectionTag(oNode.ConnectionTag) == p.Tag)
                        {

                            return p;
                        }
                    }
                }
            }
            return null;
        }
    }
}
