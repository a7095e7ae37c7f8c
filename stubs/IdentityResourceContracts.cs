// Stand-in for the identity-resource service contract and DTOs of the package behind
// Volo.Abp.IdentityServer.IdentityResource, which no registry here serves: only the members the
// pages use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;

namespace Volo.Abp.IdentityServer.IdentityResource
{
    public interface IIdentityResourceAppService
    {
        Task<PagedResultDto<IdentityResourceWithDetailsDto>> GetListAsync(GetIdentityResourceListInput input);
        Task<List<IdentityResourceWithDetailsDto>> GetAllListAsync();
        Task<IdentityResourceWithDetailsDto> GetAsync(Guid id);
        Task<IdentityResourceWithDetailsDto> CreateAsync(CreateIdentityResourceDto input);
        Task<IdentityResourceWithDetailsDto> UpdateAsync(Guid id, UpdateIdentityResourceDto input);
        Task DeleteAsync(Guid id);
    }
}

namespace Volo.Abp.IdentityServer.IdentityResource.Dtos
{
    public class GetIdentityResourceListInput : PagedAndSortedResultRequestDto
    {
        public string Filter { get; set; }
    }

    public class IdentityResourceWithDetailsDto : CreateIdentityResourceDto
    {
        public Guid Id { get; set; }
    }

    public class CreateIdentityResourceDto : UpdateIdentityResourceDto
    {
    }

    public class UpdateIdentityResourceDto
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        public List<IdentityResourceClaimDto> UserClaims { get; set; } = new();
        public List<IdentityResourcePropertyDto> Properties { get; set; } = new();
    }

    public class IdentityResourceClaimDto
    {
        public string Type { get; set; }
    }

    public class IdentityResourcePropertyDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
