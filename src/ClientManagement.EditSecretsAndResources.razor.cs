/*
 * Renders part of a client editing page by hand with RenderTreeBuilder: a form for a new client
 * secret, the header and rows of a secrets table, and chip lists that move identity and API
 * resources between assigned and available. Each Build or Render method hands smaller methods to
 * MudBlazor components as ChildContent, and each component calls them when it renders its own
 * content. Form inputs write straight into newSecret and newSecretExpiration through callbacks,
 * and row and chip actions change clientModel.Secrets and the resource collections. Every callback
 * uses this component as receiver, so ComponentBase re-renders it after each handler and the lists
 * redraw from the changed state. Each call site has its own fixed sequence number, which Blazor's
 * diffing uses to match frames between renders.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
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
    /// Lays out a grid holding the two form columns, then a right-aligned small filled primary
    /// button below it. Every Open call is paired with a Close call in the same order, which the
    /// builder requires to keep the tree balanced.
    /// </summary>
    private void BuildSecretEditor(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(617);
        // The method group matches the RenderFragment delegate, so MudGrid receives
        // RenderFormColumns and runs it during its own render, not at this call.
        builder.AddAttribute(618, "ChildContent", (RenderFragment)RenderFormColumns);
        builder.CloseComponent();
        builder.AddMarkupContent(657, "\r\n                            ");
        builder.OpenElement(658, "div");
        builder.AddAttribute(659, "class", "d-flex justify-end mt-2");
        builder.OpenComponent<MudButton>(660);
        builder.AddComponentParameter(661, "Variant", Variant.Filled);
        builder.AddComponentParameter(662, "Color", Color.Primary);
        builder.AddComponentParameter(663, "Size", Size.Small);
        // The button's click is wired to AddNewClientSecret; the fields above only write into
        // newSecret and newSecretExpiration.
        builder.AddComponentParameter(664, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewClientSecret));
        builder.AddAttribute(665, "ChildContent", (RenderFragment)RenderAddNewLabel);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Both MudItem columns span 12 of 12 on xs and 6 on sm, so they stack on narrow screens and
    /// sit side by side from sm upward.
    /// </summary>
    private void RenderFormColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(619);
        builder.AddComponentParameter(620, "xs", 12);
        builder.AddComponentParameter(621, "sm", 6);
        builder.AddAttribute(622, "ChildContent", (RenderFragment)RenderTypeField);
        builder.CloseComponent();
        builder.AddMarkupContent(640, "\r\n                                ");
        builder.OpenComponent<MudItem>(641);
        builder.AddComponentParameter(642, "xs", 12);
        builder.AddComponentParameter(643, "sm", 6);
        builder.AddAttribute(644, "ChildContent", (RenderFragment)RenderNewSecretDescriptionAndExpiration);
        builder.CloseComponent();
    }

    private void RenderTypeField(RenderTreeBuilder builder)
    {
        // The Type select and the Value field below both show newSecret and report edits through
        // SetSecretType and SetSecretValue, with option items supplied by RenderTypeOptions.
        MudFieldRenderers.RenderSelect<string>(builder, 623, 624, Margin.Dense, 625, AbpLocalizer["Type"], 626, newSecret.Type, 627,
            EventCallback.Factory.Create<string>(this, SetSecretType), 628, RenderTypeOptions);
        builder.AddMarkupContent(633, "\r\n                                    ");
        MudFieldRenderers.RenderClassTextField<string>(builder, 634, 635, Margin.Dense, 636, AbpLocalizer["Value"], 637, "mt-2", 638, newSecret.Value, 639,
            EventCallback.Factory.Create<string>(this, SetSecretValue));
    }

    /// <summary>
    /// Writes into the shared newSecret object in place; the re-render that follows the callback
    /// lets the select show the new choice.
    /// </summary>
    private void SetSecretType(string value)
    {
        newSecret.Type = value;
    }

    private void RenderTypeOptions(RenderTreeBuilder builder)
    {
        // Each entry in secretTypes gives the stored value in Value and the shown label in Name.
        // The selected Type is therefore the Value.
        foreach (var item in secretTypes)
        {
            // Every option comes from this one call site, so all items share sequence numbers 629
            // to 632, and without keys Blazor matches them by position between renders.
            MudFieldRenderers.RenderSelectItem<string>(builder, 629, 630, item.Value, 631,
                itemBuilder => itemBuilder.AddContent(632, item.Name));
        }
    }

    private void SetSecretValue(string value)
    {
        newSecret.Value = value;
    }

    private void RenderNewSecretDescriptionAndExpiration(RenderTreeBuilder builder)
    {
        // Description is bound the same way as Type and Value: it reads newSecret.Description and
        // writes back through SetSecretDescription.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 645, 646, Margin.Dense, 647, AbpLocalizer["Description"], 648, newSecret.Description, 649,
            EventCallback.Factory.Create<string>(this, SetSecretDescription));
        builder.AddMarkupContent(650, "\r\n                                    ");
        builder.OpenComponent<MudDatePicker>(651);
        builder.AddComponentParameter(652, "Margin", Margin.Dense);
        builder.AddComponentParameter(653, "Label", (string)AbpLocalizer["Expiration"]);
        builder.AddComponentParameter(654, "Class", "mt-2");
        // The picker shows newSecretExpiration, not a field on newSecret. The chosen expiry stays
        // in newSecretExpiration until other code copies it over.
        builder.AddComponentParameter(655, "Date", newSecretExpiration);
        // The callback type is DateTime?, so clearing the picker can deliver null, and
        // SetNewSecretExpiration stores whatever arrives without a check.
        builder.AddComponentParameter(656, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, SetNewSecretExpiration));
        builder.CloseComponent();
    }

    private void SetSecretDescription(string value)
    {
        newSecret.Description = value;
    }

    /// <summary>
    /// Only this method and the picker binding touch newSecretExpiration in the code here.
    /// </summary>
    private void SetNewSecretExpiration(DateTime? value)
    {
        newSecretExpiration = value;
    }

    private void RenderAddNewLabel(RenderTreeBuilder builder)
    {
        // Text for the button that triggers AddNewClientSecret.
        builder.AddContent(666, (string)AbpLocalizer["AddNew"]);
    }

    /// <summary>
    /// Builds five header cells: Type, Value, Description, Expiration, and an empty one above the
    /// delete-button column that RenderSecretRow adds.
    /// </summary>
    private void RenderSecretTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(673);
        builder.AddAttribute(674, "ChildContent", (RenderFragment)RenderTypeHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(676, "\r\n                                    ");
        builder.OpenComponent<MudTh>(677);
        builder.AddAttribute(678, "ChildContent", (RenderFragment)RenderValueHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(680, "\r\n                                    ");
        builder.OpenComponent<MudTh>(681);
        builder.AddAttribute(682, "ChildContent", (RenderFragment)RenderDescriptionHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(684, "\r\n                                    ");
        builder.OpenComponent<MudTh>(685);
        builder.AddAttribute(686, "ChildContent", (RenderFragment)RenderExpirationHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(688, "\r\n                                    ");
        // This cell has no content. It keeps the header at five columns to match the five cells of
        // each row.
        builder.OpenComponent<MudTh>(689);
        builder.CloseComponent();
    }

    private void RenderTypeHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(675, (string)AbpLocalizer["Type"]);
    }

    private void RenderValueHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(679, (string)AbpLocalizer["Value"]);
    }

    private void RenderDescriptionHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(683, (string)AbpLocalizer["Description"]);
    }

    private void RenderExpirationHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(687, (string)AbpLocalizer["Expiration"]);
    }

    /// <summary>
    /// Returns a fragment that closes over one secret, so a table row template can be built per
    /// item and each delete button knows its own secret.
    /// </summary>
    private RenderFragment RenderSecretRow(ClientSecretDto secret)
    {
        return builder =>
        {
            builder.OpenComponent<MudTd>(691);
            builder.AddAttribute(692, "ChildContent", (RenderFragment)(cell => cell.AddContent(693, secret.Type)));
            builder.CloseComponent();
            builder.AddMarkupContent(694, "\r\n                                    ");
            builder.OpenComponent<MudTd>(695);
            // The Value column always shows the fixed text "******", whatever secret.Value holds,
            // so stored values are never rendered here.
            builder.AddAttribute(696, "ChildContent", (RenderFragment)(cell => cell.AddContent(697, "******")));
            builder.CloseComponent();
            builder.AddMarkupContent(698, "\r\n                                    ");
            builder.OpenComponent<MudTd>(699);
            builder.AddAttribute(700, "ChildContent", (RenderFragment)(cell => cell.AddContent(701, secret.Description)));
            builder.CloseComponent();
            builder.AddMarkupContent(702, "\r\n                                    ");
            builder.OpenComponent<MudTd>(703);
            // Expiration is boxed to use the object overload of AddContent, which renders its
            // string form.
            builder.AddAttribute(704, "ChildContent", (RenderFragment)(cell => cell.AddContent(705, (object)secret.Expiration)));
            builder.CloseComponent();
            builder.AddMarkupContent(706, "\r\n                                    ");
            builder.OpenComponent<MudTd>(707);
            builder.AddAttribute(708, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudIconButton>(709);
                cell.AddComponentParameter(710, "Icon", Icons.Material.Filled.Delete);
                cell.AddComponentParameter(711, "Color", Color.Error);
                cell.AddComponentParameter(712, "Size", Size.Small);
                // Remove is passed the captured secret instance. After the handler the component
                // re-renders and the row reflects the changed collection.
                cell.AddComponentParameter(713, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => clientModel.Secrets.Remove(secret)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        };
    }

    /// <summary>
    /// Lists identity resources as chips in two groups, assigned in Primary colour and available in
    /// Default, separated by a divider and headed by localized labels.
    /// </summary>
    private void RenderAssignedSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(718);
        builder.AddComponentParameter(719, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(720, "Class", "mb-2");
        builder.AddAttribute(721, "ChildContent", (RenderFragment)RenderAssignedLabel);
        builder.CloseComponent();
        // Each chip's close action captures its own itemName, so the handler gets the right item
        // even though the loop variable changes on each pass.
        foreach (var itemName in assignedIdentityResources)
        {
            // The same sequence number is reused on each pass of the loop, so unkeyed chips are
            // matched by position when the list changes length.
            builder.OpenComponent<MudChip<string>>(723);
            // Closing an assigned chip calls UnassignIdentityResource and an available one
            // AssignIdentityResource, each moving the item to the other list.
            builder.AddComponentParameter(724, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => UnassignIdentityResource(itemName, false)));
            builder.AddComponentParameter(725, "Color", Color.Primary);
            builder.AddAttribute(726, "ChildContent", (RenderFragment)(chip => chip.AddContent(727, itemName)));
            builder.CloseComponent();
        }
        builder.OpenComponent<MudDivider>(728);
        builder.AddComponentParameter(729, "Class", "my-3");
        builder.CloseComponent();
        builder.AddMarkupContent(730, "\r\n                        ");
        builder.OpenComponent<MudText>(731);
        builder.AddComponentParameter(732, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(733, "Class", "mb-2");
        builder.AddAttribute(734, "ChildContent", (RenderFragment)RenderAvailableLabel);
        builder.CloseComponent();
        // Items listed here come from availableIdentityResources. Whether an item can also appear
        // in assignedIdentityResources depends on those handlers keeping the two collections
        // apart.
        foreach (var itemName in availableIdentityResources)
        {
            builder.OpenComponent<MudChip<string>>(736);
            builder.AddComponentParameter(737, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => AssignIdentityResource(itemName, false)));
            builder.AddComponentParameter(738, "Color", Color.Default);
            builder.AddAttribute(739, "ChildContent", (RenderFragment)(chip => chip.AddContent(740, itemName)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The label for this heading and the API section's heading share the localization key
    /// "Assigned" but use different sequence numbers, as each call site needs its own.
    /// </summary>
    private void RenderAssignedLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(722, (string)AbpLocalizer["Assigned"]);
    }

    private void RenderAvailableLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(735, (string)AbpLocalizer["Available"]);
    }

    /// <summary>
    /// Splits apiResources into two chip lists by one test: a resource counts as assigned when
    /// apiResourceScopes has an entry for its Name holding at least one element. The second loop
    /// uses the exact negation, so each resource appears in one list only. For example, a name with
    /// an entry but an empty list shows under Available, and closing that chip calls
    /// UpdateApiResourceScopes.
    /// </summary>
    private void RenderApiResourceSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(745);
        builder.AddComponentParameter(746, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(747, "Class", "mb-2");
        builder.AddAttribute(748, "ChildContent", (RenderFragment)RenderAssignedApiLabel);
        builder.CloseComponent();
        foreach (var apiResource in apiResources)
        {
            // ContainsKey runs first, and the && short-circuits, so the indexer is read only for
            // names that have an entry.
            if (apiResourceScopes.ContainsKey(apiResource.Name)
                && apiResourceScopes[apiResource.Name].Any())
            {
                builder.OpenComponent<MudChip<string>>(750);
                // Each pass of a C# foreach gets a fresh apiResource variable, so every close
                // handler resets scopes for its own resource name.
                builder.AddComponentParameter(751, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => ResetApiResourceScopes(apiResource.Name, false)));
                builder.AddComponentParameter(752, "Color", Color.Primary);
                builder.AddAttribute(753, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(754, apiResource.DisplayName.IsNullOrEmpty() ? apiResource.Name : apiResource.DisplayName)));
                builder.CloseComponent();
            }
        }
        builder.OpenComponent<MudDivider>(755);
        builder.AddComponentParameter(756, "Class", "my-3");
        builder.CloseComponent();
        builder.AddMarkupContent(757, "\r\n                        ");
        builder.OpenComponent<MudText>(758);
        builder.AddComponentParameter(759, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(760, "Class", "mb-2");
        builder.AddAttribute(761, "ChildContent", (RenderFragment)RenderAvailableApiLabel);
        builder.CloseComponent();
        foreach (var apiResource in apiResources)
        {
            // Both conditions are checked in the same order as above, so a missing key never
            // reaches the indexer.
            if (!apiResourceScopes.ContainsKey(apiResource.Name)
                || !apiResourceScopes[apiResource.Name].Any())
            {
                builder.OpenComponent<MudChip<string>>(763);
                // Closing an available chip calls UpdateApiResourceScopes; once the resource has a
                // non-empty scope list, the next render moves it to the assigned group.
                builder.AddComponentParameter(764, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => UpdateApiResourceScopes(apiResource.Name, false)));
                builder.AddComponentParameter(765, "Color", Color.Default);
                builder.AddAttribute(766, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(767, apiResource.DisplayName.IsNullOrEmpty() ? apiResource.Name : apiResource.DisplayName)));
                builder.CloseComponent();
            }
        }
    }

    private void RenderAssignedApiLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(749, (string)AbpLocalizer["Assigned"]);
    }

    /// <summary>
    /// Uses its own sequence number 762 even though the text key matches the identity section's
    /// label.
    /// </summary>
    private void RenderAvailableApiLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(762, (string)AbpLocalizer["Available"]);
    }
}
