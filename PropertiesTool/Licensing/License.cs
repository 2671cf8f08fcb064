/*
 * Holds the user rights, the assigned date and the expiry date of a licence; each must be set at
 * construction.
 */
using System;

namespace PropertiesTool.Licensing
{
    public class License
    {
        public required UserRights UserRights { get; set; }

        public required DateTime AssignedDate { get; set; }

        public required DateTime ExpiringDate { get; set; }
    }
}
