using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppFramworkComponents;
using AppFramworkComponents.TestListObj;
using Xunit;

public class TestTreeTests
{
    [Fact]
    public void TestDefinitionFileIsLoadedIntoTheTree()
    {
        AppFrameWorkHelper.FrameworkPath = Path.Combine(Path.GetTempPath(), "tree" + Guid.NewGuid().ToString("N"));
        AppFrameWorkHelper.AppName = "App";
        Directory.CreateDirectory(AppFrameWorkHelper.GetAppConfigPath());
        File.WriteAllText(AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml",
            "<?xml version=\"1.0\"?><TestTree><Node><ListTreeNode>" +
            "<TestNode><IsConditional>false</IsConditional><TestNodeName>Source Voltage</TestNodeName><GroupTag>ROOT</GroupTag><Tag>T1</Tag><IsGroup>false</IsGroup></TestNode>" +
            "<TestNode><IsConditional>false</IsConditional><TestNodeName>Sink Current</TestNodeName><GroupTag>ROOT</GroupTag><Tag>T2</Tag><IsGroup>false</IsGroup></TestNode>" +
            "</ListTreeNode><IsConditional>false</IsConditional><TestNodeName>Power Tests</TestNodeName><Tag>ROOT</Tag><IsGroup>true</IsGroup></Node></TestTree>");

        using (StdPanelTestSelection panel = new StdPanelTestSelection())
        {
            Assert.True(panel.Initiaize(null));
            Assert.Equal(new[] { "Source Voltage", "Sink Current" }, AppFrameWorkHelper.TestTree.GetAllTestName(AppFrameWorkHelper.TestTree.Node).Select(n => n.TestNodeName));
            TreeView view = panel.Controls.Find("TestListTreeView", true).OfType<TreeView>().Single();
            Assert.Equal(2, view.Nodes[0].Nodes.Count);
        }
    }
}
