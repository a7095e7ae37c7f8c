/*
 * Builds the client editor's redirect URI, post-logout redirect URI, CORS origin and client secret
 * sections by hand with RenderTreeBuilder, and holds the setters that copy toggled or typed values
 * into clientModel. Each URI section follows one path: a grid holds a text field bound to its own
 * pending input field and an add button wired to AddRedirectUri, AddPostLogoutUri or
 * AddCorsOrigin. Below it, a headerless table lists the entries whenever the list has any, and
 * each row's delete button removes that string from the model list. The shared state is
 * clientModel plus the three pending input strings. The integer literals are Blazor sequence
 * numbers, also handed to the MudFieldRenderers helpers; they must stay fixed per call site so the
 * diff can match frames between renders.
 */
using System.Linq;
using MudComponentRenderers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Volo.Abp.IdentityServer.Client.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement : ComponentBase
{
    /// <summary>
    /// Each setter from here down to SetAllowedIdentityTokenSigningAlgorithms is a ValueChanged
    /// target: the bound control hands over the new value and the setter writes it straight into
    /// clientModel, so the edited state lives in the model itself.
    /// </summary>
    private void OnAllowRememberConsentChanged(bool val)
    {
        clientModel.AllowRememberConsent = val;
    }

    private void SetEnabled(bool val)
    {
        clientModel.Enabled = val;
    }

    private void SetAllowOfflineAccess(bool val)
    {
        clientModel.AllowOfflineAccess = val;
    }

    /// <summary>
    /// String setters store the value as given, with no trimming or checks, so an empty or null
    /// entry from the field reaches the model unchanged.
    /// </summary>
    private void SetFrontChannelLogoutUri(string val)
    {
        clientModel.FrontChannelLogoutUri = val;
    }

    private void SetFrontChannelLogoutSessionRequired(bool val)
    {
        clientModel.FrontChannelLogoutSessionRequired = val;
    }

    private void SetBackChannelLogoutUri(string val)
    {
        clientModel.BackChannelLogoutUri = val;
    }

    private void OnBackChannelLogoutSessionRequiredChanged(bool val)
    {
        clientModel.BackChannelLogoutSessionRequired = val;
    }

    private void SetAllowedIdentityTokenSigningAlgorithms(string val)
    {
        clientModel.AllowedIdentityTokenSigningAlgorithms = val;
    }

    /// <summary>
    /// RenderRedirectUriRow is passed as a method group and converted to a RenderFragment, so the
    /// grid calls it with its own builder when it renders its child content.
    /// </summary>
    private void RenderRedirectUrisSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(464);
        builder.AddComponentParameter(465, "Class", "mb-2");
        builder.AddAttribute(466, "ChildContent", (RenderFragment)RenderRedirectUriRow);
        builder.CloseComponent();

        // A null list makes the left side null, and null == true is false; an empty list gives
        // false. So the table appears only once at least one URI exists, while the input grid
        // above always renders.
        if (clientModel.RedirectUris?.Any() == true)
        {
            // RenderRedirectUriItem is passed as the row template and is called with each string
            // in RedirectUris to produce that row's cells.
            MudFieldRenderers.RenderHeaderlessTable<string>(builder, 489, 490, clientModel.RedirectUris, 491, true, 492, 0, 493, true, 494, RenderRedirectUriItem);
        }
    }

    /// <summary>
    /// In MudBlazor's 12-column grid, xs 12 stacks the field and button at full width on the
    /// narrowest screens, while sm 10 and sm 2 share one row from small screens up.
    /// </summary>
    private void RenderRedirectUriRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(467);
        builder.AddComponentParameter(468, "xs", 12);
        builder.AddComponentParameter(469, "sm", 10);
        builder.AddAttribute(470, "ChildContent", (RenderFragment)RenderRedirectUriField);
        builder.CloseComponent();
        builder.AddMarkupContent(476, "\r\n                            ");
        builder.OpenComponent<MudItem>(477);
        builder.AddComponentParameter(478, "xs", 12);
        builder.AddComponentParameter(479, "sm", 2);
        // d-flex align-center centres the button vertically against the taller labelled text field
        // beside it.
        builder.AddComponentParameter(480, "Class", "d-flex align-center");
        builder.AddAttribute(481, "ChildContent", (RenderFragment)RenderAddRedirectUriButton);
        builder.CloseComponent();
    }

    private void RenderRedirectUriField(RenderTreeBuilder builder)
    {
        // The field shows redirectUriInput, and every change goes through UpdateRedirectUriInput.
        // The typed text therefore waits outside the model until the add button runs
        // AddRedirectUri.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 471, 472, Margin.Dense, 473, AbpLocalizer["Uri"], 474, redirectUriInput, 475,
            EventCallback.Factory.Create<string>(this, UpdateRedirectUriInput));
    }

    /// <summary>
    /// Only the pending input changes here; clientModel.RedirectUris is untouched until the add
    /// button is pressed.
    /// </summary>
    private void UpdateRedirectUriInput(string val)
    {
        redirectUriInput = val;
    }

    private void RenderAddRedirectUriButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(482);
        builder.AddComponentParameter(483, "Variant", Variant.Filled);
        builder.AddComponentParameter(484, "Color", Color.Success);
        builder.AddComponentParameter(485, "Size", Size.Small);
        // Creating the callback with this as receiver makes the component re-render after
        // AddRedirectUri returns, so the table picks up the new entry.
        builder.AddComponentParameter(486, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddRedirectUri));
        builder.AddAttribute(487, "ChildContent", (RenderFragment)RenderAddRedirectUriButtonLabel);
        builder.CloseComponent();
    }

    private void RenderAddRedirectUriButtonLabel(RenderTreeBuilder builder)
    {
        // Value takes the localized text out of the LocalizedString so it renders as plain
        // content.
        builder.AddContent(488, AbpLocalizer["AddNew"].Value);
    }

    /// <summary>
    /// The returned fragment captures context, the URI for this row, so both the text cell and the
    /// delete handler refer to that same string.
    /// </summary>
    private RenderFragment RenderRedirectUriItem(string context)
    {
        return rowBuilder =>
        {
            rowBuilder.OpenComponent<MudTd>(495);
            rowBuilder.AddAttribute(496, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(497, context);
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(498, "\r\n                                    ");
            rowBuilder.OpenComponent<MudTd>(499);
            // A 1% width shrinks the action column to its button, leaving the rest of the row to
            // the URI text.
            rowBuilder.AddComponentParameter(500, "Style", "width: 1%;");
            rowBuilder.AddAttribute(501, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(502);
                cellBuilder.AddComponentParameter(503, "Icon", Icons.Material.Filled.Delete);
                cellBuilder.AddComponentParameter(504, "Color", Color.Error);
                cellBuilder.AddComponentParameter(505, "Size", Size.Small);
                cellBuilder.AddComponentParameter(506, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // Removal matches by string value, not by row position. The receiver-driven
                    // re-render then redraws the table, and if the list is now empty the table is
                    // no longer rendered at all.
                    clientModel.RedirectUris.Remove(context);
                }));
                cellBuilder.CloseComponent();
            }));
            rowBuilder.CloseComponent();
        };
    }

    /// <summary>
    /// Same layout as the redirect URI section. Here the EnableLocalLogin checkbox follows the list
    /// and renders whether or not any post-logout URIs exist.
    /// </summary>
    private void RenderPostLogoutUrisSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(511);
        builder.AddComponentParameter(512, "Class", "mb-2");
        builder.AddAttribute(513, "ChildContent", (RenderFragment)RenderPostLogoutUriRow);
        builder.CloseComponent();

        // A null or empty PostLogoutRedirectUris skips the table and leaves only the input row and
        // the checkbox.
        if (clientModel.PostLogoutRedirectUris?.Any() == true)
        {
            MudFieldRenderers.RenderHeaderlessTable<string>(builder, 536, 537, clientModel.PostLogoutRedirectUris, 538, true, 539, 0, 540, true, 541, RenderPostLogoutUriItem);
        }

        // Value plus ValueChanged is a one-way binding with a callback: the checkbox shows
        // clientModel.EnableLocalLogin, and SetEnableLocalLogin writes each toggle back.
        builder.OpenComponent<MudCheckBox<bool>>(554);
        builder.AddComponentParameter(555, "Color", Color.Primary);
        builder.AddComponentParameter(556, "UncheckedColor", Color.Default);
        builder.AddComponentParameter(557, "Label", AbpLocalizer["EnableLocalLogin"].Value);
        builder.AddComponentParameter(558, "Class", "mt-2");
        builder.AddComponentParameter(559, "Value", clientModel.EnableLocalLogin);
        builder.AddComponentParameter(560, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetEnableLocalLogin));
        builder.CloseComponent();
    }

    private void RenderPostLogoutUriRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(514);
        builder.AddComponentParameter(515, "xs", 12);
        builder.AddComponentParameter(516, "sm", 10);
        builder.AddAttribute(517, "ChildContent", (RenderFragment)RenderPostLogoutUriField);
        builder.CloseComponent();
        builder.AddMarkupContent(523, "\r\n                            ");
        builder.OpenComponent<MudItem>(524);
        builder.AddComponentParameter(525, "xs", 12);
        builder.AddComponentParameter(526, "sm", 2);
        builder.AddComponentParameter(527, "Class", "d-flex align-center");
        builder.AddAttribute(528, "ChildContent", (RenderFragment)RenderPostLogoutAddButton);
        builder.CloseComponent();
    }

    private void RenderPostLogoutUriField(RenderTreeBuilder builder)
    {
        // The post-logout field has its own pending string, postLogoutRedirectUriInput, so text
        // typed here does not leak into the redirect or CORS inputs.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 518, 519, Margin.Dense, 520, AbpLocalizer["Uri"], 521, postLogoutRedirectUriInput, 522,
            EventCallback.Factory.Create<string>(this, UpdatePostLogoutRedirectUriInput));
    }

    private void UpdatePostLogoutRedirectUriInput(string val)
    {
        postLogoutRedirectUriInput = val;
    }

    private void RenderPostLogoutAddButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(529);
        builder.AddComponentParameter(530, "Variant", Variant.Filled);
        builder.AddComponentParameter(531, "Color", Color.Primary);
        builder.AddComponentParameter(532, "Size", Size.Small);
        // AddPostLogoutUri reads the pending input; the re-render triggered by this receiver shows
        // the updated list.
        builder.AddComponentParameter(533, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPostLogoutUri));
        builder.AddAttribute(534, "ChildContent", (RenderFragment)RenderPostLogoutAddButtonLabel);
        builder.CloseComponent();
    }

    private void RenderPostLogoutAddButtonLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(535, AbpLocalizer["AddNew"].Value);
    }

    /// <summary>
    /// Same row shape as RenderRedirectUriItem, but the delete button removes from
    /// PostLogoutRedirectUris.
    /// </summary>
    private RenderFragment RenderPostLogoutUriItem(string context)
    {
        return rowBuilder =>
        {
            rowBuilder.OpenComponent<MudTd>(542);
            rowBuilder.AddAttribute(543, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(544, context);
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(545, "\r\n                                    ");
            rowBuilder.OpenComponent<MudTd>(546);
            rowBuilder.AddComponentParameter(547, "Style", "width: 1%;");
            rowBuilder.AddAttribute(548, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(549);
                cellBuilder.AddComponentParameter(550, "Icon", Icons.Material.Filled.Delete);
                cellBuilder.AddComponentParameter(551, "Color", Color.Error);
                cellBuilder.AddComponentParameter(552, "Size", Size.Small);
                cellBuilder.AddComponentParameter(553, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // Removes the captured string by value from the post-logout list, not by its
                    // position in the table.
                    clientModel.PostLogoutRedirectUris.Remove(context);
                }));
                cellBuilder.CloseComponent();
            }));
            rowBuilder.CloseComponent();
        };
    }

    private void SetEnableLocalLogin(bool val)
    {
        clientModel.EnableLocalLogin = val;
    }

    /// <summary>
    /// The CORS section repeats the redirect URI pattern with corsOriginInput and CorsOrigins; its
    /// field reuses the "Uri" label.
    /// </summary>
    private void RenderCorsOriginsSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(565);
        builder.AddComponentParameter(566, "Class", "mb-2");
        builder.AddAttribute(567, "ChildContent", (RenderFragment)RenderCorsOriginRow);
        builder.CloseComponent();

        // With no CORS origins, whether the list is null or empty, only the input row renders.
        if (clientModel.CorsOrigins?.Any() == true)
        {
            MudFieldRenderers.RenderHeaderlessTable<string>(builder, 590, 591, clientModel.CorsOrigins, 592, true, 593, 0, 594, true, 595, RenderCorsOriginItem);
        }
    }

    private void RenderCorsOriginRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(568);
        builder.AddComponentParameter(569, "xs", 12);
        builder.AddComponentParameter(570, "sm", 10);
        builder.AddAttribute(571, "ChildContent", (RenderFragment)RenderCorsOriginField);
        builder.CloseComponent();
        builder.AddMarkupContent(577, "\r\n                            ");
        builder.OpenComponent<MudItem>(578);
        builder.AddComponentParameter(579, "xs", 12);
        builder.AddComponentParameter(580, "sm", 2);
        builder.AddComponentParameter(581, "Class", "d-flex align-center");
        builder.AddAttribute(582, "ChildContent", (RenderFragment)RenderCorsAddButton);
        builder.CloseComponent();
    }

    private void RenderCorsOriginField(RenderTreeBuilder builder)
    {
        // Typed origins stay in corsOriginInput until AddCorsOrigin runs from the button.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 572, 573, Margin.Dense, 574, AbpLocalizer["Uri"], 575, corsOriginInput, 576,
            EventCallback.Factory.Create<string>(this, UpdateCorsOriginInput));
    }

    private void UpdateCorsOriginInput(string val)
    {
        corsOriginInput = val;
    }

    private void RenderCorsAddButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(583);
        builder.AddComponentParameter(584, "Variant", Variant.Filled);
        builder.AddComponentParameter(585, "Color", Color.Primary);
        builder.AddComponentParameter(586, "Size", Size.Small);
        builder.AddComponentParameter(587, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCorsOrigin));
        builder.AddAttribute(588, "ChildContent", (RenderFragment)RenderCorsAddButtonLabel);
        builder.CloseComponent();
    }

    private void RenderCorsAddButtonLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(589, AbpLocalizer["AddNew"].Value);
    }

    private RenderFragment RenderCorsOriginItem(string context)
    {
        return rowBuilder =>
        {
            rowBuilder.OpenComponent<MudTd>(596);
            rowBuilder.AddAttribute(597, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(598, context);
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(599, "\r\n                                    ");
            rowBuilder.OpenComponent<MudTd>(600);
            rowBuilder.AddComponentParameter(601, "Style", "width: 1%;");
            rowBuilder.AddAttribute(602, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(603);
                cellBuilder.AddComponentParameter(604, "Icon", Icons.Material.Filled.Delete);
                cellBuilder.AddComponentParameter(605, "Color", Color.Error);
                cellBuilder.AddComponentParameter(606, "Size", Size.Small);
                cellBuilder.AddComponentParameter(607, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // Deletes the captured origin from CorsOrigins by value, and the table is
                    // redrawn after the callback.
                    clientModel.CorsOrigins.Remove(context);
                }));
                cellBuilder.CloseComponent();
            }));
            rowBuilder.CloseComponent();
        };
    }

    /// <summary>
    /// The secret editor sits in an outlined, flat MudPaper whose content comes from
    /// BuildSecretEditor. The secrets list below is a dense table with a header rather than a
    /// headerless one.
    /// </summary>
    private void RenderClientSecretsSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(612);
        builder.AddComponentParameter(613, "Class", "pa-3 mb-3");
        builder.AddComponentParameter(614, "Elevation", 0);
        builder.AddComponentParameter(615, "Outlined", true);
        builder.AddAttribute(616, "ChildContent", (RenderFragment)BuildSecretEditor);
        builder.CloseComponent();

        // The table, including its header, is rendered only when Secrets is non-null and has at
        // least one ClientSecretDto.
        if (clientModel.Secrets?.Any() == true)
        {
            // RenderSecretTableHeader supplies the header cells, and RenderSecretRow is called
            // once for each secret to build its row.
            MudFieldRenderers.RenderDenseTable<ClientSecretDto>(builder, 667, 668, clientModel.Secrets, 669, true, 670, 0, 671, true, 672,
                RenderSecretTableHeader, 690, RenderSecretRow);
        }
    }
}
