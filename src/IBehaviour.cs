/*
 * Defines a display behaviour that supplies a window title, tree and list colours picked by a tag
 * string, and tree view setup. Tags holds the tag strings those colour lookups receive.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evnovio.DealAxis.Client
{
  public interface IBehaviour
  {
    string GetTitle(bool p_imported);
    System.Drawing.Color GetTreeColour(string p_tag);
    System.Drawing.Color GetListColour(string p_tag);
    void InitialiseTreeView(TreeView p_treeView);
  }
  public static class Tags
  {
    public const string CodeAccessPolicy = "CodeAccessPolicy";
    public const string CodeAccessGroup = "CodeAccessGroup";
    public const string CodeAccessMembership = "CodeAccessMembership";
    public const string CodeAccessPermission = "CodeAccessPermission";

    public const string NonCompliant = "NonCompliant";
  }
}
