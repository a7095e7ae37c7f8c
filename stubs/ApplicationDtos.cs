// Stand-in for the paging DTOs of the package behind Volo.Abp.Application.Dtos, which no registry
// here serves: only the members the pages use.
using System.Collections.Generic;

namespace Volo.Abp.Application.Dtos
{
    public class PagedResultDto<T>
    {
        public long TotalCount { get; set; }
        public IReadOnlyList<T> Items { get; set; } = new List<T>();
    }

    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }
        public int MaxResultCount { get; set; } = 10;
    }
}
