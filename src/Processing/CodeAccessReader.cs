/*
 * Reads every code access security policy level into an XmlDocument through XmlInfoWriter, writing
 * one row per level, named like "Machine Policy". Under each level row it writes a "Code Groups"
 * subtree that mirrors the code group hierarchy, plus a "Permission Sets" row listing each named
 * set and its permissions. Callers use only the static Read, which creates the reader, fills its
 * writer and returns the document.
 */
using System.Security;
using System.Security.Policy;
using System.Xml;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Reads the code access security policy levels into an XML document
	/// </summary>
	public class CodeAccessReader
	{
		/// <summary>
		/// Reads the Code Access permission set
		/// </summary>
		/// <returns>XmlDocument containing the policy levels</returns>
		public static XmlDocument Read()
		{
			CodeAccessReader car = new CodeAccessReader();
			car.ReadPolicyLevels();
			return car.ResultsDocument;
		}

		#region Private methods

		private CodeAccessReader()
		{
			m_writer = new XmlInfoWriter("CODEACCESS");
		}

		private XmlDocument ResultsDocument
		{
			get
			{
				return m_writer.ResultsDocument;
			}
		}

		private void ReadPolicyLevels()
		{
			System.Collections.IEnumerator plEnum = SecurityManager.PolicyHierarchy();
			while (plEnum.MoveNext())
			{
				// Entries that are not PolicyLevel objects are skipped rather than cast.
				if (plEnum.Current is PolicyLevel)
				{
					PolicyLevel pl = (PolicyLevel)(plEnum.Current);
					XmlNode policyNode = m_writer.CreateRowNode(null, pl.Label + " Policy", Tags.CodeAccessPolicy);
					ReadCodeGroups(pl, policyNode);
					ReadPermissionSets(pl, policyNode);
				}
			}
		}

		private void ReadCodeGroups(PolicyLevel p_policyLevel, XmlNode p_policyNode)
		{
			XmlNode codeGroupNode = m_writer.CreateRowNode(p_policyNode, "Code Groups", Tags.CodeAccessGroup);
			// The root code group gets its own row beneath the "Code Groups" row. The tree
			// therefore reads: level, then "Code Groups", then the root group, then its
			// descendants.
			ReadChildCodeGroups(p_policyLevel.RootCodeGroup, codeGroupNode);
		}

		/// <summary>
		/// Recurses depth first: each group's row holds its own fields, followed by one row for
		/// each child group.
		/// </summary>
		private void ReadChildCodeGroups(CodeGroup p_codeGroup, XmlNode p_parentNode)
		{
			XmlNode codeGroupNode = m_writer.CreateRowNode(p_parentNode, p_codeGroup.Name, Tags.CodeAccessGroup);
			ReadCodeGroup(p_codeGroup, codeGroupNode);

			foreach (CodeGroup childCodeGroup in p_codeGroup.Children)
			{
				ReadChildCodeGroups(childCodeGroup, codeGroupNode);
			}
		}

		/// <summary>
		/// Records the membership condition's type name and the properties ObjectReader reports for
		/// it. The permission set name is recorded only when the policy statement's set is a
		/// NamedPermissionSet; any other set leaves no field.
		/// </summary>
		private void ReadCodeGroup(CodeGroup p_codeGroup, XmlNode p_codeGroupNode)
		{
			if (null != p_codeGroup.MembershipCondition)
			{
				m_writer.CreateFieldNode(p_codeGroupNode, "MembershipCondition",
					p_codeGroup.MembershipCondition.GetType().Name,
					Tags.CodeAccessMembership);
				ReadPropertyNodes(p_codeGroupNode, p_codeGroup.MembershipCondition);
			}

			if (null != p_codeGroup.PolicyStatement)
			{
				if (null != p_codeGroup.PolicyStatement.PermissionSet)
				{
					NamedPermissionSet nps = p_codeGroup.PolicyStatement.PermissionSet as NamedPermissionSet;
					if (null != nps)
					{
						m_writer.CreateFieldNode(p_codeGroupNode,
							"Permission Set",
							nps.Name,
							Tags.CodeAccessPermission
							);
					}
				}
			}
		}

		private void ReadPermissionSets(PolicyLevel p_policyLevel, XmlNode p_policyNode)
		{
			XmlNode psNode = m_writer.CreateRowNode(p_policyNode, "Permission Sets", Tags.CodeAccessPermission);
			foreach (NamedPermissionSet nps in p_policyLevel.NamedPermissionSets)
			{
				XmlNode namedPSNode = m_writer.CreateRowNode(psNode, nps.Name, Tags.CodeAccessPermission);
				// Each element of the set that implements IPermission gets a row named after its
				// type, with its properties as fields beneath it. Other elements are skipped.
				System.Collections.IEnumerator pfEnum = nps.GetEnumerator();
				while (pfEnum.MoveNext())
				{
					IPermission perm = (pfEnum.Current as IPermission);
					if (null != perm)
					{
						XmlNode psfNode = m_writer.CreateRowNode(namedPSNode, perm.GetType().Name, Tags.CodeAccessPermission);
						ReadPropertyNodes(psfNode, perm);
					}
				}
			}
		}

		/// <summary>
		/// Writes one field per name returned by ObjectReader.ReadProperties, using the
		/// three-argument CreateFieldNode, which takes no tag.
		/// </summary>
		private void ReadPropertyNodes(XmlNode p_parentNode, object p_object)
		{
			System.Collections.Specialized.NameValueCollection nvi = ObjectReader.ReadProperties(p_object);
			foreach (string key in nvi.Keys)
			{
				m_writer.CreateFieldNode(p_parentNode, key, nvi[key]);
			}
		}

		#endregion // Private methods

		private XmlInfoWriter m_writer;
	}
}
