/*
 * Saves edits to the selected client and loads the current user's client permissions. Save checks
 * the edit form, merges identity-resource and API-resource scopes, copies clientModel into an
 * UpdateClientDto and sends it for selectedClientId. After the update call returns it shows a
 * success message, closes the edit dialog and reloads the client table. SetPermissionsAsync fills
 * the four can* flags from permission checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.IdentityServer.Client.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement : ComponentBase
{
    /// <summary>
    /// Any validation failure or null model ends the save before any request is sent.
    /// </summary>
    public async Task Save()
    {
        // With no client loaded there is nothing to map into the update input.
        if (clientModel == null)
        {
            return;
        }

        // When the form reference is unset, validation is skipped and the model is sent as it
        // stands.
        if (editForm != null)
        {
            await editForm.ValidateAsync();
            if (!editForm.IsValid)
            {
                return;
            }
        }

        // ToList makes a new list, so AddRange does not change assignedIdentityResources. For
        // example, 2 identity resources plus entries holding 1 and 3 API scopes give 6 scopes,
        // with duplicates kept.
        var scopes = assignedIdentityResources.ToList();
        scopes.AddRange(apiResourceScopes.SelectMany(x => x.Value));

        var updateInput = new UpdateClientDto
        {
            ClientName = clientModel.ClientName,
            Description = clientModel.Description,
            ClientUri = clientModel.ClientUri,
            LogoUri = clientModel.LogoUri,
            Enabled = clientModel.Enabled,
            RequireConsent = clientModel.RequireConsent,
            RequireRequestObject = clientModel.RequireRequestObject,
            AllowRememberConsent = clientModel.AllowRememberConsent,
            AllowOfflineAccess = clientModel.AllowOfflineAccess,
            AllowAccessTokensViaBrowser = clientModel.AllowAccessTokensViaBrowser,
            RequirePkce = clientModel.RequirePkce,
            RequireClientSecret = clientModel.RequireClientSecret,
            FrontChannelLogoutUri = clientModel.FrontChannelLogoutUri,
            FrontChannelLogoutSessionRequired = clientModel.FrontChannelLogoutSessionRequired,
            BackChannelLogoutUri = clientModel.BackChannelLogoutUri,
            BackChannelLogoutSessionRequired = clientModel.BackChannelLogoutSessionRequired,
            AllowedIdentityTokenSigningAlgorithms = clientModel.AllowedIdentityTokenSigningAlgorithms,
            EnableLocalLogin = clientModel.EnableLocalLogin,
            IncludeJwtId = clientModel.IncludeJwtId,
            AlwaysSendClientClaims = clientModel.AlwaysSendClientClaims,
            PairWiseSubjectSalt = clientModel.PairWiseSubjectSalt,
            AccessTokenLifetime = clientModel.AccessTokenLifetime,
            AccessTokenType = clientModel.AccessTokenType,
            ConsentLifetime = clientModel.ConsentLifetime,
            UserSsoLifetime = clientModel.UserSsoLifetime,
            UserCodeType = clientModel.UserCodeType,
            DeviceCodeLifetime = clientModel.DeviceCodeLifetime,
            ClientSecrets = clientModel.Secrets.ToArray(),
            Claims = clientModel.Claims.ToArray(),
            Properties = clientModel.Properties.ToArray(),
            AllowedGrantTypes = clientModel.GrantTypes.ToArray(),
            IdentityProviderRestrictions = clientModel.IdentityProviderRestrictions.ToArray(),
            Scopes = scopes.ToArray(),
            AllowedCorsOrigins = clientModel.CorsOrigins.ToArray(),
            RedirectUris = clientModel.RedirectUris.ToArray(),
            PostLogoutRedirectUris = clientModel.PostLogoutRedirectUris.ToArray()
        };
        // If this call throws, the success message, dialog close and table reload below do not
        // run.
        await ClientAppService.UpdateAsync(selectedClientId, updateInput);
        await UiMessageService.Success(AbpLocalizer["SavedSuccessfully"]);
        if (editDialog != null)
        {
            // InvokeAsync runs the close on the component's render dispatcher.
            await InvokeAsync(CloseEditDialog);
        }

        // The list is reloaded only when the table has been rendered and its reference set.
        if (clientTable != null)
        {
            await InvokeAsync(ReloadClientsAfterUpdate);
        }
    }

    /// <summary>
    /// Runs four checks one after another, and each result overwrites its flag. Because the method
    /// is virtual, a derived component can change how the flags are set.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        canCreateClient = await AuthorizationService
            .IsGrantedAsync("IdentityServer.Client.Create");
        canEdit = await AuthorizationService
            .IsGrantedAsync("IdentityServer.Client.Update");
        canDelete = await AuthorizationService
            .IsGrantedAsync("IdentityServer.Client.Delete");
        canManagePermissions = await AuthorizationService
            .IsGrantedAsync("IdentityServer.Client.ManagePermissions");
    }
}
