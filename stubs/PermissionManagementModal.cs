// Stand-in for the permission dialog of the package behind
// Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components, which no registry here serves: a
// MudDialog with a checkbox per known permission showing its grant for the provider name and key
// it was opened with; Save stores the changes in PermissionGrantStore, Cancel drops them.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Volo.Abp.Authorization.Permissions;

namespace Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components
{
    public class PermissionManagementModal : ComponentBase
    {
        [Inject] private PermissionGrantStore Store { get; set; }

        private MudDialog dialog;
        private Dictionary<string, bool> granted = new();

        public string ProviderName { get; private set; }
        public string ProviderKey { get; private set; }

        public async Task OpenAsync(string providerName, string providerKey)
        {
            ProviderName = providerName;
            ProviderKey = providerKey;
            granted = Store.Names.ToDictionary(x => x, x => Store.IsGranted(x, providerName, providerKey));
            StateHasChanged();
            await dialog.ShowAsync();
        }

        private async Task SaveAsync()
        {
            foreach (var (name, isGranted) in granted)
            {
                Store.Set(name, ProviderName, ProviderKey, isGranted);
            }

            await dialog.CloseAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "TitleContent", (RenderFragment)(b => b.AddContent(2, $"Permissions - {ProviderKey}")));
            builder.AddComponentParameter(3, "DialogContent", (RenderFragment)(b =>
            {
                foreach (var name in granted.Keys)
                {
                    b.OpenComponent<MudCheckBox<bool>>(4);
                    b.SetKey(name);
                    b.AddComponentParameter(5, "Label", name);
                    b.AddComponentParameter(6, "Value", granted[name]);
                    b.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => granted[name] = v));
                    b.CloseComponent();
                }
            }));
            builder.AddComponentParameter(8, "DialogActions", (RenderFragment)(b =>
            {
                b.OpenComponent<MudButton>(9);
                b.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => dialog.CloseAsync()));
                b.AddComponentParameter(11, "ChildContent", (RenderFragment)(c => c.AddContent(12, "Cancel")));
                b.CloseComponent();
                b.OpenComponent<MudButton>(13);
                b.AddComponentParameter(14, "Color", Color.Primary);
                b.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                b.AddComponentParameter(16, "ChildContent", (RenderFragment)(c => c.AddContent(17, "Save")));
                b.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(18, x => dialog = (MudDialog)x);
            builder.CloseComponent();
        }
    }
}
