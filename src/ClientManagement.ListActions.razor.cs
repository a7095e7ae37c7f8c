/*
 * Drives the list side of a client-management page: it pages clients from the client service into
 * a table, resets state for the create dialog, and deletes a client after confirmation.
 * ServerReloadAsync turns table paging state into skip/take input and copies each page into the
 * clients field. OpenCreateModalAsync clears the create fields, then calls LoadClients before
 * building scope lists keyed by the freshly loaded API resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Volo.Abp.IdentityServer.IdentityResource;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement : ComponentBase
{
    private async Task LoadClients()
    {
        // Identity scope names feed the available lists of both dialogs, which are refilled
        // rather than appended to.
        var identityResources = await IdentityResourceAppService.GetAllListAsync();
        var identityScopes = identityResources.Select(x => x.Name).ToList();
        createAvailableIdentityResources.Clear();
        createAvailableIdentityResources.AddRange(identityScopes);
        availableIdentityResources.Clear();
        availableIdentityResources.AddRange(identityScopes);

        // API resources are refilled the same way; OpenCreateModalAsync reads this list right
        // after the call.
        var apiResourceList = await ApiResourceAppService.GetAllListAsync();
        apiResources.Clear();
        apiResources.AddRange(apiResourceList);
    }

    protected virtual async Task<TableData<ClientWithDetailsDto>> ServerReloadAsync(
        TableState state, 
        CancellationToken cancellationToken)
    {
        var input = new GetClientListInput
        {
            Filter = filterText,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
        };
        
        var result = await ClientAppService.GetListAsync(input);
        clients.Clear();
        clients.AddRange(result.Items);
        return new TableData<ClientWithDetailsDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    protected virtual async Task OpenCreateModalAsync()
    {
        createClient = new CreateClientDto();
        clientSecret = new ClientSecretDto()
        {
            Type = "SharedSecret"
        };
        expiration = null;
        secrets.Clear();
        // Must run before the loop below, because the scope keys come from the apiResources list
        // that LoadClients refills.
        await LoadClients();
        createAssignedIdentityResources.Clear();
        createApiResourceScopes.Clear();
        foreach (var item in apiResources)
        {
            // Each API resource starts with an empty scope selection; the indexer keeps one entry
            // per name.
            createApiResourceScopes[item.Name] = new List<string>();
        }
        
        // The dialog is shown only once its reference has been set.
        if (createDialog != null)
            await InvokeAsync(ShowCreateDialog);
    }

    protected virtual async Task DeleteClientAsync(ClientWithDetailsDto dto)
    {
        // Without canDelete the method returns silently, before any confirmation is shown.
        if (!canDelete)
        {
            return;
        }

        var confirmed = await UiMessageService.Confirm(AbpLocalizer["ClientsDeletionWarningMessage"], AbpLocalizer["AreYouSure"]);

        if (confirmed)
        {
            await ClientAppService.DeleteAsync(dto.Id);
            await UiMessageService.Success(AbpLocalizer["DeletedSuccessfully"]);
            // The table reloads only after the delete and the success message, and only if its
            // reference is set.
            if (clientTable != null)
                await InvokeAsync(ReloadClientsAfterDelete);
        }
    }
}
