/*
 * Builds the token-settings and claims parts of the client edit form by writing a Blazor render
 * tree with MudBlazor components. Each field is bound both ways: its Value is read from
 * clientModel, and its ValueChanged callback runs a setter that writes the edited value back into
 * clientModel. The claims part adds two text fields bound to the claimType and claimValue fields,
 * plus an Add button that calls AddClientClaim. A table of existing claims appears only when
 * clientModel.Claims has entries. Sequence numbers are fixed literals, so each helper that takes a
 * starting number uses a block of numbers that callers must leave free.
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

public partial class ClientManagement
{
    /// <summary>
    /// Whitespace added as raw markup between sibling fields, so it renders as a text node and not
    /// as a component.
    /// </summary>
    private const string FieldSpacing = "\r\n                        ";

    /// <summary>
    /// Fields render in a fixed order using sequence numbers 772 through 846. Every field after the
    /// first gets the "mt-2" class for top spacing. Fields typed int? can be cleared to null, while
    /// the int fields always hold a number.
    /// </summary>
    private void BuildTokenSettingsFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNumericField<int>>(772);
        builder.AddComponentParameter(773, "Margin", Margin.Dense);
        builder.AddComponentParameter(774, "Label", AbpLocalizer["AccessTokenLifetime"].Value);
        builder.AddComponentParameter(775, "Value", clientModel.AccessTokenLifetime);
        builder.AddComponentParameter(776, "ValueChanged", EventCallback.Factory.Create<int>(this, SetAccessTokenLifetime));
        builder.CloseComponent();
        builder.AddMarkupContent(777, FieldSpacing);

        builder.OpenComponent<MudNumericField<int>>(778);
        builder.AddComponentParameter(779, "Margin", Margin.Dense);
        builder.AddComponentParameter(780, "Label", AbpLocalizer["AccessTokenType"].Value);
        builder.AddComponentParameter(781, "Class", "mt-2");
        builder.AddComponentParameter(782, "Value", clientModel.AccessTokenType);
        builder.AddComponentParameter(783, "ValueChanged", EventCallback.Factory.Create<int>(this, SetAccessTokenType));
        builder.CloseComponent();
        builder.AddMarkupContent(784, FieldSpacing);

        builder.OpenComponent<MudNumericField<int?>>(785);
        builder.AddComponentParameter(786, "Margin", Margin.Dense);
        builder.AddComponentParameter(787, "Label", AbpLocalizer["ConsentLifetime"].Value);
        builder.AddComponentParameter(788, "Class", "mt-2");
        builder.AddComponentParameter(789, "Value", clientModel.ConsentLifetime);
        builder.AddComponentParameter(790, "ValueChanged", EventCallback.Factory.Create<int?>(this, SetConsentLifetime));
        builder.CloseComponent();
        builder.AddMarkupContent(791, FieldSpacing);

        // The shared renderer is given sequence numbers 792 to 797, so the next literal used here
        // is 798.
        MudFieldRenderers.RenderClassTextField<string>(builder, 792, 793, Margin.Dense, 794, AbpLocalizer["PairWiseSubjectSalt"].Value, 795, "mt-2", 796, clientModel.PairWiseSubjectSalt, 797,
            EventCallback.Factory.Create<string>(this, SetPairWiseSubjectSalt));
        builder.AddMarkupContent(798, FieldSpacing);

        // BuildCheckBox uses 799 through 804 (799 plus five), which is why the spacing that
        // follows starts at 805.
        BuildCheckBox(builder, 799, "IncludeJwtId", clientModel.IncludeJwtId, SetIncludeJwtId);
        builder.AddMarkupContent(805, FieldSpacing);

        builder.OpenComponent<MudNumericField<int?>>(806);
        builder.AddComponentParameter(807, "Margin", Margin.Dense);
        builder.AddComponentParameter(808, "Label", AbpLocalizer["UserSsoLifetime"].Value);
        builder.AddComponentParameter(809, "Class", "mt-2");
        builder.AddComponentParameter(810, "Value", clientModel.UserSsoLifetime);
        builder.AddComponentParameter(811, "ValueChanged", EventCallback.Factory.Create<int?>(this, SetUserSsoLifetime));
        builder.CloseComponent();
        builder.AddMarkupContent(812, FieldSpacing);

        MudFieldRenderers.RenderClassTextField<string>(builder, 813, 814, Margin.Dense, 815, AbpLocalizer["UserCodeType"].Value, 816, "mt-2", 817, clientModel.UserCodeType, 818,
            EventCallback.Factory.Create<string>(this, SetUserCodeType));
        builder.AddMarkupContent(819, FieldSpacing);

        builder.OpenComponent<MudNumericField<int>>(820);
        builder.AddComponentParameter(821, "Margin", Margin.Dense);
        builder.AddComponentParameter(822, "Label", AbpLocalizer["DeviceCodeLifetime"].Value);
        builder.AddComponentParameter(823, "Class", "mt-2");
        builder.AddComponentParameter(824, "Value", clientModel.DeviceCodeLifetime);
        builder.AddComponentParameter(825, "ValueChanged", EventCallback.Factory.Create<int>(this, SetDeviceCodeLifetime));
        builder.CloseComponent();
        builder.AddMarkupContent(826, FieldSpacing);

        // The same six-number rule gives 827–832 here and 834–839 for the next checkbox, so their
        // spacers sit at 833 and 840.
        BuildCheckBox(builder, 827, "RequirePkce", clientModel.RequirePkce, SetRequirePkce);
        builder.AddMarkupContent(833, FieldSpacing);

        BuildCheckBox(builder, 834, "RequireClientSecret", clientModel.RequireClientSecret, SetRequireClientSecret);
        builder.AddMarkupContent(840, FieldSpacing);

        BuildCheckBox(builder, 841, "AllowAccessTokensViaBrowser", clientModel.AllowAccessTokensViaBrowser, SetAllowAccessTokensViaBrowser);
    }

    /// <summary>
    /// Opens a MudCheckBox&lt;bool&gt; at sequence and puts its five parameters at sequence+1
    /// through sequence+5. Callers must not reuse any of those six numbers. The label is looked up
    /// through AbpLocalizer by labelKey, and passing this as the callback receiver routes the
    /// change through this component's event handling.
    /// </summary>
    private void BuildCheckBox(RenderTreeBuilder builder, int sequence, string labelKey, bool value, Action<bool> setter)
    {
        builder.OpenComponent<MudCheckBox<bool>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Color", Color.Primary);
        builder.AddComponentParameter(sequence + 2, "UncheckedColor", Color.Default);
        builder.AddComponentParameter(sequence + 3, "Label", AbpLocalizer[labelKey].Value);
        builder.AddComponentParameter(sequence + 4, "Value", value);
        builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<bool>(this, setter));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each setter only copies the edited value into clientModel; nothing is checked or saved at
    /// this point.
    /// </summary>
    private void SetAccessTokenLifetime(int value)
    {
        clientModel.AccessTokenLifetime = value;
    }

    private void SetAccessTokenType(int value)
    {
        clientModel.AccessTokenType = value;
    }

    /// <summary>
    /// When the numeric field is cleared it passes null, and that null is stored unchanged.
    /// </summary>
    private void SetConsentLifetime(int? value)
    {
        clientModel.ConsentLifetime = value;
    }

    private void SetPairWiseSubjectSalt(string value)
    {
        clientModel.PairWiseSubjectSalt = value;
    }

    private void SetIncludeJwtId(bool value)
    {
        clientModel.IncludeJwtId = value;
    }

    private void SetUserSsoLifetime(int? value)
    {
        clientModel.UserSsoLifetime = value;
    }

    private void SetUserCodeType(string value)
    {
        clientModel.UserCodeType = value;
    }

    private void SetDeviceCodeLifetime(int value)
    {
        clientModel.DeviceCodeLifetime = value;
    }

    private void SetRequirePkce(bool value)
    {
        clientModel.RequirePkce = value;
    }

    private void SetRequireClientSecret(bool value)
    {
        clientModel.RequireClientSecret = value;
    }

    private void SetAllowAccessTokensViaBrowser(bool value)
    {
        clientModel.AllowAccessTokensViaBrowser = value;
    }

    /// <summary>
    /// The grid's child content (sequence 854 to 885) holds the claim input row. It is followed by
    /// the AlwaysSendClientClaims checkbox (887 to 892) and then the optional table starting at
    /// 893.
    /// </summary>
    private void BuildClaimsSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(851);
        builder.AddComponentParameter(852, "Class", "mb-3");
        builder.AddAttribute(853, "ChildContent", (RenderFragment)BuildClaimInputRow);
        builder.CloseComponent();
        builder.AddMarkupContent(886, FieldSpacing);

        BuildCheckBox(builder, 887, "AlwaysSendClientClaims", clientModel.AlwaysSendClientClaims, SetAlwaysSendClientClaims);

        // If Claims is null or empty, no table is rendered at all, header included; the null check
        // must come first so that Any is never called on null.
        if (clientModel.Claims != null && clientModel.Claims.Any())
        {
            // The table gets BuildClaimsTableHeader as its header fragment at 899 and
            // CreateClaimEditContent as its per-claim row template at 909. Sequence numbers 900 to
            // 908 are used inside the header.
            MudFieldRenderers.RenderClassDenseTable<ClientClaimDto>(builder, 893, 894, clientModel.Claims, 895, true, 896, 0, 897, true, 898, "mt-2", 899,
                new RenderFragment(BuildClaimsTableHeader), 909, new RenderFragment<ClientClaimDto>(CreateClaimEditContent));
        }
    }

    /// <summary>
    /// The three MudItems split the 12-column grid 5, 5 and 2 from the sm breakpoint up. On
    /// extra-small screens each is xs=12, so they stack at full width.
    /// </summary>
    private void BuildClaimInputRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(854);
        builder.AddComponentParameter(855, "xs", 12);
        builder.AddComponentParameter(856, "sm", 5);
        builder.AddAttribute(857, "ChildContent", (RenderFragment)BuildClaimTypeItem);
        builder.CloseComponent();
        builder.AddMarkupContent(863, "\r\n                            ");

        builder.OpenComponent<MudItem>(864);
        builder.AddComponentParameter(865, "xs", 12);
        builder.AddComponentParameter(866, "sm", 5);
        builder.AddAttribute(867, "ChildContent", (RenderFragment)BuildClaimValueItem);
        builder.CloseComponent();
        builder.AddMarkupContent(873, "\r\n                            ");

        builder.OpenComponent<MudItem>(874);
        builder.AddComponentParameter(875, "xs", 12);
        builder.AddComponentParameter(876, "sm", 2);
        // The flex classes center the Add button vertically against the two text fields beside it.
        builder.AddComponentParameter(877, "Class", "d-flex align-center");
        builder.AddAttribute(878, "ChildContent", (RenderFragment)BuildAddClaimItem);
        builder.CloseComponent();
    }

    /// <summary>
    /// The Type input is bound to the claimType field, not to clientModel, so the text is only
    /// pending until the Add button is used.
    /// </summary>
    private void BuildClaimTypeItem(RenderTreeBuilder builder)
    {
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 858, 859, Margin.Dense, 860, AbpLocalizer["Type"].Value, 861, claimType, 862,
            EventCallback.Factory.Create<string>(this, SetClaimType));
    }

    /// <summary>
    /// claimType and claimValue keep the typed text between renders. Because the Add button passes
    /// no claim data, these fields are what carry the input to the add step.
    /// </summary>
    private void SetClaimType(string value)
    {
        claimType = value;
    }

    private void BuildClaimValueItem(RenderTreeBuilder builder)
    {
        // Same pattern as the Type input: sequence numbers 868 to 872, bound to claimValue.
        MudFieldRenderers.RenderLabeledTextField<string>(builder, 868, 869, Margin.Dense, 870, AbpLocalizer["Value"].Value, 871, claimValue, 872,
            EventCallback.Factory.Create<string>(this, SetClaimValue));
    }

    private void SetClaimValue(string value)
    {
        claimValue = value;
    }

    private void BuildAddClaimItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(879);
        builder.AddComponentParameter(880, "Variant", Variant.Filled);
        builder.AddComponentParameter(881, "Color", Color.Primary);
        builder.AddComponentParameter(882, "Size", Size.Small);
        // The button's click runs AddClientClaim and passes no claim data. The click event
        // arguments are dropped.
        builder.AddComponentParameter(883, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddClientClaim));
        // The button's label is supplied as a child fragment, so it is rendered inside the
        // MudButton.
        builder.AddAttribute(884, "ChildContent", (RenderFragment)BuildAddClaimButtonLabel);
        builder.CloseComponent();
    }

    private void BuildAddClaimButtonLabel(RenderTreeBuilder builder)
    {
        // The button text is the localized "AddNew" string.
        builder.AddContent(885, AbpLocalizer["AddNew"].Value);
    }

    /// <summary>
    /// Writes to clientModel straight away, unlike the claim type and value inputs.
    /// </summary>
    private void SetAlwaysSendClientClaims(bool value)
    {
        clientModel.AlwaysSendClientClaims = value;
    }

    /// <summary>
    /// Renders the table header with three MudTh cells at 900, 904 and 908. The first two get
    /// localized Type and Value titles.
    /// </summary>
    private void BuildClaimsTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(900);
        builder.AddAttribute(901, "ChildContent", (RenderFragment)BuildTypeColumnHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(903, "\r\n                                    ");

        builder.OpenComponent<MudTh>(904);
        builder.AddAttribute(905, "ChildContent", (RenderFragment)BuildValueColumnHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(907, "\r\n                                    ");

        // The third header cell is opened and closed with no content, which gives a blank heading
        // over the last column.
        builder.OpenComponent<MudTh>(908);
        builder.CloseComponent();
    }

    private void BuildTypeColumnHeader(RenderTreeBuilder builder)
    {
        // Uses the same "Type" localization key as the claim input label, so the two always match.
        builder.AddContent(902, AbpLocalizer["Type"].Value);
    }

    private void BuildValueColumnHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(906, AbpLocalizer["Value"].Value);
    }
}
