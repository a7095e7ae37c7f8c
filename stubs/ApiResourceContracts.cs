// Stand-in for the API-resource service contract and DTOs of the package behind
// Volo.Abp.IdentityServer.ApiResource, which no registry here serves: only the members the pages
// use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.IdentityServer.ApiResource.Dtos;

namespace Volo.Abp.IdentityServer.ApiResource
{
    public interface IApiResourceAppService
    {
        Task<PagedResultDto<ApiResourceWithDetailsDto>> GetListAsync(GetApiResourceListInput input);
        Task<List<ApiResourceWithDetailsDto>> GetAllListAsync();
        Task<ApiResourceWithDetailsDto> GetAsync(Guid id);
        Task<ApiResourceWithDetailsDto> CreateAsync(CreateApiResourceDto input);
        Task<ApiResourceWithDetailsDto> UpdateAsync(Guid id, UpdateApiResourceDto input);
        Task DeleteAsync(Guid id);
    }
}

namespace Volo.Abp.IdentityServer.ApiResource.Dtos
{
    public class GetApiResourceListInput : PagedAndSortedResultRequestDto
    {
        public string Filter { get; set; }
    }

    public class ApiResourceWithDetailsDto : UpdateApiResourceDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
    }

    public class CreateApiResourceDto
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string AllowedAccessTokenSigningAlgorithms { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        public List<ApiResourceClaimDto> UserClaims { get; set; } = new();
    }

    public class UpdateApiResourceDto
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public string AllowedAccessTokenSigningAlgorithms { get; set; }
        public List<ApiResourceClaimDto> UserClaims { get; set; } = new();
        public List<ApiResourceScopeDto> Scopes { get; set; } = new();
        public List<ApiResourceSecretDto> Secrets { get; set; } = new();
        public List<ApiResourcePropertyDto> Properties { get; set; } = new();
    }

    public class ApiResourceClaimDto
    {
        public string Type { get; set; }
    }

    public class ApiResourceScopeDto
    {
        public string Scope { get; set; }
    }

    public class ApiResourceSecretDto
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DateTime? Expiration { get; set; }
    }

    public class ApiResourcePropertyDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
