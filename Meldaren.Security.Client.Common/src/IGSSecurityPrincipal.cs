using System.Collections.Generic;
using System.Security.Principal;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Security.Client.Common
{
    /// <summary>
    /// The principal the permission demands read from Thread.CurrentPrincipal: the reconciled
    /// permissions of the signed-in user and the two flags the checks test first.
    /// </summary>
    public interface IGSSecurityPrincipal : IPrincipal
    {
        List<Permission> Permissions { get; }
        bool IsGlobalSuperAdmin { get; }
        bool IsAuthenticated { get; }
    }
}
