/*
 * Loads a client into an edit dialog, opens a permission modal, and creates a new client, all on
 * one page component. For editing, EditEntityAsync fetches the full client by id and copies it
 * into a ClientEditModel. It then clears the add-item inputs and reloads clients. Next it splits
 * the client's allowed scopes between the assigned identity resources and a per-API-resource map,
 * and finally shows the dialog. CreateEntityAsync validates the create form, fills the create
 * DTO's scopes and secrets from page state, saves it, then closes the dialog and reloads the
 * table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Volo.Abp.Application.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement
{
    /// <summary>
    /// Does nothing when canEdit is false. Only dto.Id is used; every other value comes from a
    /// fresh GetAsync call, not from the row that was clicked.
    /// </summary>
    protected virtual async Task EditEntityAsync(ClientWithDetailsDto dto)
    {
        if (!canEdit)
        {
            return;
        }

        var editingDto = await ClientAppService.GetAsync(dto.Id);
        // Records which client the dialog is editing, separately from clientModel, which has no id
        // field.
        selectedClientId = editingDto.Id;

        // Null collections from the service become empty lists so the dialog can bind and append
        // without null checks. Child objects are flattened to plain strings; for example, one
        // AllowedGrantTypes entry with GrantType "client_credentials" becomes
        // ["client_credentials"]. ToList builds new lists, so adding or removing items in the
        // dialog changes clientModel's lists, not editingDto's collections.
        clientModel = new ClientEditModel
        {
            ClientName = editingDto.ClientName,
            Description = editingDto.Description,
            ClientUri = editingDto.ClientUri,
            LogoUri = editingDto.LogoUri,
            Enabled = editingDto.Enabled,
            RequireConsent = editingDto.RequireConsent,
            RequireRequestObject = editingDto.RequireRequestObject,
            AllowRememberConsent = editingDto.AllowRememberConsent,
            AllowOfflineAccess = editingDto.AllowOfflineAccess,
            AllowAccessTokensViaBrowser = editingDto.AllowAccessTokensViaBrowser,
            RequirePkce = editingDto.RequirePkce,
            RequireClientSecret = editingDto.RequireClientSecret,
            FrontChannelLogoutUri = editingDto.FrontChannelLogoutUri,
            FrontChannelLogoutSessionRequired = editingDto.FrontChannelLogoutSessionRequired,
            BackChannelLogoutUri = editingDto.BackChannelLogoutUri,
            BackChannelLogoutSessionRequired = editingDto.BackChannelLogoutSessionRequired,
            AllowedIdentityTokenSigningAlgorithms = editingDto.AllowedIdentityTokenSigningAlgorithms,
            EnableLocalLogin = editingDto.EnableLocalLogin,
            IncludeJwtId = editingDto.IncludeJwtId,
            AlwaysSendClientClaims = editingDto.AlwaysSendClientClaims,
            PairWiseSubjectSalt = editingDto.PairWiseSubjectSalt,
            AccessTokenLifetime = editingDto.AccessTokenLifetime,
            AccessTokenType = editingDto.AccessTokenType,
            ConsentLifetime = editingDto.ConsentLifetime,
            UserSsoLifetime = editingDto.UserSsoLifetime,
            UserCodeType = editingDto.UserCodeType,
            DeviceCodeLifetime = editingDto.DeviceCodeLifetime,
            Secrets = editingDto.ClientSecrets?.ToList() ?? new List<ClientSecretDto>(),
            Claims = editingDto.Claims?.ToList() ?? new List<ClientClaimDto>(),
            Properties = editingDto.Properties?.ToList() ?? new List<ClientPropertyDto>(),
            GrantTypes = editingDto.AllowedGrantTypes?.Select(x => x.GrantType).ToList() ?? new List<string>(),
            IdentityProviderRestrictions = editingDto.IdentityProviderRestrictions?.Select(x => x.Provider).ToList() ?? new List<string>(),
            RedirectUris = editingDto.RedirectUris?.Select(x => x.RedirectUri).ToList() ?? new List<string>(),
            PostLogoutRedirectUris = editingDto.PostLogoutRedirectUris?.Select(x => x.PostLogoutRedirectUri).ToList() ?? new List<string>(),
            CorsOrigins = editingDto.AllowedCorsOrigins?.Select(x => x.Origin).ToList() ?? new List<string>()
        };

        // Resets every add-item input so values typed while editing an earlier client do not carry
        // over. A new secret starts as type "SharedSecret", and the grant type picker starts at
        // "authorization_code".
        newSecret = new ClientSecretDto() { Type = "SharedSecret" };
        newSecretExpiration = null;
        redirectUriInput = string.Empty;
        postLogoutRedirectUriInput = string.Empty;
        corsOriginInput = string.Empty;
        claimType = string.Empty;
        claimValue = string.Empty;
        selectedGrantType = "authorization_code";
        customGrantType = string.Empty;
        newRestriction = string.Empty;
        newProperty = new ClientPropertyDto();

        // Runs before the scope partition below, which works on the availableIdentityResources and
        // apiResources lists.
        await LoadClients();

        // A set gives fast Contains checks in the partition below. Duplicate scope names collapse,
        // and a null AllowedScopes yields an empty set, so nothing is marked assigned.
        var allScopes = editingDto.AllowedScopes?.Select(x => x.Scope).ToHashSet() ?? new HashSet<string>();
        // Partition scopes from cached all scopes
        assignedIdentityResources.Clear();
        // Order matters: assigned scopes are taken from availableIdentityResources before they are
        // removed, so each scope ends up in exactly one of the two lists. Scopes the client has
        // that are not in availableIdentityResources are not shown as assigned.
        assignedIdentityResources.AddRange(availableIdentityResources.Where(x => allScopes.Contains(x)));
        availableIdentityResources.RemoveAll(x => allScopes.Contains(x));
        apiResourceScopes.Clear();
        foreach (var resource in apiResources)
        {
            // Keeps, in the resource's own order, only the scopes this client has. For example,
            // resource scopes [a, b, c] with client scopes {b, x} give [b]. Two resources with the
            // same Name share one key, so the later one's list wins.
            apiResourceScopes[resource.Name] = resource.Scopes.Select(x => x.Scope).Intersect(allScopes).ToList();
        }

        // The dialog is shown only once its component reference exists; InvokeAsync runs ShowAsync
        // on the component's dispatcher.
        if (editDialog != null)
        {
            await InvokeAsync(() => editDialog.ShowAsync());
        }
    }

    /// <summary>
    /// Opens the modal only when canManagePermissions is true and the modal reference is set. It
    /// passes the fixed key "C" and the client's name.
    /// </summary>
    protected virtual async Task OpenPermissionModalAsync(ClientWithDetailsDto dto)
    {
        if (canManagePermissions && permissionModal != null)
        {
            await InvokeAsync(() => permissionModal.OpenAsync("C", dto.ClientName));
        }
    }

    /// <summary>
    /// Returns at once without a createClient. When createForm is null, no validation runs and the
    /// client is saved as is.
    /// </summary>
    protected virtual async Task CreateEntityAsync()
    {
        if (createClient == null)
        {
            return;
        }

        if (createForm != null)
        {
            await createForm.ValidateAsync();
            if (!createForm.IsValid)
            {
                return;
            }
        }

        // Saved scopes are the assigned ones plus every API resource scope selected,
        // concatenated without removing duplicates.
        var scopes = createAssignedIdentityResources.ToList();
        // For example, assigned [openid] with API scopes {Api1: [read], Api2: [read]} gives
        // [openid, read, read].
        scopes.AddRange(createApiResourceScopes.SelectMany(x => x.Value));
        // Scopes and Secrets are overwritten from page state on every call, replacing whatever
        // createClient held before.
        createClient.Scopes = scopes.ToArray();
        createClient.Secrets = secrets.ToArray();
        // If CreateAsync throws, the success message, dialog close and table reload are all
        // skipped.
        await ClientAppService.CreateAsync(createClient);
        await UiMessageService.Success(AbpLocalizer["SavedSuccessfully"]);
        if (createDialog != null)
        {
            await InvokeAsync(CloseCreateDialog);
        }

        if (clientTable != null)
        {
            await InvokeAsync(ReloadClients);
        }
    }

    /// <summary>
    /// The edit dialog's working copy of a client, filled by EditEntityAsync and read by Save.
    /// </summary>
    private class ClientEditModel
    {
        public string? ClientName { get; set; }
        public string? Description { get; set; }
        public string? ClientUri { get; set; }
        public string? LogoUri { get; set; }
        public bool Enabled { get; set; }
        public bool RequireConsent { get; set; }
        public bool RequireRequestObject { get; set; }
        public bool AllowRememberConsent { get; set; }
        public bool AllowOfflineAccess { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; }
        public bool RequirePkce { get; set; }
        public bool RequireClientSecret { get; set; }
        public string? FrontChannelLogoutUri { get; set; }
        public bool FrontChannelLogoutSessionRequired { get; set; }
        public string? BackChannelLogoutUri { get; set; }
        public bool BackChannelLogoutSessionRequired { get; set; }
        public string? AllowedIdentityTokenSigningAlgorithms { get; set; }
        public bool EnableLocalLogin { get; set; }
        public bool IncludeJwtId { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public string? PairWiseSubjectSalt { get; set; }
        public int AccessTokenLifetime { get; set; }
        public int AccessTokenType { get; set; }
        /// <summary>
        /// ConsentLifetime and UserSsoLifetime are nullable, unlike the other int lifetimes, so an
        /// unset value copied from the client stays null.
        /// </summary>
        public int? ConsentLifetime { get; set; }
        public int? UserSsoLifetime { get; set; }
        public string? UserCodeType { get; set; }
        public int DeviceCodeLifetime { get; set; }
        /// <summary>
        /// Each list starts empty, so a model built without an initializer still has non-null
        /// collections.
        /// </summary>
        public List<ClientSecretDto> Secrets { get; set; } = [];
        public List<ClientClaimDto> Claims { get; set; } = [];
        public List<ClientPropertyDto> Properties { get; set; } = [];
        public List<string> GrantTypes { get; set; } = [];
        public List<string> IdentityProviderRestrictions { get; set; } = [];
        public List<string> RedirectUris { get; set; } = [];
        public List<string> PostLogoutRedirectUris { get; set; } = [];
        public List<string> CorsOrigins { get; set; } = [];
    }
}
