/*
 * Builds the client editing sections with hand-written RenderTreeBuilder calls: claim cells,
 * allowed grant types, identity provider restrictions with a local-login checkbox, and client
 * properties. The grant type, restriction and property sections share one shape. A MudGrid input
 * row writes into pending fields (selectedGrantType, customGrantType, newRestriction,
 * newProperty), an Add button calls a handler on the component, and a table appears only when the
 * model's collection has entries. Each table row has a delete button that edits clientModel's
 * collections directly. Every callback is created through EventCallback.Factory with this as
 * receiver, so the component re-renders after each click or edit.
 */
using System.Linq;
using MudComponentRenderers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Volo.Abp.IdentityServer.Client.Dtos;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

public partial class ClientManagement
{
    /// <summary>
    /// Renders the three cells for one claim: type, value and a delete button. The click lambda
    /// captures this claim object, so Remove is given exactly the instance shown in the row, and
    /// the receiver-bound callback re-renders the component afterwards.
    /// </summary>
    private RenderFragment CreateClaimEditContent(ClientClaimDto claim) => builder =>
    {
        // The numeric arguments are sequence numbers that Blazor's diff uses to match frames
        // between renders, so each call site must keep the same literal constant on every render.
        builder.OpenComponent<MudTd>(910);
        builder.AddAttribute(911, "ChildContent", (RenderFragment)(cell => cell.AddContent(912, claim.Type)));
        builder.CloseComponent();
        // These markup strings are only whitespace between cells and add nothing visible, but each
        // one still takes its own sequence number.
        builder.AddMarkupContent(913, "\r\n                                    ");
        builder.OpenComponent<MudTd>(914);
        builder.AddAttribute(915, "ChildContent", (RenderFragment)(cell => cell.AddContent(916, claim.Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(917, "\r\n                                    ");
        builder.OpenComponent<MudTd>(918);
        builder.AddAttribute(919, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(920);
            cell.AddComponentParameter(921, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(922, "Color", Color.Error);
            cell.AddComponentParameter(923, "Size", Size.Small);
            cell.AddComponentParameter(924, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { clientModel.Claims.Remove(claim); }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The input grid always renders first; the table of existing grant types follows below it only
    /// when there is something to list.
    /// </summary>
    private void RenderAllowedGrantTypes(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(929);
        builder.AddComponentParameter(930, "Class", "mb-3");
        builder.AddAttribute(931, "ChildContent", (RenderFragment)RenderGrantTypeInputRow);
        builder.CloseComponent();

        // A null list is treated like an empty one: null?.Any() yields null, which does not equal
        // true, so neither case renders a table.
        if (clientModel.GrantTypes?.Any() == true)
        {
            // RenderGrantTypeRow is wrapped as RenderFragment<string>, so the table can produce
            // one row fragment per grant type string.
            MudFieldRenderers.RenderHeaderlessTable<string>(builder, 965, 966, clientModel.GrantTypes, 967, true, 968, 0, 969, true, 970, new RenderFragment<string>(RenderGrantTypeRow));
        }
    }

    /// <summary>
    /// Both items take the full 12 columns on extra-small screens and stack. From sm up, the
    /// selector takes 8 columns and the button 4, which fills the 12-column row.
    /// </summary>
    private void RenderGrantTypeInputRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(932);
        builder.AddComponentParameter(933, "xs", 12);
        builder.AddComponentParameter(934, "sm", 8);
        builder.AddAttribute(935, "ChildContent", (RenderFragment)RenderGrantTypeSelector);
        builder.CloseComponent();
        builder.AddMarkupContent(952, "\r\n                            ");
        builder.OpenComponent<MudItem>(953);
        builder.AddComponentParameter(954, "xs", 12);
        builder.AddComponentParameter(955, "sm", 4);
        builder.AddComponentParameter(956, "Class", "d-flex align-center");
        builder.AddAttribute(957, "ChildContent", (RenderFragment)RenderAddGrantTypeButton);
        builder.CloseComponent();
    }

    private void RenderGrantTypeSelector(RenderTreeBuilder builder)
    {
        // Passing selectedGrantType as the value and SetSelectedGrantType as the change callback
        // gives two-way binding without @bind; the options themselves come from
        // RenderGrantTypeOptions.
        MudFieldRenderers.RenderSelect<string>(builder, 936, 937, Margin.Dense, 938, AbpLocalizer["GrantType"], 939, selectedGrantType, 940, EventCallback.Factory.Create<string>(this, SetSelectedGrantType), 941, new RenderFragment(RenderGrantTypeOptions));

        // The free-text field shows only while the selected value equals "custom" exactly, which
        // is an ordinal, case-sensitive comparison. Picking another option hides the field but
        // leaves customGrantType unchanged, because SetSelectedGrantType touches nothing else.
        if (selectedGrantType == "custom")
        {
            MudFieldRenderers.RenderClassTextField<string>(builder, 946, 947, Margin.Dense, 948, AbpLocalizer["CustomGrantType"], 949, "mt-2", 950, customGrantType, 951, EventCallback.Factory.Create<string>(this, SetCustomGrantType));
        }
    }

    private void SetSelectedGrantType(string value)
    {
        // Only stores the choice; the re-render after the receiver-bound callback is what shows or
        // hides the custom field.
        selectedGrantType = value;
    }

    private void RenderGrantTypeOptions(RenderTreeBuilder builder)
    {
        // Each option pair shows Name as its label and stores Value as its value. Selection and
        // the "custom" check therefore compare against Value.
        foreach (var item in grantTypeOptions)
        {
            // Sequence numbers 942 to 945 repeat for every item, as loops require, so the diff
            // matches options by their position in grantTypeOptions.
            MudFieldRenderers.RenderSelectItem<string>(builder, 942, 943, item.Value, 944, new RenderFragment(option => option.AddContent(945, item.Name)));
        }
    }

    private void SetCustomGrantType(string value)
    {
        // Keeps the typed text in customGrantType, where it survives re-renders and a later switch
        // away from "custom".
        customGrantType = value;
    }

    private void RenderAddGrantTypeButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(958);
        builder.AddComponentParameter(959, "Variant", Variant.Filled);
        builder.AddComponentParameter(960, "Color", Color.Primary);
        builder.AddComponentParameter(961, "Size", Size.Small);
        // The click carries only mouse event data, so AddGrantType has to work from the
        // component's own fields rather than from arguments.
        builder.AddComponentParameter(962, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddGrantType));
        builder.AddAttribute(963, "ChildContent", (RenderFragment)RenderAddGrantTypeLabel);
        builder.CloseComponent();
    }

    private void RenderAddGrantTypeLabel(RenderTreeBuilder builder)
    {
        // The cast turns the localized entry into plain text for AddContent; the same "AddNew"
        // label appears on all three Add buttons.
        builder.AddContent(964, (string)AbpLocalizer["AddNew"]);
    }

    /// <summary>
    /// Builds one table row per grant type: the text cell, then a narrow cell holding the delete
    /// button.
    /// </summary>
    private RenderFragment RenderGrantTypeRow(string grantType) => builder =>
    {
        builder.OpenComponent<MudTd>(971);
        builder.AddAttribute(972, "ChildContent", (RenderFragment)(cell => cell.AddContent(973, grantType)));
        builder.CloseComponent();
        builder.AddMarkupContent(974, "\r\n                                    ");
        builder.OpenComponent<MudTd>(975);
        // A 1% width shrinks the button column to its content, so the grant type text gets the
        // rest of the row.
        builder.AddComponentParameter(976, "Style", "width: 1%;");
        builder.AddAttribute(977, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(978);
            cell.AddComponentParameter(979, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(980, "Color", Color.Error);
            cell.AddComponentParameter(981, "Size", Size.Small);
            // Remove is given the string value, not the row, so if the list holds duplicates, an
            // equal entry is removed, not necessarily the one in this row.
            cell.AddComponentParameter(982, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { clientModel.GrantTypes.Remove(grantType); }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Follows the same pattern as the grant types, but with one text field. The local-login
    /// checkbox renders after the table whether or not any restrictions exist.
    /// </summary>
    private void RenderIdentityProviderRestrictions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(987);
        builder.AddComponentParameter(988, "Class", "mb-3");
        builder.AddAttribute(989, "ChildContent", (RenderFragment)RenderRestrictionInputRow);
        builder.CloseComponent();

        // A null or empty restriction list renders no table, by the same null-to-false comparison
        // used for grant types.
        if (clientModel.IdentityProviderRestrictions?.Any() == true)
        {
            MudFieldRenderers.RenderHeaderlessTable<string>(builder, 1012, 1013, clientModel.IdentityProviderRestrictions, 1014, true, 1015, 0, 1016, true, 1017, new RenderFragment<string>(RenderRestrictionRow));
        }

        builder.OpenComponent<MudCheckBox<bool>>(1030);
        builder.AddComponentParameter(1031, "Color", Color.Primary);
        builder.AddComponentParameter(1032, "UncheckedColor", Color.Default);
        // The label is cast to string because the Label parameter is passed as a string here.
        builder.AddComponentParameter(1033, "Label", (string)AbpLocalizer["EnableLocalLogin"]);
        builder.AddComponentParameter(1034, "Class", "mt-2");
        // Value and ValueChanged together give two-way binding. The checkbox always reflects
        // clientModel.EnableLocalLogin and writes back through SetEnableLocalLogin.
        builder.AddComponentParameter(1035, "Value", clientModel.EnableLocalLogin);
        builder.AddComponentParameter(1036, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetEnableLocalLogin));
        builder.CloseComponent();
    }

    /// <summary>
    /// From sm up, the text field takes 10 of the 12 columns and the button 2; below sm, they stack
    /// at full width.
    /// </summary>
    private void RenderRestrictionInputRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(990);
        builder.AddComponentParameter(991, "xs", 12);
        builder.AddComponentParameter(992, "sm", 10);
        builder.AddAttribute(993, "ChildContent", (RenderFragment)RenderRestrictionTextField);
        builder.CloseComponent();
        builder.AddMarkupContent(999, "\r\n                            ");
        builder.OpenComponent<MudItem>(1000);
        builder.AddComponentParameter(1001, "xs", 12);
        builder.AddComponentParameter(1002, "sm", 2);
        builder.AddComponentParameter(1003, "Class", "d-flex align-center");
        builder.AddAttribute(1004, "ChildContent", (RenderFragment)RenderAddRestrictionButton);
        builder.CloseComponent();
    }

    private void RenderRestrictionTextField(RenderTreeBuilder builder)
    {
        // newRestriction holds pending text bound two-way through SetNewRestriction. Nothing
        // reaches clientModel until the Add button's handler runs.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 994, 995, Margin.Dense, 996, AbpLocalizer["Restrictions"], 997, newRestriction, 998, EventCallback.Factory.Create<string>(this, SetNewRestriction));
    }

    private void SetNewRestriction(string value)
    {
        newRestriction = value;
    }

    private void RenderAddRestrictionButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(1005);
        builder.AddComponentParameter(1006, "Variant", Variant.Filled);
        builder.AddComponentParameter(1007, "Color", Color.Primary);
        builder.AddComponentParameter(1008, "Size", Size.Small);
        // In this section, clicks go to AddProviderName, which works from the component's fields
        // because only mouse event data is passed.
        builder.AddComponentParameter(1009, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddProviderName));
        builder.AddAttribute(1010, "ChildContent", (RenderFragment)RenderAddRestrictionLabel);
        builder.CloseComponent();
    }

    private void RenderAddRestrictionLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(1011, (string)AbpLocalizer["AddNew"]);
    }

    private RenderFragment RenderRestrictionRow(string restriction) => builder =>
    {
        builder.OpenComponent<MudTd>(1018);
        // Each row shows the restriction string itself; no other data is kept per row.
        builder.AddAttribute(1019, "ChildContent", (RenderFragment)(cell => cell.AddContent(1020, restriction)));
        builder.CloseComponent();
        builder.AddMarkupContent(1021, "\r\n                                    ");
        builder.OpenComponent<MudTd>(1022);
        builder.AddComponentParameter(1023, "Style", "width: 1%;");
        builder.AddAttribute(1024, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(1025);
            cell.AddComponentParameter(1026, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(1027, "Color", Color.Error);
            cell.AddComponentParameter(1028, "Size", Size.Small);
            // Removal matches by string value, so with duplicate restrictions, an equal entry
            // goes, not necessarily this row's.
            cell.AddComponentParameter(1029, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { clientModel.IdentityProviderRestrictions.Remove(restriction); }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Same shape again, except that the properties table also gets a header row because each row
    /// has two data columns.
    /// </summary>
    private void RenderPropertiesSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(1041);
        builder.AddComponentParameter(1042, "Class", "mb-3");
        builder.AddAttribute(1043, "ChildContent", (RenderFragment)RenderPropertyInputRow);
        builder.CloseComponent();

        if (clientModel.Properties?.Any() == true)
        {
            // BuildPropertiesTableHeader supplies the column headings and BuildPropertyRow renders
            // each ClientPropertyDto.
            MudFieldRenderers.RenderDenseTable<ClientPropertyDto>(builder, 1076, 1077, clientModel.Properties, 1078, true, 1079, 0, 1080, true, 1081, new RenderFragment(BuildPropertiesTableHeader), 1091, new RenderFragment<ClientPropertyDto>(BuildPropertyRow));
        }
    }

    /// <summary>
    /// From sm up, the key and value take 5 columns each and the button 2, totalling 12; on
    /// extra-small screens, all three stack.
    /// </summary>
    private void RenderPropertyInputRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(1044);
        builder.AddComponentParameter(1045, "xs", 12);
        builder.AddComponentParameter(1046, "sm", 5);
        builder.AddAttribute(1047, "ChildContent", (RenderFragment)RenderPropertyKeyField);
        builder.CloseComponent();
        builder.AddMarkupContent(1053, "\r\n                            ");
        builder.OpenComponent<MudItem>(1054);
        builder.AddComponentParameter(1055, "xs", 12);
        builder.AddComponentParameter(1056, "sm", 5);
        builder.AddAttribute(1057, "ChildContent", (RenderFragment)RenderPropertyValueField);
        builder.CloseComponent();
        builder.AddMarkupContent(1063, "\r\n                            ");
        builder.OpenComponent<MudItem>(1064);
        builder.AddComponentParameter(1065, "xs", 12);
        builder.AddComponentParameter(1066, "sm", 2);
        builder.AddComponentParameter(1067, "Class", "d-flex align-center");
        builder.AddAttribute(1068, "ChildContent", (RenderFragment)RenderAddPropertyButton);
        builder.CloseComponent();
    }

    private void RenderPropertyKeyField(RenderTreeBuilder builder)
    {
        // Reads newProperty.Key directly, so newProperty must be non-null whenever this section
        // renders.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 1048, 1049, Margin.Dense, 1050, AbpLocalizer["Key"], 1051, newProperty.Key, 1052, EventCallback.Factory.Create<string>(this, SetNewPropertyKey));
    }

    private void SetNewPropertyKey(string value)
    {
        // Mutates the pending object in place rather than replacing it, so a key and a value typed
        // separately collect on the same instance.
        newProperty.Key = value;
    }

    private void RenderPropertyValueField(RenderTreeBuilder builder)
    {
        // Bound the same way as the key field, writing into newProperty.Value through
        // SetNewPropertyValue.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 1058, 1059, Margin.Dense, 1060, AbpLocalizer["Value"], 1061, newProperty.Value, 1062, EventCallback.Factory.Create<string>(this, SetNewPropertyValue));
    }

    private void SetNewPropertyValue(string value)
    {
        newProperty.Value = value;
    }

    private void RenderAddPropertyButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(1069);
        builder.AddComponentParameter(1070, "Variant", Variant.Filled);
        builder.AddComponentParameter(1071, "Color", Color.Primary);
        builder.AddComponentParameter(1072, "Size", Size.Small);
        // AddClientProperty receives no arguments besides the mouse data, so it must take the key
        // and value from newProperty.
        builder.AddComponentParameter(1073, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddClientProperty));
        builder.AddAttribute(1074, "ChildContent", (RenderFragment)RenderAddPropertyLabel);
        builder.CloseComponent();
    }

    private void RenderAddPropertyLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(1075, (string)AbpLocalizer["AddNew"]);
    }

    /// <summary>
    /// Key, value and an empty cell over the delete buttons, numbered 1082 to 1090 inside the
    /// range the table call leaves between 1081 and 1091.
    /// </summary>
    private void BuildPropertiesTableHeader(RenderTreeBuilder builder)
    {
        // Header cells use MudTh, while the rows below use MudTd.
        builder.OpenComponent<MudTh>(1082);
        builder.AddAttribute(1083, "ChildContent", (RenderFragment)(cell => cell.AddContent(1084, (string)AbpLocalizer["Key"])));
        builder.CloseComponent();
        builder.AddMarkupContent(1085, "\r\n                                    ");
        builder.OpenComponent<MudTh>(1086);
        builder.AddAttribute(1087, "ChildContent", (RenderFragment)(cell => cell.AddContent(1088, (string)AbpLocalizer["Value"])));
        builder.CloseComponent();
        builder.AddMarkupContent(1089, "\r\n                                    ");
        // The empty header cell keeps the header at three columns, matching the delete-button cell
        // in every row.
        builder.OpenComponent<MudTh>(1090);
        builder.CloseComponent();
    }

    /// <summary>
    /// One property per row: key, value and a delete button that removes it from the model.
    /// </summary>
    private RenderFragment BuildPropertyRow(ClientPropertyDto property) => builder =>
    {
        builder.OpenComponent<MudTd>(1092);
        // Key and value are shown as plain text; editing an existing property means deleting it
        // and adding it again.
        builder.AddAttribute(1093, "ChildContent", (RenderFragment)(cell => cell.AddContent(1094, property.Key)));
        builder.CloseComponent();
        builder.AddMarkupContent(1095, "\r\n                                    ");
        builder.OpenComponent<MudTd>(1096);
        builder.AddAttribute(1097, "ChildContent", (RenderFragment)(cell => cell.AddContent(1098, property.Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(1099, "\r\n                                    ");
        builder.OpenComponent<MudTd>(1100);
        builder.AddAttribute(1101, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(1102);
            cell.AddComponentParameter(1103, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(1104, "Color", Color.Error);
            cell.AddComponentParameter(1105, "Size", Size.Small);
            // The lambda captures this row's DTO, so Remove is given the exact object rendered in
            // the row.
            cell.AddComponentParameter(1106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { clientModel.Properties.Remove(property); }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    };
}
