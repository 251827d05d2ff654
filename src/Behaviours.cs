using System.Drawing;
using System.Windows.Forms;

namespace Evnovio.DealAxis.Client
{
  /// <summary>
  /// What the report behaviours share: NonCompliant in red in tree and list, any other tag in the
  /// default text colour, and the tree opened with its Summary row selected.
  /// </summary>
  public abstract class ReportBehaviour : IBehaviour
  {
    public abstract string GetTitle(bool p_imported);

    public virtual Color GetTreeColour(string p_tag)
    {
      return this.GetListColour(p_tag);
    }

    public Color GetListColour(string p_tag)
    {
      return p_tag == Tags.NonCompliant ? Color.Red : SystemColors.WindowText;
    }

    public virtual void InitialiseTreeView(TreeView p_treeView)
    {
      p_treeView.ExpandAll();
      p_treeView.SelectedNode = GUIHelper.FindTreeNode("Summary", p_treeView.Nodes);
    }

    /// <summary>
    /// An imported report is one read from another PC, and its title says so.
    /// </summary>
    protected string FormatTitle(string p_title, bool p_imported)
    {
      return "DealAxis Client - " + p_title + (p_imported ? " (Imported)" : string.Empty);
    }
  }

  /// <summary>
  /// The CODEACCESS report: the policy levels, each tag in a colour of its own.
  /// </summary>
  public class CodeAccessBehaviour : ReportBehaviour
  {
    public override string GetTitle(bool p_imported)
    {
      return this.FormatTitle(".Net Security", p_imported);
    }

    public override Color GetTreeColour(string p_tag)
    {
      switch (p_tag)
      {
        case Tags.CodeAccessPolicy:
          return Color.DarkBlue;
        case Tags.CodeAccessGroup:
          return Color.DarkGreen;
        case Tags.CodeAccessMembership:
          return Color.DarkOrange;
        case Tags.CodeAccessPermission:
          return Color.Purple;
        default:
          return base.GetTreeColour(p_tag);
      }
    }

    /// <summary>
    /// The levels are opened one step, to their Code Groups and Permission Sets, and the first
    /// level is selected.
    /// </summary>
    public override void InitialiseTreeView(TreeView p_treeView)
    {
      foreach (TreeNode node in p_treeView.Nodes)
      {
        node.Expand();
      }
      if (p_treeView.Nodes.Count > 0)
      {
        p_treeView.SelectedNode = p_treeView.Nodes[0];
      }
    }
  }

  /// <summary>
  /// The SYSTEMINFO report, opened at its Summary.
  /// </summary>
  public class SystemInfoBehaviour : ReportBehaviour
  {
    public override string GetTitle(bool p_imported)
    {
      return this.FormatTitle("System Information", p_imported);
    }
  }

  /// <summary>
  /// The ERROR report, opened at the Summary of its Errors row.
  /// </summary>
  public class ErrorBehaviour : ReportBehaviour
  {
    public override string GetTitle(bool p_imported)
    {
      return this.FormatTitle("Error", p_imported);
    }

    public override void InitialiseTreeView(TreeView p_treeView)
    {
      p_treeView.ExpandAll();
      TreeNode errorsNode = GUIHelper.FindTreeNode("Errors", p_treeView.Nodes);
      if (errorsNode != null)
      {
        p_treeView.SelectedNode = GUIHelper.FindTreeNode("Summary", errorsNode.Nodes);
      }
    }
  }
}
