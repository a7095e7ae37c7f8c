/*
 * Renders an admin page that lists identity resources in a server-paged, filterable table and
 * edits them in one shared dialog. Before anything loads, the page requires the identity-resource
 * authorization policy. On init it checks the create, update and delete permissions, then builds
 * the breadcrumbs and toolbar, then loads the claim types. The table fetches each page through
 * ServerReload, row menu items call EditEntityAsync or DeleteEntityAsync, and the toolbar button
 * calls HandleInitCreateEntityModalAsync. Both dialog paths fill the shared Model, Claims and
 * NotOwnedClaims fields before showing the dialog, and Save sends Model to the app service as a
 * create or an update depending on its new flag, then reloads the table.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using MudComponentRenderers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars;
using Volo.Abp.IdentityServer.ClaimType;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;
using Volo.Abp.IdentityServer.Localization;
using Volo.Abp.UI.Navigation.Localization.Resource;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

/// <summary>
/// The page answers on two routes, with and without a leading culture segment; the culture route is
/// what fills the Culture parameter.
/// </summary>
[Route("/identityserver/identity-resources")]
[Authorize("IdentityServer.IdentityResource")]
[Route("/{culture}/identityserver/identity-resources")]
public class IdentityResourcesManagement : ComponentBase
{
    /// <summary>
    /// Bound only from the culture route segment and not read anywhere else in this component.
    /// </summary>
    [Parameter]
    public string Culture { get; set; }

    [Inject]
    private IIdentityResourceAppService IdentityResourceAppService { get; set; }
    [Inject]
    private IIdentityServerClaimTypeAppService ClaimTypeAppService { get; set; }
    [Inject]
    private IStringLocalizer<AbpIdentityServerResource> L { get; set; }
    [Inject]
    private IStringLocalizer<AbpUiNavigationResource> LNavi { get; set; }
    [Inject]
    private IAuthorizationService AuthorizationService { get; set; }
    [Inject]
    private IUiMessageService UiMessageService { get; set; }

    /// <summary>
    /// Filled once by SetBreadcrumbItems during init and passed as-is to the page header on every
    /// render.
    /// </summary>
    protected List<BreadcrumbItem> BreadcrumbItems { get; } = new List<BreadcrumbItem>();
    protected PageToolbar Toolbar { get; } = new PageToolbar();
    /// <summary>
    /// Mirrors the items of the table's current page; ServerReload replaces the contents rather
    /// than appending, so it never holds more than one page.
    /// </summary>
    readonly List<IdentityResourceWithDetailsDto> IdentityResources = new List<IdentityResourceWithDetailsDto>();

    /// <summary>
    /// Updated on every change of the search field, but it only affects results when the table
    /// reloads, either on Enter or after a save or delete.
    /// </summary>
    string _filter = string.Empty;
    /// <summary>
    /// Set by the reference capture in RenderCardContent; it stays null until the table has
    /// rendered, which is why every use is null-checked.
    /// </summary>
    MudTable<IdentityResourceWithDetailsDto> table;
    /// <summary>
    /// Captured in BuildRenderTree; the dialog is always in the render tree and is only shown or
    /// hidden through this reference.
    /// </summary>
    MudDialog dialog;
    /// <summary>
    /// Captured in RenderDialogContent, which renders nothing while Model is null, so this stays
    /// null until the dialog has first been filled.
    /// </summary>
    MudForm form;
    /// <summary>
    /// Each flag is true when the matching permission is not granted; SetPermissionsAsync sets them
    /// once on init and they are not refreshed afterwards.
    /// </summary>
    bool _createDisabled, _updateDisabled, _deleteDisabled;

    /// <summary>
    /// Shared form state for the dialog, null until a create or edit is started; each start
    /// replaces it with a fresh instance.
    /// </summary>
    EditableResource Model;
    /// <summary>
    /// Holds the editable copy of one identity resource; the new flag picks between the create and
    /// update calls on Save and decides which fields and tabs the dialog shows.
    /// </summary>
    private class EditableResource
    {
        private bool _isNew;
        private Guid _id;

        /// <summary>
        /// The new flag and the id are kept behind get and set methods rather than as properties,
        /// so they are only changed explicitly by the code that opens the dialog.
        /// </summary>
        public bool GetIsNew() => _isNew;
        public void SetIsNew(bool isNew) => _isNew = isNew;
        public Guid GetId() => _id;
        public void SetId(Guid id) => _id = id;

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Defaults to enabled; the create path also sets this explicitly.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        /// <summary>
        /// Edited in place by the properties tab; on update the whole list is sent, so adds and
        /// removals there take effect only when Save is pressed.
        /// </summary>
        public List<IdentityResourcePropertyDto> Properties { get; set; }
    }

    /// <summary>
    /// Claim type names the edited resource owns; together with NotOwnedClaims it splits the full
    /// claim type list into two disjoint sets shown as chips.
    /// </summary>
    List<string> Claims = new List<string>();
    /// <summary>
    /// Claim type names available but not owned; GetAllClaimTypes refills it with every claim type,
    /// so callers must remove the owned ones afterwards.
    /// </summary>
    List<string> NotOwnedClaims = new List<string>();
    /// <summary>
    /// Scratch key/value pair bound to the two input fields of the properties tab; it is copied
    /// into Model.Properties on add, never added itself.
    /// </summary>
    IdentityResourcePropertyDto Property = new IdentityResourcePropertyDto();

    /// <summary>
    /// Order matters: permissions must be known before SetToolbar, which skips the create button
    /// when creating is not allowed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
        SetBreadcrumbItems();
        SetToolbar();
        await GetAllClaimTypes();
    }

    /// <summary>
    /// Called by the table for every page, sort or reload; it maps the zero-based page to a skip
    /// count, so page 2 with page size 10 asks for items 20 to 29.
    /// </summary>
    private async Task<TableData<IdentityResourceWithDetailsDto>> ServerReload(TableState state, CancellationToken cancellationToken)
    {
        var input = new GetIdentityResourceListInput
        {
            Filter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize
        };

        // The cancellation token from the table is not passed on, so a superseded request still
        // runs to completion.
        var response = await IdentityResourceAppService.GetListAsync(input);

        IdentityResources.Clear();
        IdentityResources.AddRange(response.Items);

        // The service reports a long total, which is narrowed to int for the table's pager.
        return new TableData<IdentityResourceWithDetailsDto>
        {
            TotalItems = (int)response.TotalCount,
            Items = response.Items
        };
    }

    /// <summary>
    /// Typing only updates _filter; a server round trip happens only on Enter, and nothing happens
    /// if the table reference is not yet captured.
    /// </summary>
    private Task HandleKeyUp(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            return table?.ReloadServerData() ?? Task.CompletedTask;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Prepares a blank resource: enabled and shown in the discovery document by default, no owned
    /// claims, and every claim type listed as not owned.
    /// </summary>
    private async Task HandleInitCreateEntityModalAsync()
    {
        Model = new EditableResource
        {
            Enabled = true,
            ShowInDiscoveryDocument = true,
            Properties = new List<IdentityResourcePropertyDto>()
        };
        Model.SetIsNew(true);
        Property = new IdentityResourcePropertyDto();
        Claims.Clear();

        // Refreshes the full claim list on every open, so claim types added elsewhere appear
        // without reloading the page.
        await GetAllClaimTypes();

        if (dialog != null)
        {
            await InvokeAsync(() => dialog.ShowAsync());
        }
    }

    /// <summary>
    /// Reloads the resource by id instead of using the row DTO, so the dialog shows the server's
    /// current values including claims and properties.
    /// </summary>
    private async Task EditEntityAsync(IdentityResourceWithDetailsDto dto)
    {
        if (_updateDisabled)
        {
            return;
        }

        var identityResource = await IdentityResourceAppService.GetAsync(dto.Id);

        Model = new EditableResource
        {
            Name = identityResource.Name,
            DisplayName = identityResource.DisplayName,
            Description = identityResource.Description,
            Enabled = identityResource.Enabled,
            Required = identityResource.Required,
            Emphasize = identityResource.Emphasize,
            ShowInDiscoveryDocument = identityResource.ShowInDiscoveryDocument,
            Properties = identityResource.Properties?.ToList() ?? new List<IdentityResourcePropertyDto>()
        };
        Model.SetIsNew(false);
        Model.SetId(identityResource.Id);
        Property = new IdentityResourcePropertyDto();

        Claims.Clear();
        // A resource with no user claims ends up with an empty owned list instead of failing on
        // null.
        Claims.AddRange(identityResource.UserClaims?.Select(x => x.Type) ?? Enumerable.Empty<string>());

        // Must run after Claims is filled: it resets NotOwnedClaims to all claim types, and the
        // next step subtracts the owned ones. With claim types email, name and role and an owned
        // email, NotOwnedClaims becomes name and role.
        await GetAllClaimTypes();

        NotOwnedClaims.RemoveAll(Claims.Contains);

        if (dialog != null)
        {
            await InvokeAsync(() => dialog.ShowAsync());
        }
    }

    /// <summary>
    /// The permission check repeats the disabled menu item as a guard; nothing is deleted unless
    /// the user confirms the warning.
    /// </summary>
    private async Task DeleteEntityAsync(IdentityResourceWithDetailsDto dto)
    {
        if (_deleteDisabled)
        {
            return;
        }

        var confirmed = await UiMessageService.Confirm(L["IdentityResourcesDeletionWarningMessage"], L["AreYouSure"]);

        if (confirmed)
        {
            await IdentityResourceAppService.DeleteAsync(dto.Id);
            await UiMessageService.Success(L["DeletedSuccessfully"]);

            // Reloading re-runs ServerReload so the deleted row leaves the current page and the
            // total count updates.
            if (table != null)
            {
                await InvokeAsync(table.ReloadServerData);
            }
        }
    }

    /// <summary>
    /// Handles Save for both create and edit; it does nothing if no dialog session has been
    /// started.
    /// </summary>
    private async Task CreateEntityAsync()
    {
        if (Model == null) return;

        // Validation only runs once the form reference exists; an invalid form keeps the dialog
        // open with its messages and sends nothing.
        if (form != null)
        {
            await form.ValidateAsync();

            if (!form.IsValid)
            {
                return;
            }
        }

        // Only the claim type names are sent; the owned list becomes one claim DTO per entry.
        var userClaims = Claims.Select(x => new IdentityResourceClaimDto { Type = x }).ToList();

        if (Model.GetIsNew())
        {
            await IdentityResourceAppService.CreateAsync(new CreateIdentityResourceDto
            {
                Name = Model.Name,
                DisplayName = Model.DisplayName,
                Description = Model.Description,
                Enabled = Model.Enabled,
                Required = Model.Required,
                Emphasize = Model.Emphasize,
                ShowInDiscoveryDocument = Model.ShowInDiscoveryDocument,
                UserClaims = userClaims,
                Properties = new List<IdentityResourcePropertyDto>()
            });
        }
        else
        {
            await IdentityResourceAppService.UpdateAsync(Model.GetId(), new UpdateIdentityResourceDto
            {
                Name = Model.Name,
                DisplayName = Model.DisplayName,
                Description = Model.Description,
                Enabled = Model.Enabled,
                Required = Model.Required,
                Emphasize = Model.Emphasize,
                ShowInDiscoveryDocument = Model.ShowInDiscoveryDocument,
                UserClaims = userClaims,
                Properties = Model.Properties,
            });
        }

        // The dialog closes and the table reloads only after the service call succeeds; if it
        // throws, the dialog stays open with the user's input.
        await UiMessageService.Success(L["SavedSuccessfully"]);

        if (dialog != null)
        {
            await InvokeAsync(() => dialog.CloseAsync());
        }

        if (table != null)
        {
            await InvokeAsync(table.ReloadServerData);
        }
    }

    /// <summary>
    /// Closes without saving; Model keeps its edits, but the next create or edit replaces it, so
    /// they are discarded.
    /// </summary>
    private async Task CloseEditModalAsync()
    {
        if (dialog != null)
        {
            await InvokeAsync(() => dialog.CloseAsync());
        }
    }

    /// <summary>
    /// Moves a chip from owned to not owned when its close icon is clicked; the contains check
    /// keeps a claim from being listed twice.
    /// </summary>
    private void OnClaimClose(string claim)
    {
        Claims.Remove(claim);
        if (!NotOwnedClaims.Contains(claim))
        {
            NotOwnedClaims.Add(claim);
        }
    }

    /// <summary>
    /// Reverse of OnClaimClose: closing a not-owned chip makes that claim owned.
    /// </summary>
    private void OnNotOwnedClaimClose(string claim)
    {
        NotOwnedClaims.Remove(claim);
        if (!Claims.Contains(claim))
        {
            Claims.Add(claim);
        }
    }

    /// <summary>
    /// Replaces NotOwnedClaims with every claim type name and leaves Claims alone; callers that
    /// already own claims must remove them again.
    /// </summary>
    private async Task GetAllClaimTypes()
    {
        var claimsResponse = await ClaimTypeAppService.GetListAsync();
        NotOwnedClaims.Clear();
        NotOwnedClaims.AddRange(claimsResponse.Select(x => x.Name));
    }

    /// <summary>
    /// Each flag is the negation of the grant result, so disabled means not permitted.
    /// </summary>
    private async Task SetPermissionsAsync()
    {
        _createDisabled = !await AuthorizationService.IsGrantedAsync("IdentityServer.IdentityResource.Create");
        _updateDisabled = !await AuthorizationService.IsGrantedAsync("IdentityServer.IdentityResource.Update");
        _deleteDisabled = !await AuthorizationService.IsGrantedAsync("IdentityServer.IdentityResource.Delete");
    }

    /// <summary>
    /// All three crumbs are disabled, so they show the page's position without linking anywhere.
    /// </summary>
    private void SetBreadcrumbItems()
    {
        BreadcrumbItems.Add(new BreadcrumbItem(LNavi["Menu:Administration"], null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["Menu:IdentityServer"], null, disabled: true));
        BreadcrumbItems.Add(new BreadcrumbItem(L["IdentityResources"], null, disabled: true));
    }

    /// <summary>
    /// The create button is only added when the user may create; HandleInitCreateEntityModalAsync
    /// does not check the permission itself.
    /// </summary>
    private void SetToolbar()
    {
        if (_createDisabled)
        {
            return;
        }

        Toolbar.AddButton(L["CreateANewResource"], async () =>
        {
            await HandleInitCreateEntityModalAsync();
        }, icon: Icons.Material.Filled.Add);
    }

    private async Task AddPropertyAsync()
    {
        if (Model != null)
        {
            if (string.IsNullOrWhiteSpace(Property.Key))
            {
                await UiMessageService.Warn(L["MissingRequiredField", L["Key"].Value]);
                return;
            }

            if (string.IsNullOrWhiteSpace(Property.Value))
            {
                await UiMessageService.Warn(L["MissingRequiredField", L["Value"].Value]);
                return;
            }
            else
            {
                Model.Properties ??= new List<IdentityResourcePropertyDto>();

                if (!Model.Properties.Any(x => x.Key == Property.Key && x.Value == Property.Value))
                {
                    Model.Properties.Add(new IdentityResourcePropertyDto { Key = Property.Key, Value = Property.Value });
                    Property = new IdentityResourcePropertyDto();
                }
            }
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants from one shared range across all render helpers, so the
    /// diffing stays stable between renders; new elements need unused numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", L["IdentityResources"].Value);
        builder.AddComponentParameter(2, "BreadcrumbItems", BreadcrumbItems);
        builder.AddComponentParameter(3, "Toolbar", Toolbar);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<MudCard>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(7);
            card.AddAttribute(8, "ChildContent", (RenderFragment)RenderCardContent);
            card.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(91, "\r\n\r\n");
        builder.OpenComponent<MudDialog>(92);
        builder.AddComponentParameter(93, "DefaultFocus", DefaultFocus.None);
        // Clicking the backdrop does not close the dialog, so only Cancel or a successful Save
        // closes it.
        builder.AddComponentParameter(94, "Options", new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Medium, FullWidth = true });
        builder.AddAttribute(95, "TitleContent", (RenderFragment)RenderDialogTitle);
        builder.AddAttribute(100, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(260, "DialogActions", (RenderFragment)RenderDialogActions);
        // The dialog itself is always rendered; its title, content and actions are re-rendered
        // from the current Model whenever it is shown.
        builder.AddComponentReferenceCapture(272, component => dialog = (MudDialog)component);
        builder.CloseComponent();
    }

    private void RenderCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(9);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(11);
            grid.AddComponentParameter(12, "xs", 12);
            grid.AddComponentParameter(13, "sm", 8);
            grid.CloseComponent();
            grid.AddMarkupContent(14, "\r\n            ");
            grid.OpenComponent<MudItem>(15);
            grid.AddComponentParameter(16, "xs", 12);
            grid.AddComponentParameter(17, "sm", 4);
            grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                MudFieldRenderers.RenderSearchTextField<string>(item, 19, 20, Margin.Dense, 21, L["Search"], 22, Adornment.Start, 23, Icons.Material.Filled.Search, 24, true, 25,
                    EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp), 26, _filter, 27,
                    EventCallback.Factory.Create<string>(this, value => _filter = value))));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\r\n\r\n        ");
        // Binds the table to ServerReload for its data and to the header, row and pager fragments
        // below; the final callback stores the table reference used for reloads.
        MudFieldRenderers.RenderServerDataTable<IdentityResourceWithDetailsDto>(builder, 29, 30, IdentityResources, 31, ServerReload, 32, true, 33, true, 34, true, 35, 0,
            36, RenderTableHeader,
            53, RenderTableRow,
            88, pager =>
            {
                pager.OpenComponent<MudTablePager>(89);
                pager.CloseComponent();
            },
            90, reference => table = reference);
    }

    private void RenderTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(37);
        builder.AddComponentParameter(38, "Style", "width: 1%; white-space: nowrap;");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(th => th.AddContent(40, L["Actions"])));
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\r\n                ");
        builder.OpenComponent<MudTh>(42);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(th => th.AddContent(44, L["Name"])));
        builder.CloseComponent();
        builder.AddMarkupContent(45, "\r\n                ");
        builder.OpenComponent<MudTh>(46);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(th => th.AddContent(48, L["DisplayName"])));
        builder.CloseComponent();
        builder.AddMarkupContent(49, "\r\n                ");
        builder.OpenComponent<MudTh>(50);
        builder.AddAttribute(51, "ChildContent", (RenderFragment)(th => th.AddContent(52, L["Description"])));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each row captures its own DTO so the Edit and Delete items act on that row; the items are
    /// disabled when the permission flags say so, and the handlers also check.
    /// </summary>
    private RenderFragment RenderTableRow(IdentityResourceWithDetailsDto context) => row =>
    {
        row.OpenComponent<MudTd>(54);
        row.AddComponentParameter(55, "DataLabel", L["Actions"].Value);
        row.AddAttribute(56, "ChildContent", (RenderFragment)(td =>
        {
            td.OpenComponent<MudMenu>(57);
            td.AddComponentParameter(58, "Icon", Icons.Material.Filled.MoreVert);
            td.AddComponentParameter(59, "Size", Size.Small);
            td.AddComponentParameter(60, "Dense", true);
            td.AddAttribute(61, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<MudMenuItem>(62);
                menu.AddComponentParameter(63, "Disabled", _updateDisabled);
                menu.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditEntityAsync(context)));
                menu.AddAttribute(65, "ChildContent", (RenderFragment)(item => item.AddContent(66, L["Edit"])));
                menu.CloseComponent();
                menu.AddMarkupContent(67, "\r\n                        ");
                menu.OpenComponent<MudMenuItem>(68);
                menu.AddComponentParameter(69, "Disabled", _deleteDisabled);
                menu.AddComponentParameter(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteEntityAsync(context)));
                menu.AddAttribute(71, "ChildContent", (RenderFragment)(item => item.AddContent(72, L["Delete"])));
                menu.CloseComponent();
            }));
            td.CloseComponent();
        }));
        row.CloseComponent();
        row.AddMarkupContent(73, "\r\n                ");
        row.OpenComponent<MudTd>(74);
        row.AddComponentParameter(75, "DataLabel", L["Name"].Value);
        row.AddAttribute(76, "ChildContent", (RenderFragment)(td => td.AddContent(77, context.Name)));
        row.CloseComponent();
        row.AddMarkupContent(78, "\r\n                ");
        row.OpenComponent<MudTd>(79);
        row.AddComponentParameter(80, "DataLabel", L["DisplayName"].Value);
        row.AddAttribute(81, "ChildContent", (RenderFragment)(td => td.AddContent(82, context.DisplayName)));
        row.CloseComponent();
        row.AddMarkupContent(83, "\r\n                ");
        row.OpenComponent<MudTd>(84);
        row.AddComponentParameter(85, "DataLabel", L["Description"].Value);
        row.AddAttribute(86, "ChildContent", (RenderFragment)(td => td.AddContent(87, context.Description)));
        row.CloseComponent();
    };

    /// <summary>
    /// Before any dialog session Model is null and the title falls back to the edit label.
    /// </summary>
    private void RenderDialogTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(96);
        builder.AddComponentParameter(97, "Typo", Typo.h6);
        builder.AddAttribute(98, "ChildContent", (RenderFragment)(text =>
            text.AddContent(99, (Model?.GetIsNew() ?? false) ? L["Create"].Value : L["Edit"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing until a create or edit has set Model, which also means the form reference is
    /// not captured before then.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        if (Model == null)
        {
            return;
        }

        builder.OpenComponent<MudForm>(101);
        builder.AddComponentParameter(102, "Class", "pa-2");
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTabs>(104);
            // Keeping panels alive keeps every tab's inputs in the form while switching tabs, so
            // form validation on Save covers fields on hidden tabs too.
            content.AddComponentParameter(105, "KeepPanelsAlive", true);
            content.AddComponentParameter(106, "Elevation", 0);
            content.AddComponentParameter(107, "Rounded", true);
            content.AddComponentParameter(108, "ApplyEffectsToContainer", true);
            content.AddAttribute(109, "ChildContent", (RenderFragment)RenderTabs);
            content.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(259, component => form = (MudForm)component);
        builder.CloseComponent();
    }

    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(110);
        builder.AddComponentParameter(111, "Text", L["Info"].Value);
        builder.AddAttribute(112, "ChildContent", (RenderFragment)RenderInfoTab);
        builder.CloseComponent();
        builder.AddMarkupContent(163, "\r\n                    ");
        builder.OpenComponent<MudTabPanel>(164);
        builder.AddComponentParameter(165, "Text", L["Claims"].Value);
        builder.AddAttribute(166, "ChildContent", (RenderFragment)RenderClaimsTab);
        builder.CloseComponent();

        // The properties tab is only offered for existing resources; creation always sends an
        // empty property list.
        if (!Model.GetIsNew())
        {
            builder.OpenComponent<MudTabPanel>(190);
            builder.AddComponentParameter(191, "Text", L["Properties"].Value);
            builder.AddAttribute(192, "ChildContent", (RenderFragment)RenderPropertiesTab);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The name is required and editable only while creating; for an existing resource it is shown
    /// read-only and sent back unchanged.
    /// </summary>
    private void RenderInfoTab(RenderTreeBuilder builder)
    {
        if (Model.GetIsNew())
        {
            MudFieldRenderers.RenderRequiredTextField<string>(builder, 113, 114, Margin.Dense, 115, L["Name"], 116, true, 117, Model.Name, 118,
                EventCallback.Factory.Create<string>(this, value => Model.Name = value));
        }
        else
        {
            MudFieldRenderers.RenderDisabledTextField<string>(builder, 119, 120, Margin.Dense, 121, Model.Name, 122, L["Name"], 123, true);
        }

        MudFieldRenderers.RenderLabeledTextField<string>(builder, 124, 125, Margin.Dense, 126, L["DisplayName"], 127, Model.DisplayName, 128,
            EventCallback.Factory.Create<string>(this, value => Model.DisplayName = value));
        builder.AddMarkupContent(129, "\r\n                        ");
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 130, 131, Margin.Dense, 132, L["Description"], 133, Model.Description, 134,
            EventCallback.Factory.Create<string>(this, value => Model.Description = value));
        builder.AddMarkupContent(135, "\r\n                        ");
        RenderCheckBox(builder, 136, L["Enabled"], Model.Enabled, value => Model.Enabled = value);
        builder.AddMarkupContent(142, "\r\n                        ");
        RenderCheckBox(builder, 143, L["Required"], Model.Required, value => Model.Required = value);
        builder.AddMarkupContent(149, "\r\n                        ");
        RenderCheckBox(builder, 150, L["Emphasize"], Model.Emphasize, value => Model.Emphasize = value);
        builder.AddMarkupContent(156, "\r\n                        ");
        RenderCheckBox(builder, 157, L["ShowInDiscoveryDocument"], Model.ShowInDiscoveryDocument, value => Model.ShowInDiscoveryDocument = value);
    }

    /// <summary>
    /// Uses six consecutive sequence numbers starting at sequence, so callers leave gaps of seven:
    /// 136 uses 136 to 141 and the next markup takes 142.
    /// </summary>
    private void RenderCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> valueChanged)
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
    /// Each chip's close icon moves its claim to the other list; the lists are re-read on the next
    /// render, so the chip shows up on the other side.
    /// </summary>
    private void RenderClaimsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(167);
        builder.AddComponentParameter(168, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(169, "Class", "mb-2");
        builder.AddAttribute(170, "ChildContent", (RenderFragment)(text => text.AddContent(171, L["OwnedClaims"])));
        builder.CloseComponent();

        // Chips in the loop share one sequence number, which the render tree accepts for repeated
        // siblings; each closure captures its own loop variable.
        foreach (var claim in Claims)
        {
            builder.OpenComponent<MudChip<string>>(172);
            builder.AddComponentParameter(173, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => OnClaimClose(claim)));
            builder.AddComponentParameter(174, "Color", Color.Primary);
            builder.AddAttribute(175, "ChildContent", (RenderFragment)(chip => chip.AddContent(176, claim)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudDivider>(177);
        builder.AddComponentParameter(178, "Class", "my-3");
        builder.CloseComponent();
        builder.AddMarkupContent(179, "\r\n                        ");
        builder.OpenComponent<MudText>(180);
        builder.AddComponentParameter(181, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(182, "Class", "mb-2");
        builder.AddAttribute(183, "ChildContent", (RenderFragment)(text => text.AddContent(184, L["NotOwnedClaims"])));
        builder.CloseComponent();

        foreach (var claim in NotOwnedClaims)
        {
            builder.OpenComponent<MudChip<string>>(185);
            builder.AddComponentParameter(186, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => OnNotOwnedClaimClose(claim)));
            builder.AddComponentParameter(187, "Color", Color.Default);
            builder.AddAttribute(188, "ChildContent", (RenderFragment)(chip => chip.AddContent(189, claim)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The key and value inputs edit the scratch Property, and the add button copies it into
    /// Model.Properties after validation.
    /// </summary>
    private void RenderPropertiesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(193);
        builder.AddComponentParameter(194, "Class", "mb-3");
        builder.AddAttribute(195, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(196);
            grid.AddComponentParameter(197, "xs", 12);
            grid.AddComponentParameter(198, "sm", 5);
            grid.AddAttribute(199, "ChildContent", (RenderFragment)(item =>
                MudFieldRenderers.RenderLabeledTextField<string>(item, 200, 201, Margin.Dense, 202, L["Key"], 203, Property.Key, 204,
                    EventCallback.Factory.Create<string>(this, value => Property.Key = value))));
            grid.CloseComponent();
            grid.AddMarkupContent(205, "\r\n                                ");
            grid.OpenComponent<MudItem>(206);
            grid.AddComponentParameter(207, "xs", 12);
            grid.AddComponentParameter(208, "sm", 5);
            grid.AddAttribute(209, "ChildContent", (RenderFragment)(item =>
                MudFieldRenderers.RenderLabeledTextField<string>(item, 210, 211, Margin.Dense, 212, L["Value"], 213, Property.Value, 214,
                    EventCallback.Factory.Create<string>(this, value => Property.Value = value))));
            grid.CloseComponent();
            grid.AddMarkupContent(215, "\r\n                                ");
            grid.OpenComponent<MudItem>(216);
            grid.AddComponentParameter(217, "xs", 12);
            grid.AddComponentParameter(218, "sm", 2);
            grid.AddComponentParameter(219, "Class", "d-flex align-center");
            grid.AddAttribute(220, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(221);
                item.AddComponentParameter(222, "Variant", Variant.Filled);
                item.AddComponentParameter(223, "Color", Color.Primary);
                item.AddComponentParameter(224, "Size", Size.Small);
                item.AddComponentParameter(225, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPropertyAsync));
                item.AddAttribute(226, "ChildContent", (RenderFragment)(button => button.AddContent(227, L["AddNew"])));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        // The table is only rendered when at least one property exists, so an empty or null list
        // shows just the input row.
        if (Model.Properties?.Any() ?? false)
        {
            MudFieldRenderers.RenderDenseTable<IdentityResourcePropertyDto>(builder, 228, 229, Model.Properties, 230, true, 231, 0, 232, true,
                233, RenderPropertiesHeader,
                243, RenderPropertyRow);
        }
    }

    private void RenderPropertiesHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(234);
        builder.AddAttribute(235, "ChildContent", (RenderFragment)(th => th.AddContent(236, L["Key"])));
        builder.CloseComponent();
        builder.AddMarkupContent(237, "\r\n                                        ");
        builder.OpenComponent<MudTh>(238);
        builder.AddAttribute(239, "ChildContent", (RenderFragment)(th => th.AddContent(240, L["Value"])));
        builder.CloseComponent();
        builder.AddMarkupContent(241, "\r\n                                        ");
        builder.OpenComponent<MudTh>(242);
        builder.CloseComponent();
    }

    /// <summary>
    /// The delete button removes this exact DTO instance from Model.Properties; the change reaches
    /// the server only when Save sends the update.
    /// </summary>
    private RenderFragment RenderPropertyRow(IdentityResourcePropertyDto context) => row =>
    {
        row.OpenComponent<MudTd>(244);
        row.AddAttribute(245, "ChildContent", (RenderFragment)(td => td.AddContent(246, context.Key)));
        row.CloseComponent();
        row.AddMarkupContent(247, "\r\n                                        ");
        row.OpenComponent<MudTd>(248);
        row.AddAttribute(249, "ChildContent", (RenderFragment)(td => td.AddContent(250, context.Value)));
        row.CloseComponent();
        row.AddMarkupContent(251, "\r\n                                        ");
        row.OpenComponent<MudTd>(252);
        row.AddAttribute(253, "ChildContent", (RenderFragment)(td =>
        {
            td.OpenComponent<MudIconButton>(254);
            td.AddComponentParameter(255, "Icon", Icons.Material.Filled.Delete);
            td.AddComponentParameter(256, "Color", Color.Error);
            td.AddComponentParameter(257, "Size", Size.Small);
            td.AddComponentParameter(258, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                Model.Properties.Remove(context);
            }));
            td.CloseComponent();
        }));
        row.CloseComponent();
    };

    /// <summary>
    /// Save calls CreateEntityAsync for both new and existing resources; that method picks create
    /// or update from Model's new flag.
    /// </summary>
    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(261);
        builder.AddComponentParameter(262, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseEditModalAsync));
        builder.AddAttribute(263, "ChildContent", (RenderFragment)(button => button.AddContent(264, L["Cancel"])));
        builder.CloseComponent();
        builder.AddMarkupContent(265, "\r\n        ");
        builder.OpenComponent<MudButton>(266);
        builder.AddComponentParameter(267, "Color", Color.Primary);
        builder.AddComponentParameter(268, "Variant", Variant.Filled);
        builder.AddComponentParameter(269, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateEntityAsync));
        builder.AddAttribute(270, "ChildContent", (RenderFragment)(button => button.AddContent(271, L["Save"])));
        builder.CloseComponent();
    }
}
