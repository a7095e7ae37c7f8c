/*
 * Admin page for listing, creating, editing and deleting API scopes, built by hand with
 * RenderTreeBuilder rather than Razor markup. A MudTable fetches each page from the scope service
 * through ServerReload, and a single MudDialog serves both create and edit: opening it fills
 * _editModel and the two claim lists, and SaveApiScopesAsync maps them back into a create or
 * update DTO. Permission flags are read once at initialization and gate the toolbar button, the
 * row menu items and the handlers themselves. Component references for the table, dialog and form
 * are captured during rendering and stay null until then, so every use checks them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ApiScope.Dtos;
using Volo.Abp.IdentityServer.ClaimType;
using Volo.Abp.IdentityServer.Localization;
using Volo.Abp.UI.Navigation.Localization.Resource;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

/// <summary>
/// Access to the page needs the API scope policy, and the two routes serve the same page with or
/// without a leading culture segment.
/// </summary>
[Authorize("IdentityServer.ApiScope")]
[Route("/identityserver/api-scopes")]
[Route("/{culture}/identityserver/api-scopes")]
public class ApiScopesManagement : ComponentBase
{
    [Parameter]
    public string Culture { get; set; }
        
    [Inject]
    private IApiScopeAppService ApiScopeAppService { get; set; }

    [Inject]
    private IIdentityServerClaimTypeAppService ClaimTypeAppService { get; set; }

    [Inject]
    private IStringLocalizer<AbpIdentityServerResource> L { get; set; }
        
    [Inject]
    private IStringLocalizer<AbpUiNavigationResource> LU { get; set; }

    [Inject]
    private IAuthorizationService AuthorizationService { get; set; }
    
    [Inject]
    private IUiMessageService UiMessageService { get; set; }

    /// <summary>
    /// Passed to PageHeader on every render and filled only once, in OnInitializedAsync.
    /// </summary>
    protected List<BreadcrumbItem> BreadcrumbItems { get; } = [];

    protected PageToolbar Toolbar { get; } = new();
    
    /// <summary>
    /// Two-way bound to the search box. Typing only updates this field; the filter reaches the
    /// server when the table reloads, which OnFilterKeyUp starts on Enter.
    /// </summary>
    private string _filter = string.Empty;

    /// <summary>
    /// Mirrors the rows of the page currently shown; ServerReload clears and refills it, and it is
    /// also handed to the table as its item source.
    /// </summary>
    private readonly List<ApiScopeWithDetailsDto> _apiScopes = [];
    /// <summary>
    /// Key/value pair being typed on the Properties tab. It is reset whenever the dialog opens and
    /// after a successful add, and left unchanged when the add is rejected.
    /// </summary>
    private ApiScopePropertyDto _newProp = new();

    /// <summary>
    /// Claim type names assigned to the scope being edited; on save, each becomes one
    /// ApiScopeClaimDto in UserClaims.
    /// </summary>
    private readonly List<string> _ownedClaims = [];
    /// <summary>
    /// Claim type names offered for adding. Together with _ownedClaims it forms a partition of all
    /// claim types, and OnAddClaim and OnRemoveClaim move names between the two lists.
    /// </summary>
    private readonly List<string> _notOwnedClaims = [];

    /// <summary>
    /// Captured during rendering, so it is null before the first render; ReloadServerData is
    /// reached through it after filtering, saving and deleting.
    /// </summary>
    private MudTable<ApiScopeWithDetailsDto> _apiScopesTable;
    private MudDialog _apiScopeCreateOrEditDialog;
    private MudForm _apiScopeCreateOrEditForm;
    /// <summary>
    /// Null until a create or edit dialog is first opened. IsNew decides whether Save calls
    /// CreateAsync or UpdateAsync, whether the Name field shows, and whether the Properties tab
    /// exists.
    /// </summary>
    private ApiScopeEditModel _editModel;
    /// <summary>
    /// Set once in SetPermissionsAsync and not refreshed while the page lives.
    /// </summary>
    private bool _canCreateApiScope;
    private bool _canEditApiScope;
    private bool _canDeleteApiScope;
    
    /// <summary>
    /// Permissions must load before SetToolbarItems, because that method reads _canCreateApiScope;
    /// reversed, the create button would never be added. The claim list is loaded up front as well,
    /// so the not-owned chips are filled before any dialog opens.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
        SetBreadcrumbItems();
        SetToolbarItems();
        await SetNotOwnedClaimsAsync();
    }
    
    /// <summary>
    /// Turns the table's zero-based page into skip/take paging: on page 2 with a page size of 10,
    /// SkipCount is 20 and MaxResultCount is 10. The total count is narrowed to int for TableData.
    /// </summary>
    private async Task<TableData<ApiScopeWithDetailsDto>> ServerReload(TableState state, CancellationToken cancellationToken)
    {
        var input = new GetApiScopeListInput
        {
            Filter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize
        };

        var apiScopes = await ApiScopeAppService.GetListAsync(input);

        _apiScopes.Clear();
        _apiScopes.AddRange(apiScopes.Items);
        
        return new TableData<ApiScopeWithDetailsDto> { TotalItems = (int)apiScopes.TotalCount, Items = apiScopes.Items };
    }


    /// <summary>
    /// Only Enter triggers a reload. If the table reference has not been captured yet, the
    /// null-conditional call yields null and a completed task is returned instead.
    /// </summary>
    private Task OnFilterKeyUp(KeyboardEventArgs obj)
    {
        if (obj.Key == "Enter")
        {
            return _apiScopesTable?.ReloadServerData() ?? Task.CompletedTask;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Each permission is a separate grant check, so a user may hold any combination of create,
    /// update and delete.
    /// </summary>
    private async Task SetPermissionsAsync()
    {
        _canCreateApiScope = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiScope.Create");
        _canEditApiScope = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiScope.Update");
        _canDeleteApiScope = await AuthorizationService.IsGrantedAsync("IdentityServer.ApiScope.Delete");
    }
    
    /// <summary>
    /// Appends rather than replaces, so it relies on being called once per component instance; all
    /// three crumbs are plain disabled labels with no link.
    /// </summary>
    private void SetBreadcrumbItems()
    {
        BreadcrumbItems.Add(new BreadcrumbItem(LU["Menu:Administration"], href: null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["Menu:IdentityServer"], href: null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["ApiScopes"], href: null, disabled: true));
    }
    
    /// <summary>
    /// Without create permission the toolbar stays empty, and no other code path opens the create
    /// dialog.
    /// </summary>
    private void SetToolbarItems()
    {
        if (_canCreateApiScope)
        {
            Toolbar.AddButton(L["CreateANewScope"], OpenCreateApiScopesModalAsync, Icons.Material.Filled.Add);
        }
    }

    /// <summary>
    /// Used as the predicate for RemoveAll when an edit dialog subtracts the scope's own claims
    /// from the full list.
    /// </summary>
    private bool IsInClaims(string claim)
    {
        return _ownedClaims.Contains(claim);
    }

    /// <summary>
    /// A new scope starts enabled, with no properties and no owned claims, so after reloading the
    /// full claim list every claim type is offered as not owned.
    /// </summary>
    private async Task OpenCreateApiScopesModalAsync()
    {
        _editModel = new ApiScopeEditModel
        {
            IsNew = true,
            Enabled = true,
            Properties = new List<ApiScopePropertyDto>()
        };

        _newProp = new ApiScopePropertyDto();

        _ownedClaims.Clear();

        await SetNotOwnedClaimsAsync();

        // The dialog reference exists only after the first render; InvokeAsync runs ShowAsync on
        // the component's renderer context.
        if (_apiScopeCreateOrEditDialog != null)
        {
            await InvokeAsync(() => _apiScopeCreateOrEditDialog.ShowAsync());
        }   
    }
    
    /// <summary>
    /// Repeats the permission check so the handler refuses even when called while the menu item is
    /// disabled.
    /// </summary>
    private async Task OpenEditApiScopesModalAsync(ApiScopeWithDetailsDto dto)
    {
        if (!_canEditApiScope)
        {
            return;
        }

        // Loads the scope again by id instead of using the row DTO, so the dialog gets the current
        // values, claims and properties.
        var data = await ApiScopeAppService.GetAsync(dto.Id);
        
        _editModel = new ApiScopeEditModel
        {
            IsNew = false,
            Id = data.Id,
            Name = data.Name,
            DisplayName = data.DisplayName,
            Description = data.Description,
            Enabled = data.Enabled,
            Required = data.Required,
            Emphasize = data.Emphasize,
            ShowInDiscoveryDocument = data.ShowInDiscoveryDocument,
            Properties = data.Properties?.ToList() ?? new List<ApiScopePropertyDto>()
        };

        _newProp = new ApiScopePropertyDto();

        _ownedClaims.Clear();
        // Stores only each claim's Type string; a null UserClaims gives no owned claims.
        _ownedClaims.AddRange(data.UserClaims?.Select(x => x.Type) ?? []);

        // The order matters: SetNotOwnedClaimsAsync clears and refills the full list, so the owned
        // names can only be removed after it returns, or they would show in both lists.
        await SetNotOwnedClaimsAsync();
        
        _notOwnedClaims.RemoveAll(IsInClaims);
        
        if (_apiScopeCreateOrEditDialog != null)
        {
            await InvokeAsync(() => _apiScopeCreateOrEditDialog.ShowAsync());
        }   
    }

    /// <summary>
    /// Replaces the not-owned list with the name of every claim type from the service, without
    /// subtracting owned claims; callers that need that do it afterwards.
    /// </summary>
    private async Task SetNotOwnedClaimsAsync()
    {
        var claims = await ClaimTypeAppService.GetListAsync();

        _notOwnedClaims.Clear();
        _notOwnedClaims.AddRange(claims.Select(x => x.Name));
    }
    
    /// <summary>
    /// Closes without saving; _editModel keeps its values until the next open replaces it.
    /// </summary>
    private async Task CloseCreateOrEditApiScopeModalAsync()
    {
        if (_apiScopeCreateOrEditDialog != null)
        {
            await InvokeAsync(() => _apiScopeCreateOrEditDialog.CloseAsync());
        }
    }
    
    /// <summary>
    /// Validation runs only when the form has been captured; if it fails, the method returns and
    /// the dialog stays open. If a service call throws, the message, close and reload steps that
    /// follow are skipped.
    /// </summary>
    private async Task SaveApiScopesAsync()
    {
        if (_editModel is not null)
        {
            if (_apiScopeCreateOrEditForm is not null)
            {
                await _apiScopeCreateOrEditForm.ValidateAsync();
                if (!_apiScopeCreateOrEditForm.IsValid)
                {
                    return;
                }
            }

            // Owned claim names become claim DTOs holding only their Type.
            var claims = _ownedClaims
                .Select(x => new ApiScopeClaimDto { Type = x })
                .ToList();

            if (_editModel.IsNew)
            {
                // Properties are sent empty on create because the Properties tab is not rendered
                // for a new scope.
                await ApiScopeAppService.CreateAsync(new CreateApiScopeDto
                {
                    Name = _editModel.Name,
                    DisplayName = _editModel.DisplayName,
                    Description = _editModel.Description,
                    Enabled = _editModel.Enabled,
                    Required = _editModel.Required,
                    Emphasize = _editModel.Emphasize,
                    ShowInDiscoveryDocument = _editModel.ShowInDiscoveryDocument,
                    UserClaims = claims,
                    Properties = new List<ApiScopePropertyDto>()
                });
            }
            else
            {
                // Name is not part of the update, because the Name field only appears for new
                // scopes. Properties carry the whole edited list, including additions and removals
                // made in the dialog.
                await ApiScopeAppService.UpdateAsync(_editModel.Id, new UpdateApiScopeDto
                {
                    DisplayName = _editModel.DisplayName,
                    Description = _editModel.Description,
                    Enabled = _editModel.Enabled,
                    Required = _editModel.Required,
                    Emphasize = _editModel.Emphasize,
                    ShowInDiscoveryDocument = _editModel.ShowInDiscoveryDocument,
                    UserClaims = claims,
                    Properties = _editModel.Properties
                });
            }

            await UiMessageService.Success(L["SavedSuccessfully"]);
        
            if (_apiScopeCreateOrEditDialog != null)
            {
                await InvokeAsync(() => _apiScopeCreateOrEditDialog.CloseAsync());
            }

            // Reloading asks ServerReload again with the current page and filter, so the saved row
            // shows its new values.
            if (_apiScopesTable != null)
            {
                await InvokeAsync(_apiScopesTable.ReloadServerData);
            }
        }
    }
    
    /// <summary>
    /// Deletes only with permission and after the user confirms; declining the confirmation leaves
    /// the scope and the table unchanged.
    /// </summary>
    private async Task DeleteApiScopesAsync(ApiScopeWithDetailsDto dto)
    {
        if (_canDeleteApiScope)
        {
            if (await UiMessageService.Confirm(L["ApiScopesDeletionWarningMessage"], L["AreYouSure"]))
            {
                await ApiScopeAppService.DeleteAsync(dto.Id);
                await UiMessageService.Success(L["DeletedSuccessfully"]);
            
                if (_apiScopesTable != null)
                {
                    await InvokeAsync(_apiScopesTable.ReloadServerData);
                }
            }
        }
    }
    
    /// <summary>
    /// Moves a claim from owned back to offered; the Contains check keeps a name from being listed
    /// twice if the handler fires twice.
    /// </summary>
    private void OnRemoveClaim(string claim)
    {
        _ownedClaims.Remove(claim);
    
        if (!_notOwnedClaims.Contains(claim))
        {
            _notOwnedClaims.Add(claim);
        }
    }
    
    /// <summary>
    /// Mirror of OnRemoveClaim: moves a claim from offered to owned without duplicating it.
    /// </summary>
    private void OnAddClaim(string claim)
    {
        _notOwnedClaims.Remove(claim);
    
        if (!_ownedClaims.Contains(claim))
        {
            _ownedClaims.Add(claim);
        }
    }

    /// <summary>
    /// Key and value are both required and are checked in that order, so a pair missing both only
    /// warns about the key. The model's list is changed locally and reaches the server only through
    /// Save.
    /// </summary>
    private async Task OnAddPropertyAsync()
    {
        if (_editModel is not null)
        {
            if (string.IsNullOrWhiteSpace(_newProp.Key))
            {
                await UiMessageService.Warn(L["MissingRequiredField", L["Key"].Value]);
            }
            else if (string.IsNullOrWhiteSpace(_newProp.Value))
            {
                await UiMessageService.Warn(L["MissingRequiredField", L["Value"].Value]);
            }
            else
            {
                // Guards against a null list before adding to it.
                _editModel.Properties ??= [];
            
                // Only an exact duplicate pair is ignored, and silently: adding ("a","1") twice
                // keeps a single entry and leaves the inputs filled, while ("a","2") is still
                // accepted as a second entry with key "a".
                if (!_editModel.Properties.Any(x => x.Key == _newProp.Key && x.Value == _newProp.Value))
                {
                    _editModel.Properties.Add(new ApiScopePropertyDto { Key = _newProp.Key, Value = _newProp.Value });
                    _newProp = new ApiScopePropertyDto();
                }
            }
        }
    }

    /// <summary>
    /// Sequence numbers must stay unique and in a stable order across this method and every helper
    /// it calls, because Blazor matches elements between renders by sequence. Each helper owns a
    /// range (the card uses 7–90, the dialog content 101–254, its actions 256–266), so the numbers
    /// here jump from 6 to 91. New elements need unused numbers inside the range of the method that
    /// emits them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", L["ApiScopes"].Value);
        builder.AddComponentParameter(2, "BreadcrumbItems", BreadcrumbItems);
        builder.AddComponentParameter(3, "Toolbar", Toolbar);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<MudCard>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
        builder.AddMarkupContent(91, "\r\n\r\n");
        builder.OpenComponent<MudDialog>(92);
        builder.AddComponentParameter(93, "DefaultFocus", DefaultFocus.None);
        // With backdrop clicks turned off, the dialog closes only through Cancel or a successful
        // save.
        builder.AddComponentParameter(94, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        });
        builder.AddAttribute(95, "TitleContent", (RenderFragment)BuildDialogTitle);
        builder.AddAttribute(100, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(255, "DialogActions", (RenderFragment)BuildDialogActions);
        // This captured reference is what the open, close and save methods use to show or hide the
        // dialog.
        builder.AddComponentReferenceCapture(267, component => _apiScopeCreateOrEditDialog = (MudDialog)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the filter row and the server-paged table in the card body. The table takes
    /// ServerReload as its data source, BuildTableHeader and BuildTableRow for its columns, a plain
    /// pager, and a callback that stores the table in _apiScopesTable for later reloads.
    /// </summary>
    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(7);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(9);
            content.AddAttribute(10, "ChildContent", (RenderFragment)BuildFilterGrid);
            content.CloseComponent();
            content.AddMarkupContent(28, "\r\n\r\n        ");
            MudComponentRenderers.MudFieldRenderers.RenderServerDataTable<ApiScopeWithDetailsDto>(content, 29, 30, _apiScopes,
                31, ServerReload,
                32, true,
                33, true,
                34, true,
                35, 0,
                36, BuildTableHeader,
                53, BuildTableRow,
                88, pager =>
                {
                    pager.OpenComponent<MudTablePager>(89);
                    pager.CloseComponent();
                },
                90, table => _apiScopesTable = table);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The first grid item is an empty spacer: at sm and up it takes 8 of 12 columns, which pushes
    /// the 4-column search box to the right, while on extra-small screens each item takes the full
    /// width.
    /// </summary>
    private void BuildFilterGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(11);
        builder.AddComponentParameter(12, "xs", 12);
        builder.AddComponentParameter(13, "sm", 8);
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n            ");
        builder.OpenComponent<MudItem>(15);
        builder.AddComponentParameter(16, "xs", 12);
        builder.AddComponentParameter(17, "sm", 4);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
        {
            // The key-up callback handles Enter, and the value callback writes each change into
            // _filter.
            MudComponentRenderers.MudFieldRenderers.RenderSearchTextField<string>(item, 19, 20, Margin.Dense,
                21, L["Search"].Value,
                22, Adornment.Start,
                23, Icons.Material.Filled.Search,
                24, true,
                25, EventCallback.Factory.Create<KeyboardEventArgs>(this, OnFilterKeyUp),
                26, _filter,
                27, EventCallback.Factory.Create<string>(this, value => _filter = value));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Column order must match the cells in BuildTableRow: actions, name, display name,
    /// description. The actions header takes 1% width and does not wrap, so the column shrinks to
    /// fit the menu.
    /// </summary>
    private void BuildTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(37);
        builder.AddComponentParameter(38, "Style", "width: 1%; white-space: nowrap;");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(th => th.AddContent(40, L["Actions"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\r\n                ");
        builder.OpenComponent<MudTh>(42);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(th => th.AddContent(44, L["Name"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(45, "\r\n                ");
        builder.OpenComponent<MudTh>(46);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(th => th.AddContent(48, L["DisplayName"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(49, "\r\n                ");
        builder.OpenComponent<MudTh>(50);
        builder.AddAttribute(51, "ChildContent", (RenderFragment)(th => th.AddContent(52, L["Description"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment per row. Each lambda captures that row's DTO as context, so the edit and
    /// delete items act on the row they belong to.
    /// </summary>
    private RenderFragment BuildTableRow(ApiScopeWithDetailsDto context) => row =>
    {
        row.OpenComponent<MudTd>(54);
        row.AddComponentParameter(55, "DataLabel", L["Actions"].Value);
        row.AddAttribute(56, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudMenu>(57);
            cell.AddComponentParameter(58, "Icon", Icons.Material.Filled.MoreVert);
            cell.AddComponentParameter(59, "Size", Size.Small);
            cell.AddComponentParameter(60, "Dense", true);
            cell.AddAttribute(61, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<MudMenuItem>(62);
                // Items are shown but disabled when the permission is missing, and the handlers
                // check the same flags again.
                menu.AddComponentParameter(63, "Disabled", !_canEditApiScope);
                menu.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditApiScopesModalAsync(context)));
                menu.AddAttribute(65, "ChildContent", (RenderFragment)(item => item.AddContent(66, L["Edit"].Value)));
                menu.CloseComponent();
                menu.AddMarkupContent(67, "\r\n                        ");
                menu.OpenComponent<MudMenuItem>(68);
                menu.AddComponentParameter(69, "Disabled", !_canDeleteApiScope);
                menu.AddComponentParameter(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteApiScopesAsync(context)));
                menu.AddAttribute(71, "ChildContent", (RenderFragment)(item => item.AddContent(72, L["Delete"].Value)));
                menu.CloseComponent();
            }));
            cell.CloseComponent();
        }));
        row.CloseComponent();
        row.AddMarkupContent(73, "\r\n                ");
        row.OpenComponent<MudTd>(74);
        row.AddComponentParameter(75, "DataLabel", L["Name"].Value);
        row.AddAttribute(76, "ChildContent", (RenderFragment)(cell => cell.AddContent(77, context.Name)));
        row.CloseComponent();
        row.AddMarkupContent(78, "\r\n                ");
        row.OpenComponent<MudTd>(79);
        row.AddComponentParameter(80, "DataLabel", L["DisplayName"].Value);
        row.AddAttribute(81, "ChildContent", (RenderFragment)(cell => cell.AddContent(82, context.DisplayName)));
        row.CloseComponent();
        row.AddMarkupContent(83, "\r\n                ");
        row.OpenComponent<MudTd>(84);
        row.AddComponentParameter(85, "DataLabel", L["Description"].Value);
        row.AddAttribute(86, "ChildContent", (RenderFragment)(cell => cell.AddContent(87, context.Description)));
        row.CloseComponent();
    };

    /// <summary>
    /// Shows Create only when a model exists and IsNew is true; with no model yet the title reads
    /// Edit.
    /// </summary>
    private void BuildDialogTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(96);
        builder.AddComponentParameter(97, "Typo", Typo.h6);
        builder.AddAttribute(98, "ChildContent", (RenderFragment)(text =>
            text.AddContent(99, ((_editModel?.IsNew ?? false) ? L["Create"] : L["Edit"]).Value)));
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // The form is only rendered once a create or edit has set the model, because the tabs read
        // _editModel without a null check.
        if (_editModel != null)
        {
            builder.OpenComponent<MudForm>(101);
            builder.AddComponentParameter(102, "Class", "pa-2");
            builder.AddAttribute(103, "ChildContent", (RenderFragment)BuildTabs);
            // SaveApiScopesAsync validates through this reference; while no model exists the form
            // is never rendered and the reference stays null.
            builder.AddComponentReferenceCapture(254, component => _apiScopeCreateOrEditForm = (MudForm)component);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// KeepPanelsAlive keeps the panels that are not selected alive, so values typed on one tab
    /// stay while another tab is shown.
    /// </summary>
    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(104);
        builder.AddComponentParameter(105, "KeepPanelsAlive", true);
        builder.AddComponentParameter(106, "Elevation", 0);
        builder.AddComponentParameter(107, "Rounded", true);
        builder.AddComponentParameter(108, "ApplyEffectsToContainer", true);
        builder.AddAttribute(109, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(110);
            tabs.AddComponentParameter(111, "Text", L["Info"].Value);
            tabs.AddAttribute(112, "ChildContent", (RenderFragment)BuildInfoTab);
            tabs.CloseComponent();
            tabs.AddMarkupContent(158, "\r\n                    ");
            tabs.OpenComponent<MudTabPanel>(159);
            tabs.AddComponentParameter(160, "Text", L["Claims"].Value);
            tabs.AddAttribute(161, "ChildContent", (RenderFragment)BuildClaimsTab);
            tabs.CloseComponent();
            // Properties can only be managed on an existing scope, which matches CreateAsync being
            // sent an empty property list.
            if (!_editModel.IsNew)
            {
                tabs.OpenComponent<MudTabPanel>(185);
                tabs.AddComponentParameter(186, "Text", L["Properties"].Value);
                tabs.AddAttribute(187, "ChildContent", (RenderFragment)BuildPropertiesTab);
                tabs.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Name can only be entered when creating, since UpdateApiScopeDto carries no name; as a
    /// required field it is what the form validation in SaveApiScopesAsync checks.
    /// </summary>
    private void BuildInfoTab(RenderTreeBuilder builder)
    {
        if (_editModel.IsNew)
        {
            MudComponentRenderers.MudFieldRenderers.RenderRequiredTextField<string>(builder, 113, 114, Margin.Dense,
                115, L["Name"].Value,
                116, true,
                117, _editModel.Name,
                118, EventCallback.Factory.Create<string>(this, value => _editModel.Name = value));
        }
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 119, 120, Margin.Dense,
            121, L["DisplayName"].Value,
            122, _editModel.DisplayName,
            123, EventCallback.Factory.Create<string>(this, value => _editModel.DisplayName = value));
        builder.AddMarkupContent(124, "\r\n                        ");
        MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(builder, 125, 126, Margin.Dense,
            127, L["Description"].Value,
            128, _editModel.Description,
            129, EventCallback.Factory.Create<string>(this, value => _editModel.Description = value));
        builder.AddMarkupContent(130, "\r\n                        ");
        BuildCheckBox(builder, 131, L["Required"].Value, _editModel.Required, value => _editModel.Required = value);
        builder.AddMarkupContent(137, "\r\n                        ");
        BuildCheckBox(builder, 138, L["Enabled"].Value, _editModel.Enabled, value => _editModel.Enabled = value);
        builder.AddMarkupContent(144, "\r\n                        ");
        BuildCheckBox(builder, 145, L["ShowInDiscoveryDocument"].Value, _editModel.ShowInDiscoveryDocument, value => _editModel.ShowInDiscoveryDocument = value);
        builder.AddMarkupContent(151, "\r\n                        ");
        BuildCheckBox(builder, 152, L["Emphasize"].Value, _editModel.Emphasize, value => _editModel.Emphasize = value);
    }

    /// <summary>
    /// Uses six consecutive sequence numbers starting at sequence: a call at 131 takes 131 to 136,
    /// so the next element starts at 137. Callers space these calls seven apart to keep room for
    /// the markup in between.
    /// </summary>
    private void BuildCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> valueChanged)
    {
        builder.OpenComponent<MudCheckBox<bool>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Color", Color.Primary);
        builder.AddComponentParameter(sequence + 2, "UncheckedColor", Color.Default);
        builder.AddComponentParameter(sequence + 3, "Label", label);
        builder.AddComponentParameter(sequence + 4, "Value", value);
        builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each chip's close button moves its claim to the other list, so closing an owned chip drops
    /// it from the scope and closing a not-owned chip adds it. The closure captures the loop
    /// variable, which C# foreach gives a fresh copy each iteration, so each chip acts on its own
    /// claim.
    /// </summary>
    private void BuildClaimsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(162);
        builder.AddComponentParameter(163, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(164, "Class", "mb-2");
        builder.AddAttribute(165, "ChildContent", (RenderFragment)(text => text.AddContent(166, L["OwnedClaims"].Value)));
        builder.CloseComponent();
        foreach (var claim in _ownedClaims)
        {
            builder.OpenComponent<MudChip<string>>(167);
            builder.AddComponentParameter(168, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => OnRemoveClaim(claim)));
            builder.AddComponentParameter(169, "Color", Color.Primary);
            builder.AddAttribute(170, "ChildContent", (RenderFragment)(chip => chip.AddContent(171, claim)));
            builder.CloseComponent();
        }
        builder.OpenComponent<MudDivider>(172);
        builder.AddComponentParameter(173, "Class", "my-3");
        builder.CloseComponent();
        builder.AddMarkupContent(174, "\r\n                        ");
        builder.OpenComponent<MudText>(175);
        builder.AddComponentParameter(176, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(177, "Class", "mb-2");
        builder.AddAttribute(178, "ChildContent", (RenderFragment)(text => text.AddContent(179, L["NotOwnedClaims"].Value)));
        builder.CloseComponent();
        foreach (var claim in _notOwnedClaims)
        {
            builder.OpenComponent<MudChip<string>>(180);
            builder.AddComponentParameter(181, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => OnAddClaim(claim)));
            builder.AddComponentParameter(182, "Color", Color.Default);
            builder.AddAttribute(183, "ChildContent", (RenderFragment)(chip => chip.AddContent(184, claim)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The add-property row is always shown; the table below it appears only when the model has at
    /// least one property.
    /// </summary>
    private void BuildPropertiesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(188);
        builder.AddComponentParameter(189, "Class", "mb-3");
        builder.AddAttribute(190, "ChildContent", (RenderFragment)BuildNewPropertyGrid);
        builder.CloseComponent();
        if (_editModel.Properties?.Any() ?? false)
        {
            MudComponentRenderers.MudFieldRenderers.RenderDenseTable<ApiScopePropertyDto>(builder, 223, 224, _editModel.Properties,
                225, true,
                226, 0,
                227, true,
                228, BuildPropertyHeader,
                238, BuildPropertyRow);
        }
    }

    /// <summary>
    /// Key, value and add button split the row 5/5/2 at sm and up, and stack on extra-small
    /// screens.
    /// </summary>
    private void BuildNewPropertyGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(191);
        builder.AddComponentParameter(192, "xs", 12);
        builder.AddComponentParameter(193, "sm", 5);
        builder.AddAttribute(194, "ChildContent", (RenderFragment)(item =>
        {
            MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(item, 195, 196, Margin.Dense,
                197, L["Key"].Value,
                198, _newProp.Key,
                199, EventCallback.Factory.Create<string>(this, value => _newProp.Key = value));
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(200, "\r\n                                ");
        builder.OpenComponent<MudItem>(201);
        builder.AddComponentParameter(202, "xs", 12);
        builder.AddComponentParameter(203, "sm", 5);
        builder.AddAttribute(204, "ChildContent", (RenderFragment)(item =>
        {
            MudComponentRenderers.MudFieldRenderers.RenderLabeledTextField<string>(item, 205, 206, Margin.Dense,
                207, L["Value"].Value,
                208, _newProp.Value,
                209, EventCallback.Factory.Create<string>(this, value => _newProp.Value = value));
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(210, "\r\n                                ");
        builder.OpenComponent<MudItem>(211);
        builder.AddComponentParameter(212, "xs", 12);
        builder.AddComponentParameter(213, "sm", 2);
        builder.AddComponentParameter(214, "Class", "d-flex align-center");
        builder.AddAttribute(215, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudButton>(216);
            item.AddComponentParameter(217, "Variant", Variant.Filled);
            item.AddComponentParameter(218, "Color", Color.Primary);
            item.AddComponentParameter(219, "Size", Size.Small);
            item.AddComponentParameter(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddPropertyAsync));
            item.AddAttribute(221, "ChildContent", (RenderFragment)(button => button.AddContent(222, L["AddNew"].Value)));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The third, empty header sits above the per-row delete button.
    /// </summary>
    private void BuildPropertyHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(229);
        builder.AddAttribute(230, "ChildContent", (RenderFragment)(th => th.AddContent(231, L["Key"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(232, "\r\n                                        ");
        builder.OpenComponent<MudTh>(233);
        builder.AddAttribute(234, "ChildContent", (RenderFragment)(th => th.AddContent(235, L["Value"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(236, "\r\n                                        ");
        builder.OpenComponent<MudTh>(237);
        builder.CloseComponent();
    }

    private RenderFragment BuildPropertyRow(ApiScopePropertyDto context) => row =>
    {
        row.OpenComponent<MudTd>(239);
        row.AddAttribute(240, "ChildContent", (RenderFragment)(cell => cell.AddContent(241, context.Key)));
        row.CloseComponent();
        row.AddMarkupContent(242, "\r\n                                        ");
        row.OpenComponent<MudTd>(243);
        row.AddAttribute(244, "ChildContent", (RenderFragment)(cell => cell.AddContent(245, context.Value)));
        row.CloseComponent();
        row.AddMarkupContent(246, "\r\n                                        ");
        row.OpenComponent<MudTd>(247);
        row.AddAttribute(248, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(249);
            cell.AddComponentParameter(250, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(251, "Color", Color.Error);
            cell.AddComponentParameter(252, "Size", Size.Small);
            // Removes this entry from the model's property list at once; the server sees the
            // change only when the dialog is saved.
            cell.AddComponentParameter(253, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editModel.Properties.Remove(context)));
            cell.CloseComponent();
        }));
        row.CloseComponent();
    };

    /// <summary>
    /// Cancel closes without saving; Save runs validation and persistence through
    /// SaveApiScopesAsync.
    /// </summary>
    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(256);
        builder.AddComponentParameter(257, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCreateOrEditApiScopeModalAsync));
        builder.AddAttribute(258, "ChildContent", (RenderFragment)(button => button.AddContent(259, L["Cancel"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(260, "\r\n        ");
        builder.OpenComponent<MudButton>(261);
        builder.AddComponentParameter(262, "Color", Color.Primary);
        builder.AddComponentParameter(263, "Variant", Variant.Filled);
        builder.AddComponentParameter(264, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveApiScopesAsync));
        builder.AddAttribute(265, "ChildContent", (RenderFragment)(button => button.AddContent(266, L["Save"].Value)));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Holds the dialog's values between opening and saving. Id is meaningful only when IsNew is
    /// false, and Enabled defaults to true.
    /// </summary>
    private sealed class ApiScopeEditModel
    {
        public bool IsNew { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        public List<ApiScopePropertyDto> Properties { get; set; }
    }
}
