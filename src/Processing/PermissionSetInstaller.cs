using System.Drawing.Printing;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// This class performs any action on permission sets.
	/// </summary>
	internal class PermissionSetInstaller
	{
		private PolicyLevel m_policyLevel = null;
		private string m_name = string.Empty;

		/// <summary>
		/// Initializes a new instance of the PermissionSetInstaller class.
		/// </summary>
		/// <param name="p_policyLevel">Policy level used to search, remove and create the permission set.</param>
		/// <param name="p_name">The name of the permission set.</param>
		public PermissionSetInstaller(PolicyLevel p_policyLevel, string p_name)
		{
			m_policyLevel = p_policyLevel;
			m_name = p_name;
		}

		/// <summary>
		/// Creates the permission set with the necessary permissions.
		/// </summary>
		/// <param name="p_unrestrictedWebPermissions">True to grant all web permissions.</param>
		/// <returns>The newly created permission set.</returns>
		public NamedPermissionSet Create(bool p_unrestrictedWebPermissions)
		{
			// The new set is always built, even when an old one exists, because the old
			// permissions are merged into it by ReplacePermissionSet.
			NamedPermissionSet newPermissionSet = CreatePermissionSet(m_name, p_unrestrictedWebPermissions);
			NamedPermissionSet oldPermissionSet = GetPermissionSet(m_name);

			if (oldPermissionSet == null)
			{
				//permission set does not exist so add the new permission set
				m_policyLevel.AddNamedPermissionSet(newPermissionSet);
			}
			else if (CodeGroupUsesPermissionSet(m_policyLevel.RootCodeGroup, m_name))
			{
				//permission set or its child code groups may not have been lost upon updating the permission set as all child code groups are first copied
				CodeGroup originalRootCodeGroup = m_policyLevel.RootCodeGroup.Copy();

				//remove all child code groups
				foreach (CodeGroup childCodeGroup in m_policyLevel.RootCodeGroup.Children)
				{
					// Children are removed while the Children list is enumerated; this relies on
					// that property handing back a separate list.
					m_policyLevel.RootCodeGroup.RemoveChild(childCodeGroup);
				}

				//update permission set
				ReplacePermissionSet(oldPermissionSet, newPermissionSet);

				//copy all child code groups after updating the permission set
				m_policyLevel.RootCodeGroup = originalRootCodeGroup.Copy();
			}
			else
			{
				//otherwise remove original permission set then add a newly created permission set
				ReplacePermissionSet(oldPermissionSet, newPermissionSet);
			}

			return newPermissionSet;
		}

		/// <summary>
		/// Removes the permission set.
		/// </summary>
		public void Remove()
		{
			if (GetPermissionSet(m_name) != null)
			{
				// A set still referenced by any code group at any depth is left in place, so
				// Remove can silently do nothing.
				if (!CodeGroupUsesPermissionSet(m_policyLevel.RootCodeGroup, m_name))
				{
					m_policyLevel.RemoveNamedPermissionSet(m_name);
				}
			}
		}

		/// <summary>
		/// Gets the permission set.
		/// </summary>
		/// <param name="p_permissionSetName">Name of the permission set.</param>
		/// <returns>The matching permission set or null if not found.</returns>
		public NamedPermissionSet GetPermissionSet(string p_permissionSetName)
		{
			foreach (NamedPermissionSet permissionSet in m_policyLevel.NamedPermissionSets)
			{
				// Names are compared case-sensitively; the first match is returned.
				if (permissionSet.Name == p_permissionSetName)
				{
					return permissionSet;
				}
			}

			return null;
		}

		/// <summary>
		/// Creates the permission set.
		/// </summary>
		/// <param name="p_name">Name of the permission set.</param>
		/// <param name="p_unrestrictedWebPermissions">True to grant all web permissions.</param>
		/// <returns>New permission set.</returns>
		public static NamedPermissionSet CreatePermissionSet(string p_name, bool p_unrestrictedWebPermissions)
		{
			// Starting from PermissionState.None means the set holds only what AddPermissions puts
			// in it.
			NamedPermissionSet permissionSet = new NamedPermissionSet(p_name, PermissionState.None);

			AddPermissions(permissionSet, p_unrestrictedWebPermissions);

			return permissionSet;
		}

		/// <summary>
		/// Adds the desired permissions.
		/// </summary>
		/// <param name="p_permissionSet">The NamedPermissionSet to amend.</param>
		/// <param name="p_unrestrictedWebPermissions">True to grant all web permissions.</param>
		public static void AddPermissions(NamedPermissionSet p_permissionSet, bool p_unrestrictedWebPermissions)
		{
			p_permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.UnmanagedCode));
			p_permissionSet.AddPermission(new PrintingPermission(PrintingPermissionLevel.AllPrinting));

			// Without this flag no web permission is added at all.
			if (p_unrestrictedWebPermissions)
			{
				p_permissionSet.AddPermission(new WebPermission(PermissionState.Unrestricted));
			}
		}

		/// <summary>
		/// Walks the tree depth first and stops at the first group that names the set; the group
		/// passed in is not itself checked, only its descendants.
		/// </summary>
		private bool CodeGroupUsesPermissionSet(CodeGroup p_codeGroupSearch, string p_name)
		{
			//check child code groups for the permission set
			foreach (CodeGroup codeGroup in p_codeGroupSearch.Children)
			{
				//has child code group been found
				if (codeGroup.PermissionSetName == p_name)
				{
					return true;
				}
				else if (CodeGroupUsesPermissionSet(codeGroup, p_name))
				{
					return true;
				}
			}

			return false;
		}

		private void ReplacePermissionSet(NamedPermissionSet p_permissionSetOld, NamedPermissionSet p_permissionSetNew)
		{
			// Old permissions are unioned into the new set, so an update never drops a permission
			// that was granted before.
			foreach (IPermission permission in p_permissionSetOld)
			{
				p_permissionSetNew.AddPermission(permission);
			}

			// Removal comes before adding because the new set has the same name as the old one.
			m_policyLevel.RemoveNamedPermissionSet(m_name);
			m_policyLevel.AddNamedPermissionSet(p_permissionSetNew);
		}
	}

}
