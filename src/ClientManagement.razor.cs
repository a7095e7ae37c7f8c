/*
 * Blazor page for managing IdentityServer clients. It answers on /identityserver/clients, with or
 * without a leading culture segment, and requires the IdentityServer.Client policy. Start-up runs
 * the permission step, builds breadcrumbs and the toolbar, then loads clients. Edit state lives in
 * clientModel plus several input-string fields, and the Add* helpers move an input into one of
 * clientModel's lists. Identity resources and API resource scopes each have a create-dialog copy
 * and an edit-dialog copy, chosen by a forCreate flag. The render tree is written by hand and
 * captures references to both dialogs and the permission modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.Localization;
using Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components;
using Volo.Abp.UI.Navigation.Localization.Resource;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

[Authorize("IdentityServer.Client")]
[Route("/identityserver/clients")]
[Route("/{culture}/identityserver/clients")]
public partial class ClientManagement : ComponentBase
{
    /// <summary>
    /// Filled from the {culture} route segment; on the route without that segment it is not set and
    /// stays null.
    /// </summary>
    [Parameter]
    public string? Culture { get; set; }

    [Inject]
    private IClientAppService ClientAppService { get; set; } = default!;
    [Inject]
    private IIdentityResourceAppService IdentityResourceAppService { get; set; } = default!;
    [Inject]
    private IApiResourceAppService ApiResourceAppService { get; set; } = default!;
    [Inject]
    private IStringLocalizer<AbpIdentityServerResource> AbpLocalizer { get; set; } = default!;
    [Inject]
    private IStringLocalizer<AbpUiNavigationResource> NavigationLocalizer { get; set; } = default!;
    [Inject]
    private IAuthorizationService AuthorizationService { get; set; } = default!;
    [Inject]
    private IUiMessageService UiMessageService { get; set; } = default!;

    /// <summary>
    /// Get-only and filled by SetBreadcrumbs, which appends without clearing, so running it twice
    /// would show every crumb twice.
    /// </summary>
    protected List<BreadcrumbItem> BreadcrumbItems { get; } = [];
    protected PageToolbar Toolbar { get; } = new PageToolbar();

    /// <summary>
    /// These component references start as null, and default! only silences the nullable warning.
    /// They are usable only after the render tree's reference captures have run, which is why
    /// OnSearchKeyDown checks clientTable for null.
    /// </summary>
    private MudTable<ClientWithDetailsDto> clientTable = default!;
    private MudDialog createDialog = default!;
    private MudDialog editDialog = default!;
    private MudForm createForm = default!;
    private MudForm editForm = default!;
    private PermissionManagementModal permissionModal = default!;
    private readonly List<ClientWithDetailsDto> clients = [];

    private string filterText = string.Empty;

    private CreateClientDto createClient = default!;

    /// <summary>
    /// Type starts as "SharedSecret", which matches a Value in secretTypes, so the secret-type
    /// picker opens on a valid choice.
    /// </summary>
    private ClientSecretDto clientSecret = new() { Type = "SharedSecret" };
    private readonly List<ClientSecretDto> secrets = [];

    /// <summary>
    /// Create-dialog counterparts of assignedIdentityResources, availableIdentityResources and
    /// apiResourceScopes. Methods pick between the two sets with forCreate, so create and edit
    /// selections never mix.
    /// </summary>
    private readonly List<string> createAssignedIdentityResources = [];
    private readonly List<string> createAvailableIdentityResources = [];

    private readonly Dictionary<string, List<string>> createApiResourceScopes = new();

    private ClientSecretDto newSecret = new() { Type = "SharedSecret" };

    private string redirectUriInput = string.Empty;
    private string postLogoutRedirectUriInput = string.Empty;
    private string corsOriginInput = string.Empty;

    private string claimType = string.Empty;
    private string claimValue = string.Empty;

    /// <summary>
    /// Defaults to one of the grantTypeOptions values. Choosing "custom" makes AddGrantType take
    /// customGrantType instead.
    /// </summary>
    private string selectedGrantType = "authorization_code";

    private string customGrantType = string.Empty;

    private string newRestriction = string.Empty;
    private ClientPropertyDto newProperty = new();

    private DateTime? expiration;

    private ClientEditModel? clientModel;

    private DateTime? newSecretExpiration;
    private Guid selectedClientId;

    private bool canCreateClient;
    private bool canEdit;
    private bool canDelete;
    private bool canManagePermissions;

    private readonly List<string> assignedIdentityResources = [];
    private readonly List<string> availableIdentityResources = [];

    /// <summary>
    /// Keyed by API resource name, and each value is the list of scopes chosen for that resource in
    /// the edit dialog.
    /// </summary>
    private readonly Dictionary<string, List<string>> apiResourceScopes = new();

    private readonly List<ApiResourceWithDetailsDto> apiResources = [];

    /// <summary>
    /// Each tuple pairs display text with the value stored in a secret's Type.
    /// </summary>
    private readonly List<(string Name, string Value)> secretTypes =
    [
        ("Shared Secret", "SharedSecret"),
        ("X509 Thumbprint", "X509Thumbprint")
    ];

    /// <summary>
    /// The display text and value are equal for every option. "custom" is a marker that
    /// AddGrantType replaces with customGrantType, not a grant type it stores.
    /// </summary>
    private readonly List<(string Name, string Value)> grantTypeOptions =
    [
        ("implicit",           "implicit"),
        ("authorization_code", "authorization_code"),
        ("hybrid",             "hybrid"),
        ("client_credentials", "client_credentials"),
        ("password",           "password"),
        ("custom",             "custom"),
    ];

    /// <summary>
    /// Order matters: AddToolbarButtons reads canCreateClient when it runs and is never re-run. The
    /// create button appears only if that flag is already true after SetPermissionsAsync completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
        SetBreadcrumbs();
        AddToolbarButtons();
        await LoadClients();
    }

    private Task OnSearchKeyDown(KeyboardEventArgs args)
    {
        // Only Enter triggers a server reload, so typing in the search box does not query on every
        // key.
        if (args.Key == "Enter" && clientTable is not null)
        {
            return clientTable.ReloadServerData();
        }

        return Task.CompletedTask;
    }

    private void SetBreadcrumbs()
    {
        // Each crumb has a null href and disabled set to true, so the trail is shown as plain text
        // with no links.
        BreadcrumbItems.Add(new BreadcrumbItem(NavigationLocalizer["Menu:Administration"], null, true));
        BreadcrumbItems.Add(new BreadcrumbItem(AbpLocalizer["Menu:IdentityServer"], null, true));
        BreadcrumbItems.Add(new BreadcrumbItem(AbpLocalizer["Clients"], null, true));
    }

    private void AddToolbarButtons()
    {
        if (canCreateClient)
        {
            // The button opens the create flow through OpenCreateModalAsync. Without
            // canCreateClient the toolbar stays empty.
            Toolbar.AddButton(AbpLocalizer["CreateANewClient"], OpenCreateModalAsync, Icons.Material.Filled.Add);
        }
    }

    private Task ShowCreateDialog()
    {
        return createDialog.ShowAsync();
    }

    private Task CloseCreateDialog()
    {
        return createDialog.CloseAsync();
    }

    /// <summary>
    /// Adds the text in redirectUriInput to RedirectUris. Blank input or no open client
    /// does nothing; an exact duplicate is skipped, but the input is cleared either way.
    /// </summary>
    private void AddRedirectUri()
    {
        if (clientModel is null || string.IsNullOrWhiteSpace(redirectUriInput))
        {
            return;
        }

        // The list is created on first use, so a model whose RedirectUris came back null can still
        // take new entries.
        clientModel.RedirectUris ??= [];

        if (!clientModel.RedirectUris.Contains(redirectUriInput))
        {
            clientModel.RedirectUris.Add(redirectUriInput);
        }

        redirectUriInput = string.Empty;
    }
    
    /// <summary>
    /// Adds the text in postLogoutRedirectUriInput to PostLogoutRedirectUris, skipping blanks and
    /// exact duplicates and clearing the input afterwards.
    /// </summary>
    private void AddPostLogoutUri()
    {
        if (clientModel is null || string.IsNullOrWhiteSpace(postLogoutRedirectUriInput))
        {
            return;
        }

        clientModel.PostLogoutRedirectUris ??= [];

        if (!clientModel.PostLogoutRedirectUris.Contains(postLogoutRedirectUriInput))
        {
            clientModel.PostLogoutRedirectUris.Add(postLogoutRedirectUriInput);
        }

        postLogoutRedirectUriInput = string.Empty;
    }

    /// <summary>
    /// Same pattern as AddRedirectUri for CorsOrigins: blank input or no open client does nothing,
    /// an exact duplicate is skipped, and the input is cleared in both remaining cases.
    /// </summary>
    private void AddCorsOrigin()
    {
        if (clientModel is null || string.IsNullOrWhiteSpace(corsOriginInput))
        {
            return;
        }

        clientModel.CorsOrigins ??= [];

        if (!clientModel.CorsOrigins.Contains(corsOriginInput))
        {
            clientModel.CorsOrigins.Add(corsOriginInput);
        }

        corsOriginInput = string.Empty;
    }

    private void AddGrantType()
    {
        if (clientModel is null || string.IsNullOrWhiteSpace(selectedGrantType))
        {
            return;
        }

        // Example: with "custom" selected and customGrantType "device", "device" is added. With
        // "custom" selected and customGrantType blank, the check below adds nothing.
        var grantType = selectedGrantType == "custom" ? customGrantType : selectedGrantType;

        // Unlike the URI helpers, neither selectedGrantType nor customGrantType is reset here, so
        // the same choice can be submitted again and is stopped only by the Contains test.
        clientModel.GrantTypes ??= [];
        if (!string.IsNullOrWhiteSpace(grantType) && !clientModel.GrantTypes.Contains(grantType))
        {
            clientModel.GrantTypes.Add(grantType);
        }
    }

    /// <summary>
    /// With forCreate true the resource moves from createAssignedIdentityResources to
    /// createAvailableIdentityResources, otherwise from assignedIdentityResources to
    /// availableIdentityResources. Removing a missing entry is a no-op, and the Contains test
    /// keeps the target list free of duplicates when called twice.
    /// </summary>
    private void UnassignIdentityResource(string resource, bool forCreate)
    {
        if (forCreate)
        {
            createAssignedIdentityResources.Remove(resource);
            if (!createAvailableIdentityResources.Contains(resource))
            {
                createAvailableIdentityResources.Add(resource);
            }
        }
        else
        {
            assignedIdentityResources.Remove(resource);
            if (!availableIdentityResources.Contains(resource))
            {
                availableIdentityResources.Add(resource);
            }
        }
    }

    /// <summary>
    /// Mirror of UnassignIdentityResource: moves the resource from the available list back to the
    /// assigned list for the same forCreate flag, again without duplicating it.
    /// </summary>
    private void AssignIdentityResource(string resource, bool forCreate)
    {
        if (forCreate)
        {
            createAvailableIdentityResources.Remove(resource);
            if (!createAssignedIdentityResources.Contains(resource))
            {
                createAssignedIdentityResources.Add(resource);
            }
        }
        else
        {
            availableIdentityResources.Remove(resource);
            if (!assignedIdentityResources.Contains(resource))
            {
                assignedIdentityResources.Add(resource);
            }
        }
    }

    /// <summary>
    /// When forCreate is true the API resource's scopes are stored in createApiResourceScopes under
    /// its name, otherwise in apiResourceScopes. An unknown name changes nothing. Each call replaces
    /// the previous entry, so a resource with scopes "read" and "write" always ends with exactly
    /// that two-item list.
    /// </summary>
    private void UpdateApiResourceScopes(string apiResourceName, bool forCreate)
    {
        // The match is by exact name and the first hit wins. The lookup uses apiResources, so it
        // finds nothing until that list has been filled.
        var apiResource = apiResources.FirstOrDefault(f => f.Name == apiResourceName);
        if (apiResource is null)
        {
            return;
        }

        // Takes every scope of the resource, so this selects all of them at once rather than
        // adding a single scope.
        var scopes = apiResource.Scopes.Select(gt => gt.Scope).ToList();
        if (forCreate)
        {
            createApiResourceScopes[apiResourceName] = scopes;
        }
        else
        {
            apiResourceScopes[apiResourceName] = scopes;
        }
    }

    /// <summary>
    /// Stores an empty list instead of removing the key. After resetting "orders", the dictionary
    /// still has an "orders" entry with zero scopes.
    /// </summary>
    private void ResetApiResourceScopes(string resourceName, bool forCreate)
    {
        if (forCreate)
        {
            createApiResourceScopes[resourceName] = [];
        }
        else
        {
            apiResourceScopes[resourceName] = [];
        }
    }

    /// <summary>
    /// Sequence numbers are literal constants from 0 to 21. Blazor's diffing needs them stable and
    /// unique across renders, so reordering blocks must keep each number with its own call.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        // The localizer returns a LocalizedString, and the cast turns it into the string that the
        // Title parameter takes.
        builder.AddComponentParameter(1, "Title", (string)AbpLocalizer["Clients"]);
        builder.AddComponentParameter(2, "BreadcrumbItems", BreadcrumbItems);
        builder.AddComponentParameter(3, "Toolbar", Toolbar);
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildClientCard);
        builder.CloseComponent();

        builder.OpenComponent<MudDialog>(6);
        builder.AddComponentParameter(7, "DefaultFocus", DefaultFocus.None);
        // With BackdropClick off, a click outside does not close the dialog, so the form closes
        // only through its own actions. The edit dialog below uses the same options but a Large
        // maximum width.
        builder.AddComponentParameter(8, "Options", new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Medium, FullWidth = true });
        builder.AddAttribute(9, "TitleContent", (RenderFragment)BuildCreateHeading);
        builder.AddAttribute(10, "DialogContent", (RenderFragment)BuildCreateForm);
        builder.AddAttribute(11, "DialogActions", (RenderFragment)RenderCreateDialogActions);
        // The setter receives the MudDialog instance after render, and ShowCreateDialog and
        // CloseCreateDialog depend on that reference.
        builder.AddComponentReferenceCapture(12, SetCreateDialogReference);
        builder.CloseComponent();

        builder.OpenComponent<MudDialog>(13);
        builder.AddComponentParameter(14, "DefaultFocus", DefaultFocus.None);
        builder.AddComponentParameter(15, "Options", new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Large, FullWidth = true });
        builder.AddAttribute(16, "TitleContent", (RenderFragment)RenderTitle);
        builder.AddAttribute(17, "DialogContent", (RenderFragment)RenderEditForm);
        builder.AddAttribute(18, "DialogActions", (RenderFragment)RenderEditDialogActions);
        builder.AddComponentReferenceCapture(19, SetEditDialogReference);
        builder.CloseComponent();

        // The modal gets no parameters here, and its captured reference is the only way the page
        // reaches it.
        builder.OpenComponent<PermissionManagementModal>(20);
        builder.AddComponentReferenceCapture(21, SetPermissionModalReference);
        builder.CloseComponent();
    }
}
