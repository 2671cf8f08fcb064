using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PropertiesTool.Utils;

public static class AccessUtils
{
    /// <summary>
    /// True when a rule grants WriteData to a role the current user holds and no such rule denies
    /// it.
    /// </summary>
    public static bool CheckWriteAccess(string path)
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        var directoryInfo = new DirectoryInfo(path);
        // Explicit and inherited rules are both read, with identities resolved to account names
        // for IsInRole.
        var accessRules = directoryInfo.GetAccessControl().GetAccessRules(true, true, typeof(NTAccount));
        var result = false;

        foreach (FileSystemAccessRule rule in accessRules)
        {
            if (principal.IsInRole(rule.IdentityReference.Value) &&
                (rule.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
            {
                if (rule.AccessControlType == AccessControlType.Deny)
                    return false;
                result = true;
            }
        }

        return result;
    }
}
