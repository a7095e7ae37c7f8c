/*
 * These handlers move values from the component's input fields onto the client being edited, or
 * onto a separate secrets list. Each add method shows a localized warning for the first required
 * field that is blank, then skips the entry if a matching predicate already finds it in the target
 * list. Otherwise it appends a new DTO built from the inputs and resets those inputs for the next
 * entry. Claims, properties and restrictions lists are created on the first add. The cancel
 * handlers close their dialog through InvokeAsync, but only once that dialog reference is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Volo.Abp.IdentityServer.Client.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement : ComponentBase
{
    // Client claims update
    private async Task AddClientClaim()
    {
        // With no client loaded there is nothing to attach to, so the method returns without any
        // warning.
        if (clientModel == null)
        {
            return;
        }

        // Value is checked before Type, so when both are blank only the Value warning appears.
        if (string.IsNullOrWhiteSpace(claimValue))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Value"].Value]);
            return;
        }

        if (string.IsNullOrWhiteSpace(claimType))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Type"].Value]);
            return;
        }

        // Creating the list here keeps the Any and Add calls below from meeting a null Claims
        // collection.
        clientModel.Claims ??= new List<ClientClaimDto>();
        // A duplicate is dropped silently and the inputs keep their text, so the user sees nothing
        // change.
        if (clientModel.Claims.Any(IsNewClaim) == false)
        {
            clientModel.Claims.Add(new ClientClaimDto
            {
                Type = claimType,
                Value = claimValue
            });

            // The inputs are cleared only after a successful add.
            claimType = string.Empty;
            claimValue = string.Empty;
        }
    }

    /// <summary>
    /// This works on the standalone secrets list rather than clientModel, so it has no
    /// loaded-client check and can run before a client exists.
    /// </summary>
    private async Task AddClientSecret()
    {
        if (string.IsNullOrWhiteSpace(clientSecret.Value))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Value"].Value]);
            return;
        }
        
        if (string.IsNullOrWhiteSpace(clientSecret.Description))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Description"].Value]);
            return;
        }

        if (secrets.Any(IsSelectedSecret) == false)
        {
            secrets.Add(new ClientSecretDto
            {
                Type = clientSecret.Type,
                Value = clientSecret.Value,
                Description = clientSecret.Description,
                Expiration = expiration
            });

            // The input is reset to the first entry's Value as the default type, so secretTypes
            // must hold at least one entry or First throws.
            clientSecret = new ClientSecretDto
            {
                Type = secretTypes.First().Value
            };
            expiration = null;
        }
    }

    /// <summary>
    /// Refreshing does no separate reload; it only awaits Save.
    /// </summary>
    private async Task RefreshClientAsync()
    {
        await Save();
    }

    private async Task AddNewClientSecret()
    {
        if (clientModel == null)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(newSecret.Value))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Value"].Value]);
            return;
        }

        if (string.IsNullOrWhiteSpace(newSecret.Description))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Description"].Value]);
            return;
        }

        // Unlike Claims and Properties, Secrets is not created on demand, so this step requires
        // clientModel.Secrets to be non-null already.
        if (clientModel.Secrets.Any(IsNewSecret) == false)
        {
            clientModel.Secrets.Add(new ClientSecretDto
            {
                Type = newSecret.Type,
                Value = newSecret.Value,
                Description = newSecret.Description,
                Expiration = newSecretExpiration
            });

            // Type falls back to the first secret type, matching AddClientSecret, so secretTypes
            // must again be non-empty.
            newSecret = new ClientSecretDto
            {
                Type = secretTypes.First().Value
            };
            // newSecretExpiration is cleared so the next secret starts with no expiration.
            newSecretExpiration = null;
        }
    }

    // Client Properties Update
    private async Task AddClientProperty()
    {
        if (clientModel == null)
        {
            return;
        }

        // Key is validated before Value, so the Key warning wins when both are blank.
        if (string.IsNullOrWhiteSpace(newProperty.Key))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Key"].Value]);
            return;
        }

        if (string.IsNullOrWhiteSpace(newProperty.Value))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Value"].Value]);
            return;
        }

        clientModel.Properties ??= new List<ClientPropertyDto>();
        if (clientModel.Properties.Any(IsNewProperty) == false)
        {
            clientModel.Properties.Add(new ClientPropertyDto
            {
                Key = newProperty.Key,
                Value = newProperty.Value
            });

            // A fresh DTO clears both Key and Value in one step.
            newProperty = new ClientPropertyDto();
        }
    }

    // Identity Provider Restrictions Update
    private async Task AddProviderName()
    {
        if (clientModel == null)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(newRestriction))
        {
            await UiMessageService.Warn(AbpLocalizer["MissingRequiredField", AbpLocalizer["Restrictions"].Value]);
            return;
        }

        clientModel.IdentityProviderRestrictions ??= new List<string>();
        // Contains uses default string equality, which is case-sensitive, so "Abc" and "abc" are
        // kept as two separate restrictions.
        if (clientModel.IdentityProviderRestrictions.Contains(newRestriction) == false)
        {
            clientModel.IdentityProviderRestrictions.Add(newRestriction);
            newRestriction = string.Empty;
        }
    }

    private async Task CancelCreateDialogAsync()
    {
        if (createDialog is null)
        {
            return;
        }

        // InvokeAsync runs the close on the component's renderer context, which keeps UI state
        // changes on that context.
        await InvokeAsync(CloseCreateDialogOnCancel);
    }

    private async Task CancelEditDialogAsync()
    {
        if (editDialog is null)
        {
            return;
        }

        // Closing goes through CloseEditDialogOnCancel instead of CloseCreateDialogOnCancel.
        await InvokeAsync(CloseEditDialogOnCancel);
    }
}
