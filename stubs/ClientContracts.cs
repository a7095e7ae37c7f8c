// Stand-in for the client service contract and DTOs of the package behind
// Volo.Abp.IdentityServer.Client, which no registry here serves: only the members the pages use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.IdentityServer.Client.Dtos;

namespace Volo.Abp.IdentityServer.Client
{
    public interface IClientAppService
    {
        Task<PagedResultDto<ClientWithDetailsDto>> GetListAsync(GetClientListInput input);
        Task<ClientWithDetailsDto> GetAsync(Guid id);
        Task<ClientWithDetailsDto> CreateAsync(CreateClientDto input);
        Task<ClientWithDetailsDto> UpdateAsync(Guid id, UpdateClientDto input);
        Task DeleteAsync(Guid id);
    }
}

namespace Volo.Abp.IdentityServer.Client.Dtos
{
    public class GetClientListInput : PagedAndSortedResultRequestDto
    {
        public string Filter { get; set; }
    }

    public class ClientWithDetailsDto : ClientSettingsDto
    {
        public Guid Id { get; set; }
        public string ClientId { get; set; }
        public List<ClientSecretDto> ClientSecrets { get; set; } = new();
        public List<ClientClaimDto> Claims { get; set; } = new();
        public List<ClientPropertyDto> Properties { get; set; } = new();
        public List<ClientGrantTypeDto> AllowedGrantTypes { get; set; } = new();
        public List<ClientIdPRestrictionDto> IdentityProviderRestrictions { get; set; } = new();
        public List<ClientRedirectUriDto> RedirectUris { get; set; } = new();
        public List<ClientPostLogoutRedirectUriDto> PostLogoutRedirectUris { get; set; } = new();
        public List<ClientCorsOriginDto> AllowedCorsOrigins { get; set; } = new();
        public List<ClientScopeDto> AllowedScopes { get; set; } = new();
    }

    /// <summary>
    /// The settings a client is read with and updated with.
    /// </summary>
    public class ClientSettingsDto
    {
        public string ClientName { get; set; }
        public string Description { get; set; }
        public string ClientUri { get; set; }
        public string LogoUri { get; set; }
        public bool Enabled { get; set; }
        public bool RequireConsent { get; set; }
        public bool RequireRequestObject { get; set; }
        public bool AllowRememberConsent { get; set; }
        public bool AllowOfflineAccess { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; }
        public bool RequirePkce { get; set; }
        public bool RequireClientSecret { get; set; }
        public string FrontChannelLogoutUri { get; set; }
        public bool FrontChannelLogoutSessionRequired { get; set; }
        public string BackChannelLogoutUri { get; set; }
        public bool BackChannelLogoutSessionRequired { get; set; }
        public string AllowedIdentityTokenSigningAlgorithms { get; set; }
        public bool EnableLocalLogin { get; set; }
        public bool IncludeJwtId { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public string PairWiseSubjectSalt { get; set; }
        public int AccessTokenLifetime { get; set; }
        public int AccessTokenType { get; set; }
        public int? ConsentLifetime { get; set; }
        public int? UserSsoLifetime { get; set; }
        public string UserCodeType { get; set; }
        public int DeviceCodeLifetime { get; set; }
    }

    public class CreateClientDto
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string Description { get; set; }
        public string ClientUri { get; set; }
        public string LogoUri { get; set; }
        public bool RequireConsent { get; set; }
        public string CallbackUrl { get; set; }
        public string LogoutUrl { get; set; }
        public string[] Scopes { get; set; }
        public ClientSecretDto[] Secrets { get; set; }
    }

    public class UpdateClientDto : ClientSettingsDto
    {
        public ClientSecretDto[] ClientSecrets { get; set; }
        public ClientClaimDto[] Claims { get; set; }
        public ClientPropertyDto[] Properties { get; set; }
        public string[] AllowedGrantTypes { get; set; }
        public string[] IdentityProviderRestrictions { get; set; }
        public string[] Scopes { get; set; }
        public string[] AllowedCorsOrigins { get; set; }
        public string[] RedirectUris { get; set; }
        public string[] PostLogoutRedirectUris { get; set; }
    }

    public class ClientSecretDto
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DateTime? Expiration { get; set; }
    }

    public class ClientClaimDto
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class ClientPropertyDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ClientGrantTypeDto
    {
        public string GrantType { get; set; }
    }

    public class ClientIdPRestrictionDto
    {
        public string Provider { get; set; }
    }

    public class ClientRedirectUriDto
    {
        public string RedirectUri { get; set; }
    }

    public class ClientPostLogoutRedirectUriDto
    {
        public string PostLogoutRedirectUri { get; set; }
    }

    public class ClientCorsOriginDto
    {
        public string Origin { get; set; }
    }

    public class ClientScopeDto
    {
        public string Scope { get; set; }
    }
}
