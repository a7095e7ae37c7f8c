/*
 * Builds the client-creation form in code instead of markup: URL fields, a secret editor with its
 * table, identity-resource chips and API-resource chips. Each input pairs a Value read from
 * component state with a ValueChanged callback that writes back into createClient, clientSecret or
 * expiration, so edits land in shared fields before anything is submitted. Secret inputs are
 * staged in clientSecret and expiration, the Add button passes control to AddClientSecret, and the
 * table then lists the secrets collection with a delete button on each row. The chip sections move
 * entries between assigned and available groups when a chip is closed. Every callback is bound to
 * this component, so the page re-renders after each one runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.Client.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement
{
    /// <summary>
    /// Serves as the reference-capture callback for the create form. obj must be a MudForm, because
    /// the direct cast throws InvalidCastException for any other type, and a null obj leaves
    /// createForm null.
    /// </summary>
    private void SetCreateFormReference(object obj)
    {
        createForm = (MudForm)obj;
    }

    /// <summary>
    /// Both fields use hand-written two-way binding: Value reads createClient, and ValueChanged
    /// sends each edit through a setter. The callbacks use this as their receiver, so the component
    /// re-renders after each edit and the next render reads the updated property.
    /// </summary>
    private void RenderUrlFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", (string)AbpLocalizer["CallbackUrl"]);
        builder.AddComponentParameter(3, "Value", createClient.CallbackUrl);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, SetCallbackUrl));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(5);
        builder.AddComponentParameter(6, "Margin", Margin.Dense);
        builder.AddComponentParameter(7, "Label", (string)AbpLocalizer["LogoutUrl"]);
        // Only the second field gets mt-2, which spaces it below the first.
        builder.AddComponentParameter(8, "Class", "mt-2");
        builder.AddComponentParameter(9, "Value", createClient.LogoutUrl);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, SetLogoutUrl));
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes the edited text straight into createClient, with no trimming or validation at this
    /// point.
    /// </summary>
    private void SetCallbackUrl(string value)
    {
        createClient.CallbackUrl = value;
    }

    private void SetLogoutUrl(string value)
    {
        createClient.LogoutUrl = value;
    }

    /// <summary>
    /// Always draws the outlined entry panel. The table is drawn only when secrets has at least one
    /// item, so an empty collection shows just the panel.
    /// </summary>
    private void RenderSecretsSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-3 mb-3");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Outlined", true);
        builder.AddAttribute(4, "ChildContent", new RenderFragment(RenderAddSecretButton));
        builder.CloseComponent();

        if (secrets.Any())
        {
            // The table gets the secrets collection itself as Items, so each render enumerates
            // whatever the collection holds at that moment.
            builder.OpenComponent<MudTable<ClientSecretDto>>(5);
            builder.AddComponentParameter(6, "Items", secrets);
            builder.AddComponentParameter(7, "Dense", true);
            builder.AddComponentParameter(8, "Elevation", 0);
            builder.AddComponentParameter(9, "Outlined", true);
            builder.AddComponentParameter(10, "HeaderContent", new RenderFragment(RenderSecretsTableHeader));
            // RowTemplate takes a RenderFragment of ClientSecretDto, so the table calls
            // RenderCreateSecretRow once for each item in secrets.
            builder.AddComponentParameter(11, "RowTemplate", new RenderFragment<ClientSecretDto>(RenderCreateSecretRow));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Despite its name, this fragment first renders the two-column input grid and then the button,
    /// so all entry fields and the Add action share one outlined panel.
    /// </summary>
    private void RenderAddSecretButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(RenderSecretFormRow));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex justify-end mt-2");
        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        builder.AddComponentParameter(7, "Size", Size.Small);
        // A click calls AddClientSecret. At that moment clientSecret and expiration hold whatever
        // the fields above last wrote into them.
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddClientSecret));
        builder.AddAttribute(9, "ChildContent", new RenderFragment(RenderAddButtonText));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Two items of width 6 at sm and wider sit side by side (6 + 6 = 12 grid columns). Below sm
    /// each item takes 12 columns and they stack.
    /// </summary>
    private void RenderSecretFormRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderTypeAndValueFields));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(4);
        builder.AddComponentParameter(5, "xs", 12);
        builder.AddComponentParameter(6, "sm", 6);
        builder.AddAttribute(7, "ChildContent", new RenderFragment(RenderDescriptionAndExpiration));
        builder.CloseComponent();
    }

    private void RenderTypeAndValueFields(RenderTreeBuilder builder)
    {
        // The select shows clientSecret.Type as its current value. Picking an item writes that
        // item's Value, not its visible Name, into clientSecret.Type through SetCreateSecretType.
        builder.OpenComponent<MudSelect<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", (string)AbpLocalizer["Type"]);
        builder.AddComponentParameter(3, "Value", clientSecret.Type);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, SetCreateSecretType));
        builder.AddAttribute(5, "ChildContent", new RenderFragment(RenderSecretTypeItems));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(6);
        builder.AddComponentParameter(7, "Margin", Margin.Dense);
        builder.AddComponentParameter(8, "Label", (string)AbpLocalizer["Value"]);
        builder.AddComponentParameter(9, "Class", "mt-2");
        builder.AddComponentParameter(10, "Value", clientSecret.Value);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, SetCreateSecretValue));
        builder.CloseComponent();
    }

    private void SetCreateSecretType(string value)
    {
        clientSecret.Type = value;
    }

    private void RenderSecretTypeItems(RenderTreeBuilder builder)
    {
        // Each tuple's Name is the visible label and Value is the value written to
        // clientSecret.Type. The single sequence number inside the loop matches items by position.
        foreach (var secretType in secretTypes)
        {
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddComponentParameter(1, "Value", secretType.Value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                // secretType is captured fresh for each iteration, so each item's label closure
                // reads its own tuple's Name.
                itemBuilder.AddContent(0, secretType.Name);
            }));
            builder.CloseComponent();
        }
    }

    private void SetCreateSecretValue(string value)
    {
        clientSecret.Value = value;
    }

    /// <summary>
    /// Description is bound to clientSecret, but the date picker below is bound to the separate
    /// expiration field, so the staged secret data is split across two fields.
    /// </summary>
    private void RenderDescriptionAndExpiration(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", (string)AbpLocalizer["Description"]);
        builder.AddComponentParameter(3, "Value", clientSecret.Description);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, SetCreateSecretDescription));
        builder.CloseComponent();

        builder.OpenComponent<MudDatePicker>(5);
        builder.AddComponentParameter(6, "Margin", Margin.Dense);
        builder.AddComponentParameter(7, "Label", (string)AbpLocalizer["Expiration"]);
        builder.AddComponentParameter(8, "Class", "mt-2");
        builder.AddComponentParameter(9, "Date", expiration);
        builder.AddComponentParameter(10, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, SetExpiration));
        builder.CloseComponent();
    }

    private void SetCreateSecretDescription(string value)
    {
        clientSecret.Description = value;
    }

    /// <summary>
    /// Takes DateTime? to match the picker's DateChanged type. A null value is stored as it is.
    /// </summary>
    private void SetExpiration(DateTime? value)
    {
        expiration = value;
    }

    /// <summary>
    /// Label for the Add button, looked up through AbpLocalizer on every render.
    /// </summary>
    private void RenderAddButtonText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["AddNew"]);
    }

    /// <summary>
    /// Builds five header cells to match the five cells that RenderCreateSecretRow emits for each
    /// row.
    /// </summary>
    private void RenderSecretsTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(RenderTypeHeaderText));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(2);
        builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderValueHeaderText));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(4);
        builder.AddAttribute(5, "ChildContent", new RenderFragment(RenderDescriptionHeaderText));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(6);
        builder.AddAttribute(7, "ChildContent", new RenderFragment(RenderExpirationHeaderText));
        builder.CloseComponent();

        // The fifth header cell has no content. It sits above the column that holds each row's
        // delete button.
        builder.OpenComponent<MudTh>(8);
        builder.CloseComponent();
    }

    private void RenderTypeHeaderText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Type"]);
    }

    private void RenderValueHeaderText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Value"]);
    }

    private void RenderDescriptionHeaderText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Description"]);
    }

    private void RenderExpirationHeaderText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Expiration"]);
    }

    /// <summary>
    /// Returns a fragment for one secret. The closure captures context, so every cell and the
    /// delete handler in this row refer to that exact object.
    /// </summary>
    private RenderFragment RenderCreateSecretRow(ClientSecretDto context) => rowBuilder =>
    {
        rowBuilder.OpenComponent<MudTd>(0);
        rowBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(0, context.Type);
        }));
        rowBuilder.CloseComponent();

        rowBuilder.OpenComponent<MudTd>(2);
        rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(0, context.Value);
        }));
        rowBuilder.CloseComponent();

        rowBuilder.OpenComponent<MudTd>(4);
        rowBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(0, context.Description);
        }));
        rowBuilder.CloseComponent();

        rowBuilder.OpenComponent<MudTd>(6);
        rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            // The object cast selects the AddContent overload that takes object, which renders the
            // value's string form. The other cells pass their properties directly.
            cellBuilder.AddContent(0, (object)context.Expiration);
        }));
        rowBuilder.CloseComponent();

        rowBuilder.OpenComponent<MudTd>(8);
        rowBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudIconButton>(0);
            cellBuilder.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
            cellBuilder.AddComponentParameter(2, "Color", Color.Error);
            cellBuilder.AddComponentParameter(3, "Size", Size.Small);
            // Removing context and then re-rendering drops this row, because the callback's
            // receiver is this component. Removing the last secret also hides the whole table
            // through the Any check in RenderSecretsSection.
            cellBuilder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                secrets.Remove(context);
            }));
            cellBuilder.CloseComponent();
        }));
        rowBuilder.CloseComponent();
    };

    /// <summary>
    /// Each group is drawn directly from its own list, in list order, so the chip order follows the
    /// order in which names were added to that list.
    /// </summary>
    private void RenderRolesSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderAssignedText));
        builder.CloseComponent();

        foreach (var itemName in createAssignedIdentityResources)
        {
            builder.OpenComponent<MudChip<string>>(4);
            // The foreach variable is new on each iteration, so each handler moves only its own
            // resource name. Closing a chip moves the name into the other list, and the re-render
            // that follows redraws both lists.
            builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () =>
            {
                createAssignedIdentityResources.Remove(itemName);
                createAvailableIdentityResources.Add(itemName);
            }));
            // Primary color marks assigned chips, and the available loop uses Default, so the two
            // groups differ visually.
            builder.AddComponentParameter(6, "Color", Color.Primary);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(chipBuilder =>
            {
                chipBuilder.AddContent(0, itemName);
            }));
            builder.CloseComponent();
        }

        // The divider and both headings are drawn even when one or both lists are empty.
        builder.OpenComponent<MudDivider>(8);
        builder.AddComponentParameter(9, "Class", "my-3");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(12, "Class", "mb-2");
        builder.AddAttribute(13, "ChildContent", new RenderFragment(RenderAvailableText));
        builder.CloseComponent();

        // This is the mirror of the assigned loop. Closing an available chip assigns the resource.
        // Neither list checks for duplicates before Add.
        foreach (var itemName in createAvailableIdentityResources)
        {
            builder.OpenComponent<MudChip<string>>(14);
            builder.AddComponentParameter(15, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () =>
            {
                createAvailableIdentityResources.Remove(itemName);
                createAssignedIdentityResources.Add(itemName);
            }));
            builder.AddComponentParameter(16, "Color", Color.Default);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(chipBuilder =>
            {
                chipBuilder.AddContent(0, itemName);
            }));
            builder.CloseComponent();
        }
    }

    private void RenderAssignedText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Assigned"]);
    }

    private void RenderAvailableText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Available"]);
    }

    /// <summary>
    /// Unlike the identity section, both API groups are computed on every render from the full
    /// apiResources list and createApiResourceScopes, not from two separate lists.
    /// </summary>
    private void RenderApiResourcesSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderApiAssignedText));
        builder.CloseComponent();

        // A resource counts as assigned only when createApiResourceScopes has an entry under its
        // Name and that entry holds at least one scope. A key with an empty collection counts as
        // available.
        foreach (var apiResource in apiResources)
        {
            if (createApiResourceScopes.ContainsKey(apiResource.Name) && createApiResourceScopes[apiResource.Name].Any())
            {
                builder.OpenComponent<MudChip<string>>(4);
                builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () =>
                {
                    // After ResetApiResourceScopes runs, this resource moves under Available on
                    // the next render only if its entry is missing or holds no scopes. Otherwise
                    // the chip stays assigned.
                    ResetApiResourceScopes(apiResource.Name, true);
                }));
                builder.AddComponentParameter(6, "Color", Color.Primary);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(chipBuilder =>
                {
                    // The label falls back to Name when DisplayName is null or empty. For example,
                    // a resource with Name "orders" and an empty DisplayName shows "orders".
                    chipBuilder.AddContent(0, apiResource.DisplayName.IsNullOrEmpty() ? apiResource.Name : apiResource.DisplayName);
                }));
                builder.CloseComponent();
            }
        }

        builder.OpenComponent<MudDivider>(8);
        builder.AddComponentParameter(9, "Class", "my-3");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(12, "Class", "mb-2");
        builder.AddAttribute(13, "ChildContent", new RenderFragment(RenderApiAvailableText));
        builder.CloseComponent();

        foreach (var apiResource in apiResources)
        {
            // This condition is the exact negation of the assigned one, so on any render each
            // resource appears in exactly one of the two groups.
            if (!createApiResourceScopes.ContainsKey(apiResource.Name) || !createApiResourceScopes[apiResource.Name].Any())
            {
                builder.OpenComponent<MudChip<string>>(14);
                builder.AddComponentParameter(15, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () =>
                {
                    // In the same way, the chip moves to Assigned only if UpdateApiResourceScopes
                    // leaves at least one scope under this resource's Name.
                    UpdateApiResourceScopes(apiResource.Name, true);
                }));
                builder.AddComponentParameter(16, "Color", Color.Default);
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(chipBuilder =>
                {
                    // Uses the same label rule as the assigned group, so a resource keeps the same
                    // text when it moves between groups.
                    chipBuilder.AddContent(0, apiResource.DisplayName.IsNullOrEmpty() ? apiResource.Name : apiResource.DisplayName);
                }));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Shows the same localized text as RenderAssignedText, but the API section has its own pair of
    /// header fragments.
    /// </summary>
    private void RenderApiAssignedText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Assigned"]);
    }

    private void RenderApiAvailableText(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (string)AbpLocalizer["Available"]);
    }
}
