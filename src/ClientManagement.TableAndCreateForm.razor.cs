/*
 * Builds the client list and the create-client dialog for the client management page by hand with
 * RenderTreeBuilder, and holds the small handlers those pieces call. The list is a server-loaded
 * table inside a card: toolbar and search field, then header cells, per-row action menus and a
 * pager. Its reference is captured in clientTable, which the reload helpers use to fetch data
 * again after a create, update or delete. The create form renders only while createClient is set,
 * and every field writes back into that object through its own setter. The Is* predicates compare
 * a row against the pending secret, claim or property by both fields.
 */
using System;
using System.Threading.Tasks;
using MudComponentRenderers;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement
{
    /// <summary>
    /// Asks the captured table to run its server data callback again, so it depends on
    /// SetClientTable having stored the table during an earlier render.
    /// </summary>
    private async Task ReloadClients()
    {
        await clientTable.ReloadServerData();
    }

    private async Task CloseCreateDialogOnCancel()
    {
        await createDialog.CloseAsync();
    }

    /// <summary>
    /// Matches by both Type and Value, so two secrets with the same type but different values are
    /// told apart. The null-forgiving operator means callers must only use this while clientSecret
    /// is set.
    /// </summary>
    private bool IsSelectedSecret(ClientSecretDto r) => r.Type == clientSecret!.Type && r.Value == clientSecret.Value;

    private async Task CloseEditDialog()
    {
        await editDialog.CloseAsync();
    }

    private async Task ReloadClientsAfterUpdate()
    {
        await clientTable.ReloadServerData();
    }

    private async Task CloseEditDialogOnCancel()
    {
        await editDialog.CloseAsync();
    }

    private async Task ReloadClientsAfterDelete()
    {
        await clientTable.ReloadServerData();
    }

    /// <summary>
    /// Same two-field match as IsSelectedSecret, but against newSecret, which must be non-null when
    /// this runs.
    /// </summary>
    private bool IsNewSecret(ClientSecretDto r) => r.Type == newSecret!.Type && r.Value == newSecret.Value;

    /// <summary>
    /// Compares against the separate claimType and claimValue fields rather than a claim object, so
    /// no null check is involved here.
    /// </summary>
    private bool IsNewClaim(ClientClaimDto r) => r.Type == claimType && r.Value == claimValue;
    private bool IsNewProperty(ClientPropertyDto r) => r.Key == newProperty!.Key && r.Value == newProperty.Value;

    /// <summary>
    /// Every literal passed as a sequence number identifies a fixed place in the render tree for
    /// Blazor's diffing. Each number must stay unique within its builder and the same from one
    /// render to the next.
    /// </summary>
    private void BuildClientCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(7);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildClientGrid);
        builder.CloseComponent();
    }

    private void BuildClientGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(9);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildToolbarItems);
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\r\n\r\n        ");
        // The table pulls its rows through ServerReloadAsync, with BuildTableHeader and
        // BuildClientRow supplying its layout. SetClientTable receives the table instance, which
        // is how clientTable becomes available to the reload helpers.
        MudFieldRenderers.RenderServerDataTable<ClientWithDetailsDto>(builder, 29, 30, clients, 31, ServerReloadAsync, 32, true, 33, true, 34, true, 35, 0, 36, BuildTableHeader, 49, BuildClientRow, 82, pagerBuilder =>
        {
            pagerBuilder.OpenComponent<MudTablePager>(83);
            pagerBuilder.CloseComponent();
        }, 84, SetClientTable);
    }

    /// <summary>
    /// MudGrid splits a row into 12 columns. The first, empty item takes 8 of them on sm and wider
    /// screens, so the search field sits in the remaining 4 on the right. On xs screens both items
    /// are 12 wide and stack.
    /// </summary>
    private void BuildToolbarItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(11);
        builder.AddComponentParameter(12, "xs", 12);
        builder.AddComponentParameter(13, "sm", 8);
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n            ");
        builder.OpenComponent<MudItem>(15);
        builder.AddComponentParameter(16, "xs", 12);
        builder.AddComponentParameter(17, "sm", 4);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)BuildSearchField);
        builder.CloseComponent();
    }

    private void BuildSearchField(RenderTreeBuilder builder)
    {
        // The field shows filterText, and typing only stores the new text through SetSearchText.
        // Key presses go to OnSearchKeyDown.
        MudFieldRenderers.RenderSearchTextField<string>(builder, 19, 20, Margin.Dense, 21, AbpLocalizer["Search"].Value, 22, Adornment.Start, 23, Icons.Material.Filled.Search, 24, true, 25, EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchKeyDown), 26, filterText, 27, EventCallback.Factory.Create<string>(this, SetSearchText));
    }

    /// <summary>
    /// Only stores the text and does not reload the table itself.
    /// </summary>
    private void SetSearchText(string value)
    {
        filterText = value;
    }

    private void BuildTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(37);
        // A 1% width together with nowrap shrinks the actions column to the width of its menu
        // button.
        builder.AddComponentParameter(38, "Style", "width: 1%; white-space: nowrap;");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)BuildActionsHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\r\n                ");
        builder.OpenComponent<MudTh>(42);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)BuildClientIdHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(45, "\r\n                ");
        builder.OpenComponent<MudTh>(46);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)BuildClientNameHeader);
        builder.CloseComponent();
    }

    private void BuildActionsHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(40, AbpLocalizer["Actions"].Value);
    }

    private void BuildClientIdHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(44, AbpLocalizer["ClientId"].Value);
    }

    private void BuildClientNameHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(48, AbpLocalizer["ClientName"].Value);
    }

    /// <summary>
    /// Returns a fragment per row, and each click lambda inside captures that row's context, so
    /// Edit, Permissions and Delete act on the row they were opened from.
    /// </summary>
    private RenderFragment BuildClientRow(ClientWithDetailsDto context) => rowBuilder =>
    {
        rowBuilder.OpenComponent<MudTd>(50);
        // MudTable shows DataLabel beside the cell value when the table switches to its stacked
        // small-screen layout.
        rowBuilder.AddComponentParameter(51, "DataLabel", AbpLocalizer["Actions"].Value);
        rowBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudMenu>(53);
            cellBuilder.AddComponentParameter(54, "Icon", Icons.Material.Filled.MoreVert);
            cellBuilder.AddComponentParameter(55, "Size", Size.Small);
            cellBuilder.AddComponentParameter(56, "Dense", true);
            cellBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<MudMenuItem>(58);
                // Users without edit rights still see the item, but disabled.
                menuBuilder.AddComponentParameter(59, "Disabled", !canEdit);
                menuBuilder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditEntityAsync(context)));
                menuBuilder.AddAttribute(61, "ChildContent", (RenderFragment)BuildEditMenuItem);
                menuBuilder.CloseComponent();
                // Without permission-management rights the Permissions item is left out entirely
                // rather than disabled. Its sequence numbers 63 to 66 are simply skipped, and the
                // fixed numbering lets the diff handle the item appearing or disappearing.
                if (canManagePermissions)
                {
                    menuBuilder.OpenComponent<MudMenuItem>(63);
                    menuBuilder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPermissionModalAsync(context)));
                    menuBuilder.AddAttribute(65, "ChildContent", (RenderFragment)BuildPermissionsMenuItem);
                    menuBuilder.CloseComponent();
                }
                menuBuilder.OpenComponent<MudMenuItem>(67);
                menuBuilder.AddComponentParameter(68, "Disabled", !canDelete);
                // The item stays visible but disabled when canDelete is false.
                menuBuilder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteClientAsync(context)));
                menuBuilder.AddAttribute(70, "ChildContent", (RenderFragment)BuildDeleteMenuItem);
                menuBuilder.CloseComponent();
            }));
            cellBuilder.CloseComponent();
        }));
        rowBuilder.CloseComponent();
        rowBuilder.AddMarkupContent(72, "\r\n                ");
        rowBuilder.OpenComponent<MudTd>(73);
        rowBuilder.AddComponentParameter(74, "DataLabel", AbpLocalizer["ClientId"].Value);
        rowBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(76, context.ClientId);
        }));
        rowBuilder.CloseComponent();
        rowBuilder.AddMarkupContent(77, "\r\n                ");
        rowBuilder.OpenComponent<MudTd>(78);
        rowBuilder.AddComponentParameter(79, "DataLabel", AbpLocalizer["ClientName"].Value);
        rowBuilder.AddAttribute(80, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(81, context.ClientName);
        }));
        rowBuilder.CloseComponent();
    };

    private void BuildEditMenuItem(RenderTreeBuilder builder)
    {
        builder.AddContent(62, AbpLocalizer["Edit"].Value);
    }

    private void BuildPermissionsMenuItem(RenderTreeBuilder builder)
    {
        builder.AddContent(66, AbpLocalizer["Permissions"].Value);
    }

    private void BuildDeleteMenuItem(RenderTreeBuilder builder)
    {
        builder.AddContent(71, AbpLocalizer["Delete"].Value);
    }

    /// <summary>
    /// Called with the rendered table instance; after that the reload methods can use clientTable.
    /// </summary>
    private void SetClientTable(MudTable<ClientWithDetailsDto> table)
    {
        clientTable = table;
    }

    private void BuildCreateHeading(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(90);
        builder.AddComponentParameter(91, "Typo", Typo.h6);
        builder.AddAttribute(92, "ChildContent", (RenderFragment)BuildCreateHeadingText);
        builder.CloseComponent();
    }

    private void BuildCreateHeadingText(RenderTreeBuilder builder)
    {
        builder.AddContent(93, AbpLocalizer["Create"].Value);
    }

    private void BuildCreateForm(RenderTreeBuilder builder)
    {
        // Nothing is rendered while createClient is null. Because the tabs and BuildBasicTab are
        // reached only through this form, they and the setters below can use createClient without
        // a null check.
        if (createClient != null)
        {
            builder.OpenComponent<MudForm>(95);
            builder.AddComponentParameter(96, "Class", "pa-2");
            builder.AddAttribute(97, "ChildContent", (RenderFragment)BuildCreateTabs);
            // The reference capture uses its own sequence number outside the tab range so the form
            // reference stays stable; SetCreateFormReference is what gives later code the form
            // instance for validation.
            builder.AddComponentReferenceCapture(327, SetCreateFormReference);
            builder.CloseComponent();
        }
    }

    private void BuildCreateTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(98);
        // Keeping panels alive leaves the fields of inactive tabs rendered, so values entered on
        // one tab stay in place and stay part of the form while the user switches tabs.
        builder.AddComponentParameter(99, "KeepPanelsAlive", true);
        builder.AddComponentParameter(100, "Elevation", 0);
        builder.AddComponentParameter(101, "Rounded", true);
        builder.AddComponentParameter(102, "ApplyEffectsToContainer", true);
        builder.AddAttribute(103, "ChildContent", (RenderFragment)BuildCreateTabPanels);
        builder.CloseComponent();
    }

    private void BuildCreateTabPanels(RenderTreeBuilder builder)
    {
        // Five panels, in order: Basic, Uris, Secrets, IdentityResources and ApiResources. Each
        // panel's content fragment has its own run of sequence numbers, which must not overlap
        // those of the other panels.
        builder.OpenComponent<MudTabPanel>(104);
        builder.AddComponentParameter(105, "Text", AbpLocalizer["Basic"].Value);
        builder.AddAttribute(106, "ChildContent", (RenderFragment)BuildBasicTab);
        builder.CloseComponent();
        builder.AddMarkupContent(151, "\r\n                    ");
        builder.OpenComponent<MudTabPanel>(152);
        builder.AddComponentParameter(153, "Text", AbpLocalizer["Uris"].Value);
        builder.AddAttribute(154, "ChildContent", (RenderFragment)RenderUrlFields);
        builder.CloseComponent();
        builder.AddMarkupContent(167, "\r\n                    ");
        builder.OpenComponent<MudTabPanel>(168);
        builder.AddComponentParameter(169, "Text", AbpLocalizer["Secrets"].Value);
        builder.AddAttribute(170, "ChildContent", (RenderFragment)RenderSecretsSection);
        builder.CloseComponent();
        builder.AddMarkupContent(273, "\r\n                    ");
        builder.OpenComponent<MudTabPanel>(274);
        builder.AddComponentParameter(275, "Text", AbpLocalizer["IdentityResources"].Value);
        builder.AddAttribute(276, "ChildContent", (RenderFragment)RenderRolesSection);
        builder.CloseComponent();
        builder.AddMarkupContent(300, "\r\n                    ");
        builder.OpenComponent<MudTabPanel>(301);
        builder.AddComponentParameter(302, "Text", AbpLocalizer["ApiResources"].Value);
        builder.AddAttribute(303, "ChildContent", (RenderFragment)RenderApiResourcesSection);
        builder.CloseComponent();
    }

    private void BuildBasicTab(RenderTreeBuilder builder)
    {
        // Each field gets the current createClient value plus a callback to the matching setter,
        // so the displayed value is the model's and edits flow back only through that setter.
        MudFieldRenderers.RenderRequiredTextField<string>(builder, 107, 108, Margin.Dense, 109, AbpLocalizer["ClientId"].Value, 110, true, 111, createClient.ClientId, 112, EventCallback.Factory.Create<string>(this, SetClientId));
        builder.AddMarkupContent(113, "\r\n                        ");
        MudFieldRenderers.RenderRequiredClassTextField<string>(builder, 114, 115, Margin.Dense, 116, AbpLocalizer["ClientName"].Value, 117, true, 118, "mt-2", 119, createClient.ClientName, 120, EventCallback.Factory.Create<string>(this, SetClientName));
        builder.AddMarkupContent(121, "\r\n                        ");
        // The 3 here is passed to the multiline renderer alongside the Description label and
        // value.
        MudFieldRenderers.RenderMultilineTextField<string>(builder, 122, 123, Margin.Dense, 124, AbpLocalizer["Description"].Value, 125, 3, 126, "mt-2", 127, createClient.Description, 128, EventCallback.Factory.Create<string>(this, SetCreateDescription));
        builder.AddMarkupContent(129, "\r\n                        ");
        MudFieldRenderers.RenderClassTextField<string>(builder, 130, 131, Margin.Dense, 132, AbpLocalizer["ClientUri"].Value, 133, "mt-2", 134, createClient.ClientUri, 135, EventCallback.Factory.Create<string>(this, SetClientUri));
        builder.AddMarkupContent(136, "\r\n                        ");
        MudFieldRenderers.RenderClassTextField<string>(builder, 137, 138, Margin.Dense, 139, AbpLocalizer["LogoUri"].Value, 140, "mt-2", 141, createClient.LogoUri, 142, EventCallback.Factory.Create<string>(this, SetCreateLogoUri));
        builder.AddMarkupContent(143, "\r\n                        ");
        // Built directly, without a MudFieldRenderers helper, with bool as the value type so that
        // checking and unchecking maps straight onto RequireConsent.
        builder.OpenComponent<MudCheckBox<bool>>(144);
        builder.AddComponentParameter(145, "Color", Color.Primary);
        builder.AddComponentParameter(146, "UncheckedColor", Color.Default);
        builder.AddComponentParameter(147, "Label", AbpLocalizer["RequireConsent"].Value);
        builder.AddComponentParameter(148, "Class", "mt-2");
        // The checkbox is bound one way with an explicit callback; the change reaches the model
        // only through SetCreateRequireConsent.
        builder.AddComponentParameter(149, "Value", createClient.RequireConsent);
        builder.AddComponentParameter(150, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetCreateRequireConsent));
        builder.CloseComponent();
    }

    /// <summary>
    /// Callbacks created with EventCallback.Factory.Create(this, ...) re-render this component
    /// after they run, so the setters only assign and need no StateHasChanged call.
    /// </summary>
    private void SetClientId(string value)
    {
        createClient.ClientId = value;
    }

    private void SetClientName(string value)
    {
        createClient.ClientName = value;
    }

    private void SetCreateDescription(string value)
    {
        createClient.Description = value;
    }

    private void SetClientUri(string value)
    {
        createClient.ClientUri = value;
    }

    private void SetCreateLogoUri(string value)
    {
        createClient.LogoUri = value;
    }

    /// <summary>
    /// Receives the new checkbox state from the ValueChanged callback, for example true when the
    /// user ticks the box, and stores it in the create model.
    /// </summary>
    private void SetCreateRequireConsent(bool value)
    {
        createClient.RequireConsent = value;
    }
}
