using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PropertiesTool.Utils;

public static class AccessUtils
{
    /// <summary>
    /// True as soon as one rule grants WriteData to a role the current user holds; deny rules are
    /// not weighed, so a grant can win even when a deny also applies.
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
                result = true;
                break;
            }
        }

        return result;
    }
}
