// Stand-in for the API-scope service contract and DTOs of the package behind
// Volo.Abp.IdentityServer.ApiScope, which no registry here serves: only the members the pages use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.IdentityServer.ApiScope.Dtos;

namespace Volo.Abp.IdentityServer.ApiScope
{
    public interface IApiScopeAppService
    {
        Task<PagedResultDto<ApiScopeWithDetailsDto>> GetListAsync(GetApiScopeListInput input);
        Task<List<ApiScopeWithDetailsDto>> GetAllListAsync();
        Task<ApiScopeWithDetailsDto> GetAsync(Guid id);
        Task<ApiScopeWithDetailsDto> CreateAsync(CreateApiScopeDto input);
        Task<ApiScopeWithDetailsDto> UpdateAsync(Guid id, UpdateApiScopeDto input);
        Task DeleteAsync(Guid id);
    }
}

namespace Volo.Abp.IdentityServer.ApiScope.Dtos
{
    public class GetApiScopeListInput : PagedAndSortedResultRequestDto
    {
        public string Filter { get; set; }
    }

    public class ApiScopeWithDetailsDto : CreateApiScopeDto
    {
        public Guid Id { get; set; }
    }

    public class CreateApiScopeDto : UpdateApiScopeDto
    {
        public string Name { get; set; }
    }

    public class UpdateApiScopeDto
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        public List<ApiScopeClaimDto> UserClaims { get; set; } = new();
        public List<ApiScopePropertyDto> Properties { get; set; } = new();
    }

    public class ApiScopeClaimDto
    {
        public string Type { get; set; }
    }

    public class ApiScopePropertyDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
