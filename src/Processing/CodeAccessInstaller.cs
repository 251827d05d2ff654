/*
 * Applies code access security changes to the Machine policy level in memory and writes them out
 * only when Save is called. The constructor finds that level once, and every install or uninstall
 * call works on that same PolicyLevel object through PermissionSetInstaller and
 * CodeGroupInstaller. A typical install calls InstallPermissionSet first, passes the returned set
 * to the LocalIntranet, Internet and Trusted methods, and then calls Save. The uninstall methods
 * need only the stored name and the site lists.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Policy;

namespace Evnovio.DealAxis.Client.Processing
{
    /// <summary>
    /// Installs or uninstalls code access security policy
    /// </summary>
    public class CodeAccessInstaller
    {
        public CodeAccessInstaller(string p_permissionSetName, bool p_unrestrictedWebPermissions)
        {
            // Throws during construction if no Machine level is found, so every instance holds
            // one.
            m_policyLevel = this.GetMachinePolicyLevel();
            m_permissionSetName = p_permissionSetName;
            m_unrestrictedWebPermissions = p_unrestrictedWebPermissions;
        }

        /// <summary>
        /// Builds the permission set from the stored name and flag alone, through a static call
        /// that is not given m_policyLevel, and returns its XML text.
        /// </summary>
        public string GetPermissionSetXml()
        {
            return PermissionSetInstaller.CreatePermissionSet(m_permissionSetName, m_unrestrictedWebPermissions).ToXml().ToString();
        }

        public NamedPermissionSet InstallPermissionSet()
        {
            PermissionSetInstaller permissionSetInstaller = new PermissionSetInstaller(m_policyLevel, m_permissionSetName);
            return permissionSetInstaller.Create(m_unrestrictedWebPermissions);
        }

        public void InstallLocalIntranet(NamedPermissionSet p_permissionSet)
        {
            CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Intranet);
            codeGroupInstaller.InstallStrongName(m_permissionSetName, p_permissionSet);
        }

        /// <summary>
        /// The LocalIntranet set is looked up once before the loop and shared by every site. A
        /// missing set therefore throws before any site is installed, even when the list is empty.
        /// </summary>
        public void InstallInternet(NamedPermissionSet p_permissionSet, List<string> p_internetUrls)
        {
            PermissionSetInstaller permissionSetInstaller = new PermissionSetInstaller(m_policyLevel, m_permissionSetName);
            NamedPermissionSet localIntranet = permissionSetInstaller.GetPermissionSet("LocalIntranet");

            if (null == localIntranet)
                throw new Exception("Unable to locate the LocalIntranet permission set");

            foreach (string site in p_internetUrls)
            {
                // A fresh installer is created for each site, and all of them modify the same
                // policy level object.
                CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Internet);
                codeGroupInstaller.InstallSite(p_permissionSet, localIntranet, site);
            }
        }

        /// <summary>
        /// Follows the same steps as InstallInternet, using the Trusted zone.
        /// </summary>
        public void InstallTrusted(NamedPermissionSet p_permissionSet, List<string> p_trustedUrls)
        {
            PermissionSetInstaller permissionSetInstaller = new PermissionSetInstaller(m_policyLevel, m_permissionSetName);
            NamedPermissionSet localIntranet = permissionSetInstaller.GetPermissionSet("LocalIntranet");

            if (null == localIntranet)
                throw new Exception("Unable to locate the LocalIntranet permission set");

            foreach (string site in p_trustedUrls)
            {
                CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Trusted);
                codeGroupInstaller.InstallSite(p_permissionSet, localIntranet, site);
            }
        }

        public void UninstallPermissionSet()
        {
            PermissionSetInstaller permissionSetInstaller = new PermissionSetInstaller(m_policyLevel, m_permissionSetName);
            permissionSetInstaller.Remove();
        }

        public void UninstallLocalIntranet()
        {
            CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Intranet);
            codeGroupInstaller.UninstallStrongName(m_permissionSetName);
        }

        /// <summary>
        /// Unlike the install methods, no LocalIntranet lookup is made here, so uninstalling does
        /// not depend on that set existing. An empty list changes nothing.
        /// </summary>
        public void UninstallInternet(List<string> p_internetUrls)
        {
            foreach (string site in p_internetUrls)
            {
                CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Internet);
                codeGroupInstaller.UninstallSite(site);
            }
        }

        public void UninstallTrusted(List<string> p_trustedUrls)
        {
            foreach (string site in p_trustedUrls)
            {
                CodeGroupInstaller codeGroupInstaller = new CodeGroupInstaller(m_policyLevel, SecurityZone.Trusted);
                codeGroupInstaller.UninstallSite(site);
            }
        }

        /// <summary>
        /// Persists every change made through this instance. Without this call, the changes exist
        /// only in the loaded PolicyLevel object.
        /// </summary>
        public void Save()
        {
            SecurityManager.SavePolicyLevel(m_policyLevel);
        }

        /// <summary>
        /// Walks SecurityManager.PolicyHierarchy and returns the first level labelled exactly
        /// "Machine". Entries that are not PolicyLevel objects are skipped, and running out of
        /// entries throws.
        /// </summary>
        private PolicyLevel GetMachinePolicyLevel()
        {
            System.Collections.IEnumerator ph = SecurityManager.PolicyHierarchy();

            while (ph.MoveNext())
            {
                PolicyLevel pl = ph.Current as PolicyLevel;
                if (null != pl && "Machine" == pl.Label)
                    return pl;
            }

            throw new Exception("Unable to locate the Machine policy level");
        }

        private PolicyLevel m_policyLevel;
        private string m_permissionSetName;
        private bool m_unrestrictedWebPermissions;
    }
}
