using System;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// This class installs and removes code groups.
	/// </summary>
	internal class CodeGroupInstaller
	{
		/// <summary>
		/// Public key blob of the key used to sign the client assemblies, the one that the CASPOL
		/// script names in hex.
		/// </summary>
		private static readonly byte[] StrongNamePublicKey = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(CaspolGenerator.m_strongNameKey).Value;

		/// <summary>
		/// Both fields are set only by the constructor and never replaced, so every install and
		/// uninstall call on one instance works against the same policy level and zone.
		/// </summary>
		private PolicyLevel m_policyLevel = null;
		private SecurityZone m_zone = SecurityZone.NoZone;

		/// <summary>
		/// Initializes a new instance of the CodeGroupInstaller class.
		/// </summary>
		/// <param name="p_policyLevel">Policy level used to search and obtain the parent code group.</param>
		/// <param name="p_zone">Security zone for the parent code group.</param>
		public CodeGroupInstaller(PolicyLevel p_policyLevel, SecurityZone p_zone)
		{
			m_policyLevel = p_policyLevel;
			m_zone = p_zone;
		}

		/// <summary>
		/// Installs the strong name code group.
		/// </summary>
		/// <param name="p_codeGroupName">Name of the code group.</param>
		/// <param name="p_permissionSet">The permission set to use on the matching policy statement.</param>
		public void InstallStrongName(string p_codeGroupName, NamedPermissionSet p_permissionSet)
		{
			// Throws before anything is changed when the zone's code group is missing, so a failed
			// lookup leaves the policy level untouched.
			CodeGroup parentCodeGroup = GetParentCodeGroup();
			PolicyStatement policyStatement = new PolicyStatement(p_permissionSet);
			CodeGroup codeGroup = new UnionCodeGroup(new StrongNameMembershipCondition(new StrongNamePublicKeyBlob(StrongNamePublicKey), null, null), policyStatement);

			// Uninstall finds this group by name alone, so the same name must be passed to both
			// calls.
			codeGroup.Name = p_codeGroupName;
			codeGroup.Description = "DealAxis strong name code group";

			// Calling this twice with the same name adds a second child; nothing here checks for
			// an existing group first.
			parentCodeGroup.AddChild(codeGroup);

			//force trusted sites level to update
			m_policyLevel.RootCodeGroup.RemoveChild(parentCodeGroup);
			// The zone group is taken off the root and put back so the root sees the changed child
			// list; the order matters, as adding before removing would leave no net change.
			m_policyLevel.RootCodeGroup.AddChild(parentCodeGroup);
		}

		/// <summary>
		/// Uninstalls the strong name code group.
		/// </summary>
		/// <param name="p_codeGroupName">Name of the code group.</param>
		public void UninstallStrongName(string p_codeGroupName)
		{
			CodeGroup parentCodeGroup = GetParentCodeGroup();

			// A group that is not found is skipped, so uninstalling twice or before any install
			// does not throw.
			RemoveCodeGroup(p_codeGroupName, parentCodeGroup);

			//force trusted sites level to update
			m_policyLevel.RootCodeGroup.RemoveChild(parentCodeGroup);
			m_policyLevel.RootCodeGroup.AddChild(parentCodeGroup);
		}

		/// <summary>
		/// Installs the site code groups.
		/// </summary>
		/// <param name="p_permissionSet">The permission set to use on the matching policy statement.</param>
		/// <param name="p_localIntranetPermissionSet">The permission set to use on the matching policy statement for Local Intranet.</param>
		/// <param name="p_site">Site used to match the code group.</param>
		public void InstallSite(NamedPermissionSet p_permissionSet, NamedPermissionSet p_localIntranetPermissionSet, string p_site)
		{
			CodeGroup parentCodeGroup = GetParentCodeGroup();

			InstallSite(p_site, p_site, p_permissionSet, parentCodeGroup);
			// The second group matches the same site but is named with the "_LocalIntranet"
			// suffix, e.g. site "example.com" gives groups "example.com" and
			// "example.com_LocalIntranet"; UninstallSite relies on that same suffix.
			InstallSite(p_site + "_LocalIntranet", p_site, p_localIntranetPermissionSet, parentCodeGroup);

			//force trusted sites level to update
			m_policyLevel.RootCodeGroup.RemoveChild(parentCodeGroup);
			m_policyLevel.RootCodeGroup.AddChild(parentCodeGroup);
		}

		/// <summary>
		/// Uninstalls the site code groups.
		/// </summary>
		/// <param name="p_site">The site used to remove the code groups.</param>
		public void UninstallSite(string p_site)
		{
			CodeGroup parentCodeGroup = GetParentCodeGroup();

			// Both names are removed independently, so a half-installed pair is still cleaned up.
			RemoveCodeGroup(p_site, parentCodeGroup);
			RemoveCodeGroup(p_site + "_LocalIntranet", parentCodeGroup);

			//force trusted sites level to update
			m_policyLevel.RootCodeGroup.RemoveChild(parentCodeGroup);
			m_policyLevel.RootCodeGroup.AddChild(parentCodeGroup);
		}

		private void InstallSite(string p_codeGroupName, string p_site, NamedPermissionSet p_permissionSet, CodeGroup p_parentCodeGroup)
		{
			PolicyStatement policyStatement = new PolicyStatement(p_permissionSet);
			// A union group adds its own permission set to whatever else the parent grants for
			// matching code.
			CodeGroup codeGroup = new UnionCodeGroup(new SiteMembershipCondition(p_site), policyStatement);

			codeGroup.Name = p_codeGroupName;
			codeGroup.Description = "DealAxis site code group";
		
			p_parentCodeGroup.AddChild(codeGroup);
		}

		private void RemoveCodeGroup(string p_name, CodeGroup p_parentCodeGroup)
		{
			// Only direct children of the parent are searched, not deeper descendants.
			CodeGroup codeGroup = GetCodeGroup(p_parentCodeGroup, p_name);

			if (codeGroup != null)
			{
				p_parentCodeGroup.RemoveChild(codeGroup);
			}
		}

		private CodeGroup GetParentCodeGroup()
		{
			// Any zone other than the three below leaves the name empty, and the lookup then fails
			// with the exception further down unless a child group really has an empty name.
			string codeGroupName = string.Empty;

			switch (m_zone)
			{
				case System.Security.SecurityZone.Intranet:
					codeGroupName = "LocalIntranet_Zone";
					break;
				case System.Security.SecurityZone.Internet:
					codeGroupName = "Internet_Zone";
					break;
				case System.Security.SecurityZone.Trusted:
					codeGroupName = "Trusted_Zone";
					break;
			}

			CodeGroup codeGroup = GetCodeGroup(m_policyLevel.RootCodeGroup, codeGroupName);

			if (codeGroup == null)
			{
				throw new Exception(string.Format("Unable to locate the root '{0}' code group", codeGroupName));
			}

			return codeGroup;
		}

		private CodeGroup GetCodeGroup(CodeGroup p_parentCodeGroup, string p_codeGroupName)
		{
			// The first child with a matching name wins; names are compared case-sensitively.
			foreach (CodeGroup codeGroup in p_parentCodeGroup.Children)
			{
				if (codeGroup.Name == p_codeGroupName)
				{
					return codeGroup;
				}
			}

			return null;
		}
	}
}
