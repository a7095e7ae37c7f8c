/*
 * Blazor page that lists, creates, edits and deletes IdentityServer API resources, and builds its
 * whole UI in code through RenderTreeBuilder instead of Razor markup. OnInitializedAsync resolves
 * permissions, breadcrumbs, the toolbar and the claim-type list. The MudTable then pulls pages
 * through ServerReload, which also refills PageList. Row menu items call OpenEdit or DeleteEntity,
 * and the toolbar button calls OpenCreateDialog; both openers reset the shared editing state
 * (EditingEntity, the scratch inputs, claim lists and scopes) before showing the single MudDialog.
 * SaveEditingEntityAsync turns that state into a create or update request depending on
 * EditingEntity.IsNew, then closes the dialog and reloads the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ClaimType;
using Volo.Abp.IdentityServer.Localization;
using Volo.Abp.UI.Navigation.Localization.Resource;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

/// <summary>
/// The page can be reached with or without a leading culture segment. The whole page needs the
/// policy named here, while the finer Create, Update and Delete permissions are resolved separately
/// in SetPermissionValuesAsync.
/// </summary>
[Route("/identityserver/api-resources")]
[Route("/{culture}/identityserver/api-resources")]
[Authorize("IdentityServer.ApiResource")]
public class ApiResourcesManagement : ComponentBase
{
    [Parameter]
    public string? Culture { get; set; }
    
    [Inject]
    private IApiResourceAppService ApiResourceAppService { get; set; } = default!;
    
    [Inject]
    private IApiScopeAppService ApiScopeAppService { get; set; } = default!;
    
    [Inject]
    private IIdentityServerClaimTypeAppService IdentityServerClaimTypeAppService { get; set; } = default!;
    
    /// <summary>
    /// Localizer for the IdentityServer resource; it supplies every label on the page except the
    /// Administration breadcrumb, which comes from NavigationResource.
    /// </summary>
    [Inject]
    private IStringLocalizer<AbpIdentityServerResource> L { get; set; } = default!;
    
    [Inject]
    private IStringLocalizer<AbpUiNavigationResource> NavigationResource { get; set; } = default!;
    
    [Inject]
    private IAuthorizationService AuthorizationService { get; set; } = default!;
    
    [Inject]
    private IUiMessageService UiMessageService { get; set; } = default!;
    
    /// <summary>
    /// Search text bound to the search field. Typing only updates this value; the table re-queries
    /// with it when Enter is pressed in OnFilterKeyUp.
    /// </summary>
    private string Filter = string.Empty;
    /// <summary>
    /// Assigned by the table helper's reference callback during rendering, so it is null before the
    /// first render; every handler that uses it checks for null first.
    /// </summary>
    private MudTable<ApiResourceWithDetailsDto> MudTable = default!;
    /// <summary>
    /// Captured in BuildRenderTree. One dialog instance serves both create and edit.
    /// </summary>
    private MudDialog MudDialog = default!;
    /// <summary>
    /// Captured only while RenderDialogContent renders a form, which happens once EditingEntity has
    /// been set.
    /// </summary>
    private MudForm MudForm = default!;
    /// <summary>
    /// Null until a dialog is opened. Both dialog openers replace it with a fresh model instead of
    /// changing the previous one.
    /// </summary>
    private ApiResourceEditModel EditingEntity = default!;
    protected List<BreadcrumbItem> BreadcrumbItems { get; } = [];
    protected PageToolbar Toolbar { get; } = new();
    
    /// <summary>
    /// Holds exactly the rows of the page most recently fetched by ServerReload, and is passed to
    /// the table helper as its items.
    /// </summary>
    private readonly List<ApiResourceWithDetailsDto> PageList = [];
    /// <summary>
    /// Scratch input for the key and value fields on the Properties tab; HandleAddPropertyAsync
    /// copies it into EditingEntity.Properties.
    /// </summary>
    private ApiResourcePropertyDto NewProperty = new();
    /// <summary>
    /// Scratch input for the pending secret. Its type starts as the SharedSecret value, which is
    /// also the first entry of SecretTypes.
    /// </summary>
    private ApiResourceSecretDto NewSecret = new() { Type = "SharedSecret" };
    
    /// <summary>
    /// Claim-type names are split across this list and NotOwnedClaims, and each list is shown as
    /// chips on the Claims tab. RemoveOwnedClaim and AssignOwnedClaim move a name between the two
    /// lists, and only OwnedClaims is sent on save.
    /// </summary>
    private readonly List<string> OwnedClaims = [];
    private readonly List<string> NotOwnedClaims = [];
    
    /// <summary>
    /// Names of all API scopes. They are loaded only when an existing resource is opened, and the
    /// scope selector is not rendered while this list is empty.
    /// </summary>
    private readonly List<string> AllAvailableScope = [];
    /// <summary>
    /// Scopes selected for the resource being edited. The multi-select's change callback replaces
    /// the whole collection, and the update call maps it into ApiResourceScopeDto items.
    /// </summary>
    private IReadOnlyCollection<string> EditingEntityScopes = new HashSet<string>();
    /// <summary>
    /// Expiration for the pending secret, bound to the date picker and kept apart from NewSecret.
    /// It is copied into the secret when the secret is added, then cleared.
    /// </summary>
    private DateTime? NewSecretExpiration;
    
    /// <summary>
    /// Label and value pairs for the secret type select. The value is what ends up in
    /// ApiResourceSecretDto.Type, and the first entry becomes the default again after each added
    /// secret.
    /// </summary>
    private readonly List<(string Label, string Value)> SecretTypes = [
        ("Shared Secret","SharedSecret"),
        ("X509 Thumbprint","X509Thumbprint"),
    ];
    
    /// <summary>
    /// Set once in SetPermissionValuesAsync. These flags decide whether the toolbar button appears,
    /// disable the matching row menu items, and are checked again inside the handlers.
    /// </summary>
    private bool CanCreateEntity;
    private bool CanDeleteEntity;
    private bool CanEditEntity;
    
    protected override async Task OnInitializedAsync()
    {
        // Permissions must be known before the toolbar is built, because SetToolbarItems adds the
        // create button only when CanCreateEntity is true.
        await SetPermissionValuesAsync();
        SetBreadcrumbItems();
        SetToolbarItems();
        // Loads every claim type into NotOwnedClaims, so the Claims tab starts with nothing owned
        // until a dialog opener adjusts the lists.
        await HandleAvailableClaimsAsync();
    }
    
    /// <summary>
    /// MudTable calls this whenever it needs a page. It turns the zero-based page index into a skip
    /// count and passes the current Filter; for example, page 2 with a page size of 10 skips 20
    /// rows and takes 10.
    /// </summary>
    private async Task<TableData<ApiResourceWithDetailsDto>> ServerReload(TableState state, CancellationToken cancellationToken)
    {
        var input = new GetApiResourceListInput
        {
            Filter = Filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize
        };
        
        var result = await ApiResourceAppService.GetListAsync(input);
        
        // The list is cleared before it is refilled, so it never mixes rows from two pages.
        PageList.Clear();
        PageList.AddRange(result.Items);
        
        // TotalCount comes back as a long and is narrowed to int for TotalItems, which the table
        // uses to size its pager.
        return new TableData<ApiResourceWithDetailsDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }
    
    /// <summary>
    /// Only the Enter key triggers a reload; any other key returns a completed task. The
    /// null-conditional covers a key press that arrives before the table reference has been
    /// captured.
    /// </summary>
    private Task OnFilterKeyUp(KeyboardEventArgs keyboardEvent)
    {
        if (keyboardEvent.Key == "Enter")
        {
            return MudTable?.ReloadServerData() ?? Task.CompletedTask;
        }
        
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Loads the full resource and copies it into a new ApiResourceEditModel, so dialog edits land
    /// on that model and not on the listed row.
    /// </summary>
    private async Task OpenEdit(ApiResourceWithDetailsDto dto)
    {
        // The Edit menu item is already disabled without this permission, and this check stops the
        // method for any other caller too.
        if (!CanEditEntity)
        {
            return;
        }
        
        // GetAsync returns the record whose claims, scopes, secrets and properties fill the
        // dialog.
        var entity = await ApiResourceAppService.GetAsync(dto.Id);
        
        EditingEntity = new ApiResourceEditModel
        {
            Id = entity.Id,
            Name = entity.Name,
            DisplayName = entity.DisplayName,
            Description = entity.Description,
            Enabled = entity.Enabled,
            ShowInDiscoveryDocument = entity.ShowInDiscoveryDocument,
            AllowedAccessTokenSigningAlgorithms = entity.AllowedAccessTokenSigningAlgorithms,
            Properties = entity.Properties?.ToList() ?? [],
            Secrets = entity.Secrets?.ToList() ?? [],
            IsNew = false
        };
        
        // The scratch inputs are reset so values typed into an earlier dialog do not carry over.
        NewProperty = new ApiResourcePropertyDto();
        NewSecret = new ApiResourceSecretDto { Type = "SharedSecret" };
        NewSecretExpiration = null;
        
        // The order matters here. OwnedClaims is filled first, then HandleAvailableClaimsAsync
        // resets NotOwnedClaims to every claim type, and only then are the owned names removed.
        // For example, types {email, role, name} with owned {role} leave NotOwnedClaims as {email,
        // name}.
        OwnedClaims.Clear();
        OwnedClaims.AddRange(entity.UserClaims?.Select(x => x.Type) ?? []);
        await HandleAvailableClaimsAsync();
        NotOwnedClaims.RemoveAll(OwnedClaims.Contains);
        
        // The scope list is refreshed on every edit. The current selection is held as a set of
        // scope names.
        await HandleAvailableScopesAsync();
        EditingEntityScopes = entity.Scopes?.Select(x => x.Scope).ToHashSet() ?? [];
        
        // The dialog is shown through InvokeAsync so the call runs on the component's dispatcher.
        // It is skipped if the dialog reference was never captured.
        if (MudDialog is not null)
        {
            await InvokeAsync(() => MudDialog.ShowAsync());
        }
    }
    
    /// <summary>
    /// Starts a blank model with IsNew set. That makes RenderInfoTab show an editable Name and the
    /// ShowInDiscoveryDocument box, and makes RenderTabPanels hide the Secrets and Properties tabs.
    /// </summary>
    private async Task OpenCreateDialog()
    {
        EditingEntity = new ApiResourceEditModel
        {
            IsNew = true,
            Enabled = true,
            ShowInDiscoveryDocument = true,
            Properties = [],
            Secrets = []
        };
        
        NewProperty = new ApiResourcePropertyDto();
        NewSecret = new ApiResourceSecretDto { Type = "SharedSecret" };
        NewSecretExpiration = null;
        
        // With nothing owned, reloading the claim types leaves every type in NotOwnedClaims.
        OwnedClaims.Clear();
        await HandleAvailableClaimsAsync();
        // Scopes are not loaded here, because the scope selector only renders for existing
        // resources.
        EditingEntityScopes = new HashSet<string>();
        
        if (MudDialog is not null)
        {
            await InvokeAsync(() => MudDialog.ShowAsync());
        }
    }
    
    /// <summary>
    /// Needs the delete permission and a confirmed prompt; if either is missing, nothing is sent.
    /// After a deletion it shows a success message and reloads the table, so the row disappears and
    /// the totals are refreshed.
    /// </summary>
    private async Task DeleteEntity(ApiResourceWithDetailsDto dto)
    {
        if (!CanDeleteEntity)
        {
            return;
        }
        
        if (!await UiMessageService.Confirm(
                L["ApiResourcesDeletionWarningMessage"], 
                L["AreYouSure"]))
        {
            return;
        }
        
        // The delete request is awaited before the message and the reload; if it throws, neither
        // of them runs.
        await ApiResourceAppService.DeleteAsync(dto.Id);
        await UiMessageService.Success(L["DeletedSuccessfully"]);
        
        if (MudTable is not null)
        {
            await InvokeAsync(() => MudTable.ReloadServerData());
        }
    }
    
    /// <summary>
    /// Closes the dialog without saving. EditingEntity keeps the discarded edits, but every dialog
    /// opener replaces it before the next use.
    /// </summary>
    private async Task CancelEditingEntityAsync()
    {
        if (MudDialog == null)
        {
            return;
        }
        
        await InvokeAsync(() => MudDialog.CloseAsync());
    }
    
    /// <summary>
    /// Validates the form, then builds a create or update request from EditingEntity according to
    /// IsNew. Only after the service call returns does it show success, close the dialog and reload
    /// the table. If the call throws, those later steps do not run and the dialog stays open with
    /// its edits.
    /// </summary>
    private async Task SaveEditingEntityAsync()
    {
        if (EditingEntity is null)
        {
            return;
        }
        
        // Validation runs only when the form reference exists. An invalid form, such as an empty
        // required Name during create, stops the save.
        if (MudForm is not null)
        {
            await MudForm.ValidateAsync();
            if (!MudForm.IsValid)
            {
                return;
            }
        }
        
        // Owned claim names become claim DTOs for both create and update, so the request always
        // carries the full current set of claims.
        var claims = OwnedClaims
            .Select(x => new ApiResourceClaimDto { Type = x })
            .ToList();
        
        // Create sends only the Info-tab fields and the claims. Enabled, scopes, secrets and
        // properties are edited only for existing resources, whose controls RenderInfoTab and
        // RenderTabPanels show only when IsNew is false.
        if (EditingEntity.IsNew)
        {
            var input = new CreateApiResourceDto
            {
                Name = EditingEntity.Name,
                DisplayName = EditingEntity.DisplayName,
                Description = EditingEntity.Description,
                AllowedAccessTokenSigningAlgorithms = EditingEntity.AllowedAccessTokenSigningAlgorithms,
                ShowInDiscoveryDocument = EditingEntity.ShowInDiscoveryDocument,
                UserClaims = claims
            };
            
            await ApiResourceAppService.CreateAsync(input);
        }
        else
        {
            // Update sends the complete current lists of scopes, secrets and properties as edited
            // in the dialog, not only the changes. Name is not part of the update, which matches
            // the read-only Name field for existing resources.
            var input = new UpdateApiResourceDto
            {
                DisplayName = EditingEntity.DisplayName,
                Description = EditingEntity.Description,
                Enabled = EditingEntity.Enabled,
                AllowedAccessTokenSigningAlgorithms = EditingEntity.AllowedAccessTokenSigningAlgorithms,
                UserClaims = claims,
                Scopes = EditingEntityScopes?.Where(x => x != null).Select(x => new ApiResourceScopeDto { Scope = x })
                    .ToList() ?? [],
                Secrets = EditingEntity.Secrets,
                Properties = EditingEntity.Properties
            };
            
            await ApiResourceAppService.UpdateAsync(EditingEntity.Id, input);
        }
        
        await UiMessageService.Success(L["SavedSuccessfully"]);
        
        if (MudDialog is not null)
        {
            await InvokeAsync(() => MudDialog.CloseAsync());
        }
        
        if (MudTable is not null)
        {
            await InvokeAsync(() => MudTable.ReloadServerData());
        }
    }
    
    /// <summary>
    /// Moves a claim name from owned to not owned. The Contains check keeps NotOwnedClaims free of
    /// duplicates.
    /// </summary>
    private void RemoveOwnedClaim(string claim)
    {
        OwnedClaims.Remove(claim);
        if (!NotOwnedClaims.Contains(claim))
        {
            NotOwnedClaims.Add(claim);
        }
    }
    
    /// <summary>
    /// Mirror of RemoveOwnedClaim: it moves a name from not owned to owned without ever listing it
    /// twice.
    /// </summary>
    private void AssignOwnedClaim(string claim)
    {
        NotOwnedClaims.Remove(claim);
        if (!OwnedClaims.Contains(claim))
        {
            OwnedClaims.Add(claim);
        }
    }
    
    /// <summary>
    /// Adds the pending key and value to the model after checking that neither is blank; a blank
    /// field shows a localized warning that names it. A pair already in the list is skipped
    /// silently, and in that case the inputs keep what was typed. The change reaches the server
    /// only when Save runs UpdateAsync.
    /// </summary>
    private async Task HandleAddPropertyAsync()
    {
        if (EditingEntity is null)
        {
            return;
        }
        
        if (string.IsNullOrWhiteSpace(NewProperty.Key))
        {
            // The warning is the MissingRequiredField entry, formatted with the localized field
            // name as its argument.
            await UiMessageService.Warn(L["MissingRequiredField", L["Key"].Value]);
            return;
        }
        
        if (string.IsNullOrWhiteSpace(NewProperty.Value))
        {
            await UiMessageService.Warn(L["MissingRequiredField", L["Value"].Value]);
            return;
        }
        
        // Covers a model whose list was never assigned.
        EditingEntity.Properties ??= [];
        
        // The duplicate check compares Key and Value together, so {a, 1} blocks a second {a, 1}
        // but still allows {a, 2}.
        if (!EditingEntity.Properties.Any(x => x.Key == NewProperty.Key && x.Value == NewProperty.Value))
        {
            EditingEntity.Properties.Add(new ApiResourcePropertyDto
            {
                Key = NewProperty.Key, Value = NewProperty.Value
            });
            // A fresh object clears the Key and Value inputs, because those inputs are bound to
            // NewProperty.
            NewProperty = new ApiResourcePropertyDto();
        }
    }
    
    /// <summary>
    /// Same pattern as HandleAddPropertyAsync, applied to secrets. Type and Value must not be
    /// blank, and a secret with the same Type and Value as an existing one is not added again.
    /// Description and the separately held expiration are copied into the new secret.
    /// </summary>
    private async Task HandleAddSecretAsync()
    {
        if (EditingEntity is null)
        {
            return;
        }
        
        if (string.IsNullOrWhiteSpace(NewSecret.Type))
        {
            await UiMessageService.Warn(L["MissingRequiredField", L["Type"].Value]);
            return;
        }
        
        if (string.IsNullOrWhiteSpace(NewSecret.Value))
        {
            await UiMessageService.Warn(L["MissingRequiredField", L["Value"].Value]);
            return;
        }
        
        EditingEntity.Secrets ??= [];
        
        if (!EditingEntity.Secrets.Any(x => x.Type == NewSecret.Type && x.Value == NewSecret.Value))
        {
            EditingEntity.Secrets.Add(new ApiResourceSecretDto
            {
                Type = NewSecret.Type,
                Value = NewSecret.Value,
                Description = NewSecret.Description,
                Expiration = NewSecretExpiration
            });
            
            // Reset form
            NewSecret = new ApiResourceSecretDto { Type = SecretTypes.First().Value };
            // Clearing the expiration as well keeps the next secret from taking on this one's
            // date.
            NewSecretExpiration = null;
        }
    }
    
    #region Authorization
    
    /// <summary>
    /// Checks the three permission names one after another. Each flag stays false until its own
    /// check returns.
    /// </summary>
    private async Task SetPermissionValuesAsync()
    {
        CanCreateEntity = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiResource.Create");
        CanEditEntity = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiResource.Update");
        CanDeleteEntity = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiResource.Delete");
    }
    
    #endregion
    
    #region UI
    
    /// <summary>
    /// Appends three crumbs with no links. It is called once from OnInitializedAsync; a second call
    /// would add them again.
    /// </summary>
    private void SetBreadcrumbItems()
    {
        BreadcrumbItems.Add(new BreadcrumbItem(NavigationResource["Menu:Administration"], href: null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["Menu:IdentityServer"], href: null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["ApiResources"], href: null, disabled: true));
    }
    
    #endregion
    
    #region Toolbar
    
    /// <summary>
    /// Without the create permission the toolbar stays empty.
    /// </summary>
    private void SetToolbarItems()
    {
        if (CanCreateEntity)
        {
            Toolbar.AddButton(L["CreateANewResource"], OpenCreateDialog, Icons.Material.Filled.Add);
        }
    }
    
    #endregion
    
    #region ApplicationResources
    
    /// <summary>
    /// Replaces the contents of NotOwnedClaims with every claim type name from the service. Callers
    /// that already hold owned claims must remove them afterwards, as OpenEdit does.
    /// </summary>
    private async Task HandleAvailableClaimsAsync()
    {
        var claims = await IdentityServerClaimTypeAppService.GetListAsync();
        
        NotOwnedClaims.Clear();
        NotOwnedClaims.AddRange(claims.Select(x => x.Name));
    }
    
    /// <summary>
    /// Replaces AllAvailableScope with the name of every scope returned by the service.
    /// </summary>
    private async Task HandleAvailableScopesAsync()
    {
        var scopes = await ApiScopeAppService.GetAllListAsync();
        
        AllAvailableScope.Clear();
        AllAvailableScope.AddRange(scopes.Select(x => x.Name));
    }
    
    #endregion
    
    #region Rendering
    
    /// <summary>
    /// Renders three siblings: the page header, a card holding the search field and the data table,
    /// and the dialog. The sequence numbers are fixed literals, so Blazor's diff can match each
    /// frame to its call site across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        // The localized string's Value is passed, so the header gets plain text.
        builder.AddComponentParameter(1, "Title", L["ApiResources"].Value);
        builder.AddComponentParameter(2, "BreadcrumbItems", BreadcrumbItems);
        builder.AddComponentParameter(3, "Toolbar", Toolbar);
        builder.CloseComponent();
        
        builder.OpenComponent<MudCard>(5);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)RenderCard);
        builder.CloseComponent();
        
        builder.OpenComponent<MudDialog>(92);
        builder.AddComponentParameter(93, "DefaultFocus", DefaultFocus.None);
        // With BackdropClick set to false, a click outside the dialog does not close it; it closes
        // only through Cancel or Save.
        builder.AddComponentParameter(94, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        });
        builder.AddComponentParameter(95, "TitleContent", (RenderFragment)RenderDialogTitle);
        builder.AddComponentParameter(100, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddComponentParameter(375, "DialogActions", (RenderFragment)RenderDialogActions);
        // Captures the dialog instance so the openers and the Save and Cancel handlers can show or
        // close it.
        builder.AddComponentReferenceCapture(387, component => MudDialog = (global::MudBlazor.MudDialog)component);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Wraps a single text value as a RenderFragment for ChildContent parameters. The caller
    /// supplies the sequence number, so each call site keeps its own.
    /// </summary>
    private static RenderFragment TextContent(int sequence, string text)
    {
        return builder => builder.AddContent(sequence, text);
    }
    
    private void RenderCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(7);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderCardContent);
        builder.CloseComponent();
    }
    
    private void RenderCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(9);
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)RenderSearchGrid);
        builder.CloseComponent();
        
        // The helper renders the server-side table. ServerReload supplies the pages,
        // RenderTableHeader and RenderTableRow build the columns, the pager fragment adds a
        // MudTablePager, and the last callback stores the table in MudTable for later reloads.
        MudComponentRenderers.MudFieldRenderers.RenderServerDataTable<ApiResourceWithDetailsDto>(builder, 29, 30, PageList,
            31, ServerReload,
            32, true,
            33, true,
            34, true,
            35, 0,
            36, RenderTableHeader,
            53, RenderTableRow,
            88, pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudTablePager>(89);
                pagerBuilder.CloseComponent();
            },
            90, table => MudTable = table);
    }
    
    /// <summary>
    /// The first item is empty and takes 8 of the 12 grid columns on small screens and wider, which
    /// pushes the search field into the last 4. On extra-small screens each item spans the full
    /// width.
    /// </summary>
    private void RenderSearchGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(11);
        builder.AddComponentParameter(12, "xs", 12);
        builder.AddComponentParameter(13, "sm", 8);
        builder.CloseComponent();
        
        builder.OpenComponent<MudItem>(15);
        builder.AddComponentParameter(16, "xs", 12);
        builder.AddComponentParameter(17, "sm", 4);
        builder.AddComponentParameter(18, "ChildContent", (RenderFragment)RenderSearchField);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// The key-up callback reloads the table on Enter, while the value callback only stores the
    /// text in Filter.
    /// </summary>
    private void RenderSearchField(RenderTreeBuilder builder)
    {
        MudComponentRenderers.MudFieldRenderers.RenderSearchTextField<string>(builder, 19, 20, Margin.Dense,
            21, L["Search"],
            22, Adornment.Start,
            23, Icons.Material.Filled.Search,
            24, true,
            25, EventCallback.Factory.Create<KeyboardEventArgs>(this, OnFilterKeyUp),
            26, Filter,
            27, EventCallback.Factory.Create<string>(this, value => Filter = value));
    }
    
    /// <summary>
    /// The width and no-wrap style keep the Actions column as narrow as its content.
    /// </summary>
    private void RenderTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(37);
        builder.AddComponentParameter(38, "Style", "width: 1%; white-space: nowrap;");
        builder.AddComponentParameter(39, "ChildContent", TextContent(40, L["Actions"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(42);
        builder.AddComponentParameter(43, "ChildContent", TextContent(44, L["Name"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(46);
        builder.AddComponentParameter(47, "ChildContent", TextContent(48, L["DisplayName"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(50);
        builder.AddComponentParameter(51, "ChildContent", TextContent(52, L["Description"]));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Builds one row for the given resource. The closures capture context, so each menu item acts
    /// on its own row. Edit and Delete are disabled without the matching permission, and their
    /// handlers check the same flags again.
    /// </summary>
    private RenderFragment RenderTableRow(ApiResourceWithDetailsDto context)
    {
        return builder =>
        {
            builder.OpenComponent<MudTd>(54);
            // DataLabel gives the cell a caption when MudTable shows rows in its stacked
            // small-screen layout.
            builder.AddComponentParameter(55, "DataLabel", L["Actions"].Value);
            builder.AddComponentParameter(56, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudMenu>(57);
                cellBuilder.AddComponentParameter(58, "Icon", Icons.Material.Filled.MoreVert);
                cellBuilder.AddComponentParameter(59, "Size", Size.Small);
                cellBuilder.AddComponentParameter(60, "Dense", true);
                cellBuilder.AddComponentParameter(61, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<MudMenuItem>(62);
                    menuBuilder.AddComponentParameter(63, "Disabled", !CanEditEntity);
                    menuBuilder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEdit(context)));
                    menuBuilder.AddComponentParameter(65, "ChildContent", TextContent(66, L["Edit"]));
                    menuBuilder.CloseComponent();
                    
                    menuBuilder.OpenComponent<MudMenuItem>(68);
                    menuBuilder.AddComponentParameter(69, "Disabled", !CanDeleteEntity);
                    menuBuilder.AddComponentParameter(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteEntity(context)));
                    menuBuilder.AddComponentParameter(71, "ChildContent", TextContent(72, L["Delete"]));
                    menuBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(74);
            builder.AddComponentParameter(75, "DataLabel", L["Name"].Value);
            builder.AddComponentParameter(76, "ChildContent", TextContent(77, context.Name));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(79);
            builder.AddComponentParameter(80, "DataLabel", L["DisplayName"].Value);
            builder.AddComponentParameter(81, "ChildContent", TextContent(82, context.DisplayName));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(84);
            builder.AddComponentParameter(85, "DataLabel", L["Description"].Value);
            builder.AddComponentParameter(86, "ChildContent", TextContent(87, context.Description));
            builder.CloseComponent();
        };
    }
    
    /// <summary>
    /// While EditingEntity is still null, the title falls back to Edit.
    /// </summary>
    private void RenderDialogTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(96);
        builder.AddComponentParameter(97, "Typo", Typo.h6);
        builder.AddComponentParameter(98, "ChildContent", TextContent(99, EditingEntity?.IsNew ?? false ? L["Create"] : L["Edit"]));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Nothing renders until a dialog opener has set EditingEntity. The form reference captured
    /// here is what SaveEditingEntityAsync validates.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        if (EditingEntity == null)
        {
            return;
        }
        
        builder.OpenComponent<MudForm>(101);
        builder.AddComponentParameter(102, "Class", "pa-2");
        builder.AddComponentParameter(103, "ChildContent", (RenderFragment)RenderTabs);
        builder.AddComponentReferenceCapture(374, component => MudForm = (global::MudBlazor.MudForm)component);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// KeepPanelsAlive keeps every tab panel rendered while another tab is selected, so values
    /// typed but not yet added on a hidden tab survive a tab switch.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(104);
        builder.AddComponentParameter(105, "KeepPanelsAlive", true);
        builder.AddComponentParameter(106, "Elevation", 0);
        builder.AddComponentParameter(107, "Rounded", true);
        builder.AddComponentParameter(108, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(109, "ChildContent", (RenderFragment)RenderTabPanels);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Info and Claims always appear. Secrets and Properties appear only for a resource that
    /// already exists.
    /// </summary>
    private void RenderTabPanels(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(110);
        builder.AddComponentParameter(111, "Text", L["Info"].Value);
        builder.AddComponentParameter(112, "ChildContent", (RenderFragment)RenderInfoTab);
        builder.CloseComponent();
        
        builder.OpenComponent<MudTabPanel>(171);
        builder.AddComponentParameter(172, "Text", L["Claims"].Value);
        builder.AddComponentParameter(173, "ChildContent", (RenderFragment)RenderClaimsTab);
        builder.CloseComponent();
        
        if (!EditingEntity.IsNew)
        {
            builder.OpenComponent<MudTabPanel>(197);
            builder.AddComponentParameter(198, "Text", L["Secrets"].Value);
            builder.AddComponentParameter(199, "ChildContent", (RenderFragment)RenderSecretsTab);
            builder.CloseComponent();
            
            builder.OpenComponent<MudTabPanel>(305);
            builder.AddComponentParameter(306, "Text", L["Properties"].Value);
            builder.AddComponentParameter(307, "ChildContent", (RenderFragment)RenderPropertiesTab);
            builder.CloseComponent();
        }
    }
    
    /// <summary>
    /// Name is required and editable only during create. For an existing resource it is shown
    /// disabled, since the update request carries no name.
    /// </summary>
    private void RenderInfoTab(RenderTreeBuilder builder)
    {
        if (EditingEntity.IsNew)
        {
            MudComponentRenderers.MudFieldRenderers.RenderRequiredTextField<string>(builder, 113, 114, Margin.Dense,
                115, L["Name"],
                116, true,
                117, EditingEntity.Name,
                118, EventCallback.Factory.Create<string>(this, value => EditingEntity.Name = value));
        }
        else
        {
            MudComponentRenderers.MudFieldRenderers.RenderDisabledTextField<string>(builder, 119, 120, Margin.Dense,
                121, EditingEntity.Name,
                122, L["Name"],
                123, true);
        }
        
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 124, 125, Margin.Dense,
            126, L["DisplayName"],
            127, EditingEntity.DisplayName,
            128, EventCallback.Factory.Create<string>(this, value => EditingEntity.DisplayName = value));
        
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 130, 131, Margin.Dense,
            132, L["Description"],
            133, EditingEntity.Description,
            134, EventCallback.Factory.Create<string>(this, value => EditingEntity.Description = value));
        
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 136, 137, Margin.Dense,
            138, L["AllowedAccessTokenSigningAlgorithms"],
            139, EditingEntity.AllowedAccessTokenSigningAlgorithms,
            140, EventCallback.Factory.Create<string>(this, value => EditingEntity.AllowedAccessTokenSigningAlgorithms = value));
        
        // The same position shows ShowInDiscoveryDocument during create and Enabled during edit.
        // Each branch has its own sequence numbers, so the diff treats the two checkboxes as
        // different components.
        if (EditingEntity.IsNew)
        {
            builder.OpenComponent<MudCheckBox<bool>>(141);
            builder.AddComponentParameter(142, "Color", Color.Primary);
            builder.AddComponentParameter(143, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(144, "Label", L["ShowInDiscoveryDocument"].Value);
            builder.AddComponentParameter(145, "Value", EditingEntity.ShowInDiscoveryDocument);
            builder.AddComponentParameter(146, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => EditingEntity.ShowInDiscoveryDocument = value));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudCheckBox<bool>>(147);
            builder.AddComponentParameter(148, "Color", Color.Primary);
            builder.AddComponentParameter(149, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(150, "Label", L["Enabled"].Value);
            builder.AddComponentParameter(151, "Value", EditingEntity.Enabled);
            builder.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => EditingEntity.Enabled = value));
            builder.CloseComponent();
        }
        
        // The scope selector needs an existing resource and a non-empty scope list, which OpenEdit
        // loads.
        if (!EditingEntity.IsNew && AllAvailableScope.Any())
        {
            builder.OpenComponent<MudText>(153);
            builder.AddComponentParameter(154, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(155, "Class", "mt-2");
            builder.AddComponentParameter(156, "ChildContent", TextContent(157, L["Scopes"]));
            builder.CloseComponent();
            
            builder.OpenComponent<MudSelect<string>>(159);
            builder.AddComponentParameter(160, "Margin", Margin.Dense);
            builder.AddComponentParameter(161, "MultiSelection", true);
            builder.AddComponentParameter(162, "Label", L["Scopes"].Value);
            builder.AddComponentParameter(163, "SelectedValues", EditingEntityScopes);
            // The select passes back a new collection, which replaces EditingEntityScopes as a
            // whole.
            builder.AddComponentParameter(164, "SelectedValuesChanged", EventCallback.Factory.Create<IReadOnlyCollection<string>>(this, values => EditingEntityScopes = values));
            builder.AddComponentParameter(165, "ChildContent", (RenderFragment)RenderScopeItems);
            builder.CloseComponent();
        }
    }
    
    /// <summary>
    /// Adds one select item for each known scope name, using the name as both the value and the
    /// text.
    /// </summary>
    private void RenderScopeItems(RenderTreeBuilder builder)
    {
        foreach (var scope in AllAvailableScope)
        {
            builder.OpenComponent<MudSelectItem<string>>(166);
            builder.AddComponentParameter(167, "Value", scope);
            builder.AddComponentParameter(168, "ChildContent", TextContent(169, scope));
            builder.CloseComponent();
        }
    }
    
    /// <summary>
    /// Owned claims appear as primary-colored chips whose close action unassigns the claim.
    /// Not-owned claims appear as default-colored chips whose close action assigns it. Each lambda
    /// captures its own loop variable, so every chip acts on its own claim.
    /// </summary>
    private void RenderClaimsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(174);
        builder.AddComponentParameter(175, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(176, "Class", "mb-2");
        builder.AddComponentParameter(177, "ChildContent", TextContent(178, L["OwnedClaims"]));
        builder.CloseComponent();
        
        foreach (var claim in OwnedClaims)
        {
            builder.OpenComponent<MudChip<string>>(179);
            builder.AddComponentParameter(180, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => RemoveOwnedClaim(claim)));
            builder.AddComponentParameter(181, "Color", Color.Primary);
            builder.AddComponentParameter(182, "ChildContent", TextContent(183, claim));
            builder.CloseComponent();
        }
        
        builder.OpenComponent<MudDivider>(184);
        builder.AddComponentParameter(185, "Class", "my-3");
        builder.CloseComponent();
        
        builder.OpenComponent<MudText>(187);
        builder.AddComponentParameter(188, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(189, "Class", "mb-2");
        builder.AddComponentParameter(190, "ChildContent", TextContent(191, L["NotOwnedClaims"]));
        builder.CloseComponent();
        
        foreach (var claim in NotOwnedClaims)
        {
            builder.OpenComponent<MudChip<string>>(192);
            builder.AddComponentParameter(193, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => AssignOwnedClaim(claim)));
            builder.AddComponentParameter(194, "Color", Color.Default);
            builder.AddComponentParameter(195, "ChildContent", TextContent(196, claim));
            builder.CloseComponent();
        }
    }
    
    private void RenderSecretsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(200);
        builder.AddComponentParameter(201, "Class", "pa-3 mb-3");
        builder.AddComponentParameter(202, "Elevation", 0);
        builder.AddComponentParameter(203, "Outlined", true);
        builder.AddComponentParameter(204, "ChildContent", (RenderFragment)RenderSecretForm);
        builder.CloseComponent();
        
        // The secrets table appears only when the list has at least one entry.
        if (EditingEntity.Secrets?.Any() == true)
        {
            MudComponentRenderers.MudFieldRenderers.RenderDenseTable<ApiResourceSecretDto>(builder, 255, 256, EditingEntity.Secrets,
                257, true,
                258, 0,
                259, true,
                260, RenderSecretHeader,
                278, RenderSecretRow);
        }
    }
    
    /// <summary>
    /// The Add button runs HandleAddSecretAsync, which validates the pending secret and appends it.
    /// </summary>
    private void RenderSecretForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(205);
        builder.AddComponentParameter(206, "ChildContent", (RenderFragment)RenderSecretFields);
        builder.CloseComponent();
        
        builder.OpenElement(246, "div");
        builder.AddAttribute(247, "class", "d-flex justify-end mt-2");
        builder.OpenComponent<MudButton>(248);
        builder.AddComponentParameter(249, "Variant", Variant.Filled);
        builder.AddComponentParameter(250, "Color", Color.Primary);
        builder.AddComponentParameter(251, "Size", Size.Small);
        builder.AddComponentParameter(252, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddSecretAsync));
        builder.AddComponentParameter(253, "ChildContent", TextContent(254, L["AddNew"]));
        builder.CloseComponent();
        builder.CloseElement();
    }
    
    /// <summary>
    /// Two columns, each half width on small screens and wider: type and value on the left,
    /// description and expiration on the right.
    /// </summary>
    private void RenderSecretFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(207);
        builder.AddComponentParameter(208, "xs", 12);
        builder.AddComponentParameter(209, "sm", 6);
        builder.AddComponentParameter(210, "ChildContent", (RenderFragment)RenderSecretTypeAndValue);
        builder.CloseComponent();
        
        builder.OpenComponent<MudItem>(229);
        builder.AddComponentParameter(230, "xs", 12);
        builder.AddComponentParameter(231, "sm", 6);
        builder.AddComponentParameter(232, "ChildContent", (RenderFragment)RenderSecretDescriptionAndExpiration);
        builder.CloseComponent();
    }
    
    private void RenderSecretTypeAndValue(RenderTreeBuilder builder)
    {
        // The select is bound to NewSecret.Type, and its options come from SecretTypes.
        MudComponentRenderers.MudFieldRenderers.RenderSelect<string>(builder, 211, 212, Margin.Dense,
            213, L["Type"],
            214, NewSecret.Type,
            215, EventCallback.Factory.Create<string>(this, value => NewSecret.Type = value),
            216, RenderSecretTypeItems);
        
        MudComponentRenderers.MudFieldRenderers.RenderClassTextField<string>(builder, 222, 223, Margin.Dense,
            224, L["Value"],
            225, "mt-2",
            226, NewSecret.Value,
            227, EventCallback.Factory.Create<string>(this, value => NewSecret.Value = value));
    }
    
    /// <summary>
    /// Every item uses the same sequence numbers because all of them come from one position in the
    /// loop.
    /// </summary>
    private void RenderSecretTypeItems(RenderTreeBuilder builder)
    {
        foreach (var item in SecretTypes)
        {
            MudComponentRenderers.MudFieldRenderers.RenderSelectItem<string>(builder, 217, 218, item.Value,
                219, TextContent(220, item.Label));
        }
    }
    
    private void RenderSecretDescriptionAndExpiration(RenderTreeBuilder builder)
    {
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 233, 234, Margin.Dense,
            235, L["Description"],
            236, NewSecret.Description,
            237, EventCallback.Factory.Create<string>(this, value => NewSecret.Description = value));
        
        // The picker writes to NewSecretExpiration, not to NewSecret.
        builder.OpenComponent<MudDatePicker>(239);
        builder.AddComponentParameter(240, "Margin", Margin.Dense);
        builder.AddComponentParameter(241, "Label", L["Expiration"].Value);
        builder.AddComponentParameter(242, "Class", "mt-2");
        builder.AddComponentParameter(243, "Date", NewSecretExpiration);
        builder.AddComponentParameter(244, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => NewSecretExpiration = value));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// The fifth header cell is empty and sits above the delete buttons.
    /// </summary>
    private void RenderSecretHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(261);
        builder.AddComponentParameter(262, "ChildContent", TextContent(263, L["Type"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(265);
        builder.AddComponentParameter(266, "ChildContent", TextContent(267, L["Value"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(269);
        builder.AddComponentParameter(270, "ChildContent", TextContent(271, L["Description"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(273);
        builder.AddComponentParameter(274, "ChildContent", TextContent(275, L["Expiration"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(277);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Renders one secret. The value and description cells are capped at 150 pixels and long text
    /// is cut off with an ellipsis.
    /// </summary>
    private RenderFragment RenderSecretRow(ApiResourceSecretDto context)
    {
        return builder =>
        {
            builder.OpenComponent<MudTd>(279);
            builder.AddComponentParameter(280, "ChildContent", TextContent(281, context.Type));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(283);
            builder.AddComponentParameter(284, "Style", "max-width: 150px; overflow: hidden; text-overflow: ellipsis;");
            builder.AddComponentParameter(285, "ChildContent", TextContent(286, context.Value));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(288);
            builder.AddComponentParameter(289, "Style", "max-width: 150px; overflow: hidden; text-overflow: ellipsis;");
            builder.AddComponentParameter(290, "ChildContent", TextContent(291, context.Description));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(293);
            // Expiration is boxed to object for AddContent, and a null expiration leaves the cell
            // empty.
            builder.AddComponentParameter(294, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(295, (object?)context.Expiration)));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(297);
            builder.AddComponentParameter(298, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(299);
                cellBuilder.AddComponentParameter(300, "Icon", Icons.Material.Filled.Delete);
                cellBuilder.AddComponentParameter(301, "Color", Color.Error);
                cellBuilder.AddComponentParameter(302, "Size", Size.Small);
                // Removes this exact secret instance from the model's list. The server sees the
                // removal only when Save sends the updated list.
                cellBuilder.AddComponentParameter(303, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { EditingEntity.Secrets.Remove(context); }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };
    }
    
    /// <summary>
    /// The input row comes first, followed by the property table when at least one property exists.
    /// </summary>
    private void RenderPropertiesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(308);
        builder.AddComponentParameter(309, "Class", "mb-3");
        builder.AddComponentParameter(310, "ChildContent", (RenderFragment)RenderPropertyForm);
        builder.CloseComponent();
        
        if (EditingEntity.Properties?.Any() == true)
        {
            MudComponentRenderers.MudFieldRenderers.RenderDenseTable<ApiResourcePropertyDto>(builder, 343, 344, EditingEntity.Properties,
                345, true,
                346, 0,
                347, true,
                348, RenderPropertyHeader,
                358, RenderPropertyRow);
        }
    }
    
    /// <summary>
    /// Key and Value take 5 columns each and the Add button takes 2, filling the 12-column row on
    /// small screens and wider.
    /// </summary>
    private void RenderPropertyForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(311);
        builder.AddComponentParameter(312, "xs", 12);
        builder.AddComponentParameter(313, "sm", 5);
        builder.AddComponentParameter(314, "ChildContent", (RenderFragment)(itemBuilder =>
            MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(itemBuilder, 315, 316, Margin.Dense,
                317, L["Key"],
                318, NewProperty.Key,
                319, EventCallback.Factory.Create<string>(this, value => NewProperty.Key = value))));
        builder.CloseComponent();
        
        builder.OpenComponent<MudItem>(321);
        builder.AddComponentParameter(322, "xs", 12);
        builder.AddComponentParameter(323, "sm", 5);
        builder.AddComponentParameter(324, "ChildContent", (RenderFragment)(itemBuilder =>
            MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(itemBuilder, 325, 326, Margin.Dense,
                327, L["Value"],
                328, NewProperty.Value,
                329, EventCallback.Factory.Create<string>(this, value => NewProperty.Value = value))));
        builder.CloseComponent();
        
        builder.OpenComponent<MudItem>(331);
        builder.AddComponentParameter(332, "xs", 12);
        builder.AddComponentParameter(333, "sm", 2);
        builder.AddComponentParameter(334, "Class", "d-flex align-center");
        builder.AddComponentParameter(335, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudButton>(336);
            itemBuilder.AddComponentParameter(337, "Variant", Variant.Filled);
            itemBuilder.AddComponentParameter(338, "Color", Color.Primary);
            itemBuilder.AddComponentParameter(339, "Size", Size.Small);
            itemBuilder.AddComponentParameter(340, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddPropertyAsync));
            itemBuilder.AddComponentParameter(341, "ChildContent", TextContent(342, L["AddNew"]));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    private void RenderPropertyHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(349);
        builder.AddComponentParameter(350, "ChildContent", TextContent(351, L["Key"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(353);
        builder.AddComponentParameter(354, "ChildContent", TextContent(355, L["Value"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudTh>(357);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Same layout as RenderSecretRow, for key and value properties. The delete button removes this
    /// instance from EditingEntity.Properties, and the removal reaches the server when the dialog
    /// is saved.
    /// </summary>
    private RenderFragment RenderPropertyRow(ApiResourcePropertyDto context)
    {
        return builder =>
        {
            builder.OpenComponent<MudTd>(359);
            builder.AddComponentParameter(360, "ChildContent", TextContent(361, context.Key));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(363);
            builder.AddComponentParameter(364, "ChildContent", TextContent(365, context.Value));
            builder.CloseComponent();
            
            builder.OpenComponent<MudTd>(367);
            builder.AddComponentParameter(368, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(369);
                cellBuilder.AddComponentParameter(370, "Icon", Icons.Material.Filled.Delete);
                cellBuilder.AddComponentParameter(371, "Color", Color.Error);
                cellBuilder.AddComponentParameter(372, "Size", Size.Small);
                cellBuilder.AddComponentParameter(373, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { EditingEntity.Properties.Remove(context); }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };
    }
    
    /// <summary>
    /// Cancel only closes the dialog. Save validates and persists through SaveEditingEntityAsync.
    /// </summary>
    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(376);
        builder.AddComponentParameter(377, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditingEntityAsync));
        builder.AddComponentParameter(378, "ChildContent", TextContent(379, L["Cancel"]));
        builder.CloseComponent();
        
        builder.OpenComponent<MudButton>(381);
        builder.AddComponentParameter(382, "Color", Color.Primary);
        builder.AddComponentParameter(383, "Variant", Variant.Filled);
        builder.AddComponentParameter(384, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEditingEntityAsync));
        builder.AddComponentParameter(385, "ChildContent", TextContent(386, L["Save"]));
        builder.CloseComponent();
    }
    
    #endregion
    
    /// <summary>
    /// Mutable form model shared by create and edit. IsNew decides which fields render and whether
    /// Save builds a CreateApiResourceDto or an UpdateApiResourceDto. Id is set only from a fetched
    /// resource and is used only by the update call.
    /// </summary>
    private class ApiResourceEditModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = default!;
        public string? DisplayName { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Enabled defaults to true; OpenCreateDialog also sets it explicitly.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public bool ShowInDiscoveryDocument { get; set; }
        public string? AllowedAccessTokenSigningAlgorithms { get; set; }
        /// <summary>
        /// Properties and Secrets are assigned by the dialog openers, and the add handlers fall
        /// back to an empty list if either is still null.
        /// </summary>
        public List<ApiResourcePropertyDto> Properties { get; set; } = default!;
        public List<ApiResourceSecretDto> Secrets { get; set; } = default!;
        public bool IsNew { get; set; }
    }
}
