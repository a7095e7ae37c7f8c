// Stand-in for the permission system of the packages behind Volo.Abp.Authorization and its
// permission management, which no registry here serves: PermissionGrantStore holds the grants per
// permission, provider name and provider key, with the known permission names from configuration
// all granted to the stand-in user at start; PermissionPolicyProvider makes each permission name a
// policy that passes when the store grants it to the signed-in user; IsGrantedAsync evaluates the
// named policy for that user. StandInSignInHandler is a sign-in stand-in: it signs every request in
// as the configured user.
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Authorization.Permissions;

namespace Microsoft.AspNetCore.Authorization
{
    public static class AuthorizationServiceExtensions
    {
        public static async Task<bool> IsGrantedAsync(this IAuthorizationService authorizationService, string policyName)
        {
            var user = await ((CurrentUserAuthorizationService)authorizationService).GetCurrentUserAsync();
            return (await authorizationService.AuthorizeAsync(user, policyName)).Succeeded;
        }
    }

    /// <summary>
    /// The authorization service, which also knows the signed-in user for IsGrantedAsync.
    /// </summary>
    public class CurrentUserAuthorizationService(DefaultAuthorizationService inner, AuthenticationStateProvider authenticationStateProvider)
        : IAuthorizationService
    {
        public async Task<ClaimsPrincipal> GetCurrentUserAsync() => (await authenticationStateProvider.GetAuthenticationStateAsync()).User;

        public Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object resource, IEnumerable<IAuthorizationRequirement> requirements) =>
            inner.AuthorizeAsync(user, resource, requirements);

        public Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object resource, string policyName) =>
            inner.AuthorizeAsync(user, resource, policyName);
    }

    public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options, PermissionGrantStore store)
        : DefaultAuthorizationPolicyProvider(options)
    {
        public override Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
            Task.FromResult(new AuthorizationPolicyBuilder()
                .RequireAssertion(context => store.IsGranted(policyName, PermissionGrantStore.UserProvider, context.User.Identity?.Name))
                .Build());
    }

    public class StandInSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
    {
        public const string SchemeName = "StandIn";

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, configuration["StandIns:UserName"])], SchemeName);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
        }
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    public class PermissionGrantStore
    {
        public const string UserProvider = "U";

        private readonly HashSet<(string Name, string ProviderName, string ProviderKey)> grants = new();

        public PermissionGrantStore(IConfiguration configuration)
        {
            Names = configuration.GetSection("StandIns:Permissions").Get<string[]>() ?? [];
            foreach (var name in Names)
            {
                Set(name, UserProvider, configuration["StandIns:UserName"], true);
            }
        }

        /// <summary>
        /// The known permission names.
        /// </summary>
        public IReadOnlyList<string> Names { get; }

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
