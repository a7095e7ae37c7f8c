// Stand-in for the permission checks of the package behind Volo.Abp.Authorization, which no
// registry here serves: IsGrantedAsync evaluates the named policy for the current principal, and
// PermissionGrantStore holds the grants per permission, provider name and provider key.
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.AspNetCore.Authorization
{
    public static class AuthorizationServiceExtensions
    {
        public static async Task<bool> IsGrantedAsync(this IAuthorizationService authorizationService, string policyName)
        {
            var user = Thread.CurrentPrincipal as ClaimsPrincipal ?? new ClaimsPrincipal();
            return (await authorizationService.AuthorizeAsync(user, policyName)).Succeeded;
        }
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    public class PermissionGrantStore
    {
        private readonly HashSet<(string Name, string ProviderName, string ProviderKey)> grants = new();

        public bool IsGranted(string name, string providerName, string providerKey)
        {
            lock (grants) return grants.Contains((name, providerName, providerKey));
        }

        public void Set(string name, string providerName, string providerKey, bool isGranted)
        {
            lock (grants)
            {
                if (isGranted) grants.Add((name, providerName, providerKey));
                else grants.Remove((name, providerName, providerKey));
            }
        }
    }
}
