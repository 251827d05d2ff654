/*
 * Opens XmlInfoForm over the code-access policy that CodeAccessReader reads and over an error
 * passed to ErrorHandler. It checks the tree the window builds: its nodes, their colours and the
 * node selected at start. It also checks the name and value rows that the list shows for a
 * selected node. The third test checks the colour that each behaviour gives each tag, without
 * opening a window.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Evnovio.DealAxis.Client.Processing;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// The report window over the security policy and over an error, and the colours by tag.
    /// </summary>
    public class ReportWindowTests
    {
        [Fact]
        public void ViewNetSecurityShowsTheLevelsGroupsAndSetsColouredByTag()
        {
            using (XmlInfoForm form = new XmlInfoForm(CodeAccessReader.Read(), true, false))
            {
                form.Show();
                TreeView tree = Modal.Find<TreeView>(form, "treeView");
                ListView list = Modal.Find<ListView>(form, "listView");

                Assert.Equal("DealAxis Client - .Net Security", form.Text);
                // The three policy levels are top nodes, in hierarchy order.
                Assert.Equal(new string[] { "Enterprise Policy", "Machine Policy", "User Policy" }, Names(tree.Nodes));
                // The first level is selected when the window shows, so the list already holds its
                // rows.
                Assert.Same(tree.Nodes[0], tree.SelectedNode);
                foreach (TreeNode level in tree.Nodes)
                {
                    Assert.Equal(new string[] { "Code Groups", "Permission Sets" }, Names(level.Nodes));
                    Assert.True(level.IsExpanded);
                    Assert.Equal(Color.DarkBlue, level.ForeColor);
                    Assert.Equal(Color.DarkGreen, level.Nodes[0].ForeColor);
                    Assert.Equal(Color.Purple, level.Nodes[1].ForeColor);
                }

                TreeNode machine = tree.Nodes[1];
                // Setting SelectedNode refills the list with that node's properties, which Value
                // then reads; the group is looked up among the children of the first node under
                // Machine's Code Groups.
                tree.SelectedNode = GUIHelper.FindTreeNode("My_Computer_Zone", machine.Nodes[0].Nodes[0].Nodes);
                Assert.Equal("ZoneMembershipCondition", Value(list, "MembershipCondition"));
                Assert.Equal("MyComputer", Value(list, "SecurityZone"));
                Assert.Equal("FullTrust", Value(list, "Permission Set"));

                TreeNode localIntranet = GUIHelper.FindTreeNode("LocalIntranet", machine.Nodes[1].Nodes);
                tree.SelectedNode = GUIHelper.FindTreeNode("SecurityPermission", localIntranet.Nodes);
                // Flags can name several permission flags, so only the presence of Execution is
                // checked.
                Assert.Contains("Execution", Value(list, "Flags"));
            }
        }

        [Fact]
        public void AFailureIsReportedWithEachMessageAndEachExceptionsProperties()
        {
            Exception failure = new InvalidOperationException("The install failed", new ArgumentNullException("p_site", "No site"));
            // ReportError opens the report modally, so Modal.Expect inspects it from its timer and
            // then closes it.
            Modal.Expect<XmlInfoForm>(delegate { ErrorHandler.ReportError(failure, null, true); }, delegate (XmlInfoForm p_form)
            {
                TreeView tree = Modal.Find<TreeView>(p_form, "treeView");
                ListView list = Modal.Find<ListView>(p_form, "listView");

                Assert.Equal("DealAxis Client - Error", p_form.Text);
                // After a Summary node comes one ErrorN node for each exception in the
                // InnerException chain, outer exception first.
                Assert.Equal(new string[] { "Summary", "Error1", "Error2" }, Names(tree.Nodes[0].Nodes));
                Assert.Same(tree.Nodes[0].Nodes[0], tree.SelectedNode);
                Assert.Equal("The install failed", Value(list, "Message1"));
                // An ArgumentNullException's message also carries its parameter name, so only its
                // start is fixed.
                Assert.StartsWith("No site", Value(list, "Message2"));

                // Selecting an error node shows that exception's own properties, such as its type
                // and ParamName.
                tree.SelectedNode = tree.Nodes[0].Nodes[2];
                Assert.Equal("ArgumentNullException", Value(list, "Type"));
                Assert.Equal("p_site", Value(list, "ParamName"));
            });
        }

        [Fact]
        public void EachCodeAccessTagHasItsOwnColourAndNonCompliantIsRedInEveryReport()
        {
            string[] tags = { Tags.CodeAccessPolicy, Tags.CodeAccessGroup, Tags.CodeAccessMembership, Tags.CodeAccessPermission };
            IBehaviour codeAccess = new CodeAccessBehaviour();
            Color[] colours = tags.Select(codeAccess.GetTreeColour).ToArray();
            // Four tag colours plus WindowText and Red make six; Distinct counts six only if all
            // differ, and six less two gives four, so no tag may share a colour with another tag
            // or with either default.
            Assert.Equal(4, colours.Concat(new Color[] { SystemColors.WindowText, Color.Red }).Distinct().Count() - 2);

            foreach (IBehaviour behaviour in new IBehaviour[] { codeAccess, new SystemInfoBehaviour(), new ErrorBehaviour() })
            {
                // Every behaviour marks NonCompliant red, in the tree and in the list.
                Assert.Equal(Color.Red, behaviour.GetTreeColour(Tags.NonCompliant));
                Assert.Equal(Color.Red, behaviour.GetListColour(Tags.NonCompliant));
                Assert.Equal(SystemColors.WindowText, behaviour.GetListColour(Tags.CodeAccessPolicy));
                Assert.Equal(SystemColors.WindowText, behaviour.GetListColour(string.Empty));
            }
            // SystemInfoBehaviour gives code-access tags the default tree colour.
            Assert.Equal(SystemColors.WindowText, new SystemInfoBehaviour().GetTreeColour(Tags.CodeAccessPolicy));
        }

        internal static string[] Names(TreeNodeCollection p_nodes)
        {
            return p_nodes.Cast<TreeNode>().Select(delegate (TreeNode p_node) { return p_node.Text; }).ToArray();
        }

        internal static string Value(ListView p_list, string p_name)
        {
            // Single throws when no row, or more than one row, has that name, so a missing
            // property fails the test.
            return p_list.Items.Cast<ListViewItem>().Single(delegate (ListViewItem p_item) { return p_item.Text == p_name; }).SubItems[1].Text;
        }
    }
}
