using BRARIVIA.Docking.DXSerialization;
using Utils.Common;
using Xunit;

namespace Program.Tests.Docking
{
    /// <summary>
    /// A workspace's layout as WorkspaceViewModel.GetLayoutString takes it from the dock manager (through
    /// ReflectionToString) and as it reads it back when the workspace opens or a layout is cloned.
    /// </summary>
    public class WorkspaceLayoutTests
    {
        // The dock manager's layout in the form the DXSerializer writes it: a group holding a panel.
        private const string Layout =
            "<TagPropertyXML Version=\"\" Application=\"ExtendedDockLayoutManager\">" +
            "<TagPropertyItem Name=\"Items\" IsKey=\"true\" Value=\"2\">" +
            "<TagPropertyItem Name=\"Item1\" IsKey=\"true\" Value=\"3\"><TagPropertyItem Name=\"ObjectType\">layoutGroup</TagPropertyItem>" +
            "<TagPropertyItem Name=\"Name\">layoutGroup1</TagPropertyItem><TagPropertyItem Name=\"TargetName\" IsNull=\"true\" /></TagPropertyItem>" +
            "<TagPropertyItem Name=\"Item2\" IsKey=\"true\" Value=\"3\"><TagPropertyItem Name=\"ObjectType\">layoutpanel</TagPropertyItem>" +
            "<TagPropertyItem Name=\"Name\">XtraPanel1</TagPropertyItem><TagPropertyItem Name=\"TargetName\">layoutGroup1</TagPropertyItem></TagPropertyItem>" +
            "</TagPropertyItem></TagPropertyXML>";

        [Fact]
        public void The_layout_taken_for_a_workspace_is_read_back_with_its_panel_in_its_group()
        {
            string saved = Layout.ReflectionToString();

            var parser = new XtraDocumentParser();
            XtraDocument document = parser.FromString(saved);
            XtraProperty panel = parser.FindPropertyByObjectName(document, "XtraPanel1");
            Assert.Equal("layoutGroup1", parser.FindParentByType(document, panel, "layoutGroup").TargetProperty["Name"]);
        }
    }
}
