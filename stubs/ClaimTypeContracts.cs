// Stand-in for the claim-type service contract of the package behind
// Volo.Abp.IdentityServer.ClaimType, which no registry here serves: only the members the pages use.
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.IdentityServer.ClaimType.Dtos;

namespace Volo.Abp.IdentityServer.ClaimType
{
    public interface IIdentityServerClaimTypeAppService
    {
        Task<List<IdentityClaimTypeDto>> GetListAsync();
    }
}

namespace Volo.Abp.IdentityServer.ClaimType.Dtos
{
    public class IdentityClaimTypeDto
    {
        public string Name { get; set; }
    }
}
