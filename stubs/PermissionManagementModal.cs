// Stand-in for the permission dialog of the package behind
// Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components, which no registry here serves: the
// component and the call the pages make.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components
{
    public class PermissionManagementModal : ComponentBase
    {
        public string ProviderName { get; private set; }
        public string ProviderKey { get; private set; }

        public Task OpenAsync(string providerName, string providerKey)
        {
            ProviderName = providerName;
            ProviderKey = providerKey;
            return InvokeAsync(StateHasChanged);
        }
    }
}
