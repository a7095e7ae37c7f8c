// Registers what the pages need from their host in place of the modules that no registry here
// serves: MudBlazor, localization with no texts (labels show their keys), the in-memory app
// services, the message service, the permission store and policies, and the sign-in stand-in.
// The example host and the tests both call it.
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using MudBlazor.Services;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ClaimType;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.InMemory;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class StandInServiceCollectionExtensions
    {
        public static IServiceCollection AddIdentityServerPagesStandIns(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddMudServices();
            services.AddLocalization();
            services.AddSingleton(configuration);
            services.AddSingleton<IClientAppService, InMemoryClientAppService>();
            services.AddSingleton<IIdentityResourceAppService, InMemoryIdentityResourceAppService>();
            services.AddSingleton<IApiResourceAppService, InMemoryApiResourceAppService>();
            services.AddSingleton<IApiScopeAppService, InMemoryApiScopeAppService>();
            services.AddSingleton<IIdentityServerClaimTypeAppService, ConfiguredClaimTypeAppService>();
            services.AddScoped<IUiMessageService, MudUiMessageService>();
            services.AddSingleton<PermissionGrantStore>();
            services.AddAuthentication(StandInSignInHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, StandInSignInHandler>(StandInSignInHandler.SchemeName, null);
            services.AddAuthorization();
            services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
            services.AddTransient<DefaultAuthorizationService>();
            services.AddScoped<IAuthorizationService, CurrentUserAuthorizationService>();
            return services;
        }
    }
}
