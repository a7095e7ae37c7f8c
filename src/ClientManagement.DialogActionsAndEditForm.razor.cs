/*
 * Builds, by hand through RenderTreeBuilder calls, the Cancel and Save button rows of the create
 * and edit dialogs, the edit dialog's heading, and the edit form with its tabbed client settings,
 * and it keeps references to the dialogs, the form and the permission modal once they render.
 * RenderEditForm nests a MudForm around RenderTabs, which hands each tab panel its own content
 * fragment. On the Details tab every field reads its value from clientModel and reports changes
 * through a callback to a setter that writes straight back into that same object. Labels come from
 * AbpLocalizer, so the edit form and field fragments need clientModel to be non-null.
 */
using MudComponentRenderers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Volo.Abp.PermissionManagement.Blazor.MudBlazor.Components;

namespace Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer
{
    public partial class ClientManagement : ComponentBase
    {
        /// <summary>
        /// Sequence numbers are fixed integer literals so Blazor's diff can match each frame to the
        /// same source position on every render. New frames need their own unused literal, not one
        /// computed at run time.
        /// </summary>
        private void RenderCreateDialogActions(RenderTreeBuilder builder)
        {
            // Cancel comes first and is unstyled, so Save is the only filled primary button in the
            // row.
            builder.OpenComponent<MudButton>(329);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // once the handler finishes.
            builder.AddComponentParameter(330, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelCreateDialogAsync));
            builder.AddAttribute(331, "ChildContent", new RenderFragment(RenderCancelLabel));
            builder.CloseComponent();
            // This markup frame only adds the whitespace that separates the two buttons in the
            // output.
            builder.AddMarkupContent(333, "\r\n        ");
            builder.OpenComponent<MudButton>(334);
            builder.AddComponentParameter(335, "Color", Color.Primary);
            builder.AddComponentParameter(336, "Variant", Variant.Filled);
            builder.AddComponentParameter(337, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateEntityAsync));
            builder.AddAttribute(338, "ChildContent", new RenderFragment(RenderSaveLabel));
            builder.CloseComponent();
        }

        /// <summary>
        /// RenderCancelLabel and RenderSaveLabel are shared by both dialogs. Their sequence numbers
        /// 332 and 339 can be reused because each RenderFragment is built in its own frame scope.
        /// </summary>
        private void RenderCancelLabel(RenderTreeBuilder builder)
        {
            // The cast turns the localizer result into the plain string that AddContent writes as
            // text.
            builder.AddContent(332, (string)AbpLocalizer["Cancel"]);
        }

        private void RenderSaveLabel(RenderTreeBuilder builder)
        {
            builder.AddContent(339, (string)AbpLocalizer["Save"]);
        }

        /// <summary>
        /// The edit dialog's buttons, laid out like RenderCreateDialogActions: Cancel closes the
        /// dialog, Save updates the client.
        /// </summary>
        private void RenderEditDialogActions(RenderTreeBuilder builder)
        {
            // The numbers start at 1108, after 1107, which the edit form's reference capture uses.
            // This keeps the numbering unique across the page's fragments.
            builder.OpenComponent<MudButton>(1108);
            builder.AddComponentParameter(1109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditDialogAsync));
            builder.AddAttribute(1110, "ChildContent", new RenderFragment(RenderCancelLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(1111, "\r\n        ");
            builder.OpenComponent<MudButton>(1112);
            builder.AddComponentParameter(1113, "Color", Color.Primary);
            builder.AddComponentParameter(1114, "Variant", Variant.Filled);
            builder.AddComponentParameter(1115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(1116, "ChildContent", new RenderFragment(RenderSaveLabel));
            builder.CloseComponent();
        }

        /// <summary>
        /// Called by the reference-capture frame of the dialog. It runs after render, so
        /// createDialog is unset during the first render pass.
        /// </summary>
        private void SetCreateDialogReference(object value)
        {
            // The capture passes the component as object. The cast expects a MudDialog and throws
            // InvalidCastException for any other type.
            createDialog = (MudDialog)value;
        }

        /// <summary>
        /// Same pattern for the edit dialog. editDialog stays unset until that dialog has rendered
        /// once.
        /// </summary>
        private void SetEditDialogReference(object value)
        {
            editDialog = (MudDialog)value;
        }

        /// <summary>
        /// editForm is assigned only after RenderEditForm has emitted the form, and that happens
        /// only while clientModel is non-null.
        /// </summary>
        private void SetEditFormReference(object value)
        {
            editForm = (MudForm)value;
        }

        /// <summary>
        /// Stores the permission modal once it renders, through the same capture pattern as the
        /// dialogs.
        /// </summary>
        private void SetPermissionModalReference(object value)
        {
            permissionModal = (PermissionManagementModal)value;
        }

        /// <summary>
        /// Heading for the edit dialog: the localized "Edit" text in a MudText set to the h6
        /// typography style.
        /// </summary>
        private void RenderTitle(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(346);
            builder.AddComponentParameter(347, "Typo", Typo.h6);
            builder.AddAttribute(348, "ChildContent", new RenderFragment(RenderEditLabel));
            builder.CloseComponent();
        }

        private void RenderEditLabel(RenderTreeBuilder builder)
        {
            builder.AddContent(349, (string)AbpLocalizer["Edit"]);
        }

        /// <summary>
        /// When clientModel is null, no form is emitted and no tab fragment runs. Everything below
        /// it can therefore read clientModel without its own null check.
        /// </summary>
        private void RenderEditForm(RenderTreeBuilder builder)
        {
            if (clientModel != null)
            {
                builder.OpenComponent<MudForm>(351);
                builder.AddComponentParameter(352, "Class", "pa-2");
                builder.AddAttribute(353, "ChildContent", new RenderFragment(RenderTabs));
                // Blazor requires every attribute frame to come right after OpenComponent. The
                // reference capture must therefore follow the parameters and precede
                // CloseComponent.
                builder.AddComponentReferenceCapture(1107, SetEditFormReference);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// A single MudTabs component wraps every panel. The form is its direct container, so the
        /// fields in all tabs belong to one form.
        /// </summary>
        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTabs>(354);
            // Inactive panels stay rendered instead of being torn down. Fields on other tabs keep
            // their component state when the user switches tabs.
            builder.AddComponentParameter(355, "KeepPanelsAlive", true);
            builder.AddComponentParameter(356, "Elevation", 0);
            builder.AddComponentParameter(357, "Rounded", true);
            builder.AddComponentParameter(358, "ApplyEffectsToContainer", true);
            builder.AddAttribute(359, "ChildContent", new RenderFragment(RenderTabPanels));
            builder.CloseComponent();
        }

        /// <summary>
        /// There are twelve panels, each a localized title plus a delegate that builds the panel's
        /// body. The gaps between panel numbers leave room for each body's own range. For example,
        /// Details uses 360–362, its fields in RenderClientFields use 363–459, and the next panel
        /// resumes at 460.
        /// </summary>
        private void RenderTabPanels(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTabPanel>(360);
            builder.AddComponentParameter(361, "Text", (string)AbpLocalizer["Details"]);
            builder.AddAttribute(362, "ChildContent", new RenderFragment(RenderClientFields));
            builder.CloseComponent();
            builder.AddMarkupContent(460, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(461);
            builder.AddComponentParameter(462, "Text", (string)AbpLocalizer["Callback"]);
            builder.AddAttribute(463, "ChildContent", new RenderFragment(RenderRedirectUrisSection));
            builder.CloseComponent();
            builder.AddMarkupContent(507, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(508);
            builder.AddComponentParameter(509, "Text", (string)AbpLocalizer["Signout"]);
            builder.AddAttribute(510, "ChildContent", new RenderFragment(RenderPostLogoutUrisSection));
            builder.CloseComponent();
            builder.AddMarkupContent(561, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(562);
            builder.AddComponentParameter(563, "Text", (string)AbpLocalizer["CORS"]);
            builder.AddAttribute(564, "ChildContent", new RenderFragment(RenderCorsOriginsSection));
            builder.CloseComponent();
            builder.AddMarkupContent(608, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(609);
            builder.AddComponentParameter(610, "Text", (string)AbpLocalizer["Secrets"]);
            builder.AddAttribute(611, "ChildContent", new RenderFragment(RenderClientSecretsSection));
            builder.CloseComponent();
            builder.AddMarkupContent(714, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(715);
            builder.AddComponentParameter(716, "Text", (string)AbpLocalizer["IdentityResources"]);
            builder.AddAttribute(717, "ChildContent", new RenderFragment(RenderAssignedSection));
            builder.CloseComponent();
            builder.AddMarkupContent(741, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(742);
            builder.AddComponentParameter(743, "Text", (string)AbpLocalizer["ApiResources"]);
            builder.AddAttribute(744, "ChildContent", new RenderFragment(RenderApiResourceSection));
            builder.CloseComponent();
            builder.AddMarkupContent(768, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(769);
            builder.AddComponentParameter(770, "Text", (string)AbpLocalizer["Tokens"]);
            // The Tokens and Claims bodies come from the Build* methods instead of the Render*
            // ones. They are wired the same way as the other panels.
            builder.AddAttribute(771, "ChildContent", new RenderFragment(BuildTokenSettingsFields));
            builder.CloseComponent();
            builder.AddMarkupContent(847, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(848);
            builder.AddComponentParameter(849, "Text", (string)AbpLocalizer["Claims"]);
            builder.AddAttribute(850, "ChildContent", new RenderFragment(BuildClaimsSection));
            builder.CloseComponent();
            builder.AddMarkupContent(925, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(926);
            builder.AddComponentParameter(927, "Text", (string)AbpLocalizer["GrantTypes"]);
            builder.AddAttribute(928, "ChildContent", new RenderFragment(RenderAllowedGrantTypes));
            builder.CloseComponent();
            builder.AddMarkupContent(983, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(984);
            builder.AddComponentParameter(985, "Text", (string)AbpLocalizer["IdentityProviderRestrictions"]);
            builder.AddAttribute(986, "ChildContent", new RenderFragment(RenderIdentityProviderRestrictions));
            builder.CloseComponent();
            builder.AddMarkupContent(1037, "\r\n                    ");
            builder.OpenComponent<MudTabPanel>(1038);
            builder.AddComponentParameter(1039, "Text", (string)AbpLocalizer["Properties"]);
            builder.AddAttribute(1040, "ChildContent", new RenderFragment(RenderPropertiesSection));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs only inside RenderEditForm's non-null guard, because every field reads clientModel
        /// directly. The integer arguments to the MudFieldRenderers helpers continue this
        /// fragment's 363–459 sequence range.
        /// </summary>
        private void RenderClientFields(RenderTreeBuilder builder)
        {
            // Each field pairs a current value from clientModel with a typed callback. This is
            // manual two-way binding: an edit calls the setter, and the receiver-bound callback
            // re-renders the form with the new value.
            MudFieldRenderers.RenderLabeledTextField<string>(builder, 363, 364, Margin.Dense, 365, (string)AbpLocalizer["ClientName"], 366, clientModel.ClientName, 367, EventCallback.Factory.Create<string>(this, SetEditClientName));
            builder.AddMarkupContent(368, "\r\n                        ");
            // The extra 3 and "mt-2" arguments, along with their own sequence numbers, feed the
            // multiline helper's additional parameters.
            MudFieldRenderers.RenderMultilineTextField<string>(builder, 369, 370, Margin.Dense, 371, (string)AbpLocalizer["Description"], 372, 3, 373, "mt-2", 374, clientModel.Description, 375, EventCallback.Factory.Create<string>(this, SetDescription));
            builder.AddMarkupContent(376, "\r\n                        ");
            MudFieldRenderers.RenderClassTextField<string>(builder, 377, 378, Margin.Dense, 379, (string)AbpLocalizer["ClientUri"], 380, "mt-2", 381, clientModel.ClientUri, 382, EventCallback.Factory.Create<string>(this, SetEditClientUri));
            builder.AddMarkupContent(383, "\r\n                        ");
            MudFieldRenderers.RenderClassTextField<string>(builder, 384, 385, Margin.Dense, 386, (string)AbpLocalizer["LogoUri"], 387, "mt-2", 388, clientModel.LogoUri, 389, EventCallback.Factory.Create<string>(this, SetLogoUri));
            builder.AddMarkupContent(390, "\r\n                        ");
            // The five checkboxes from here onward share one pattern. Color applies when the box
            // is checked, and UncheckedColor when it is not.
            builder.OpenComponent<MudCheckBox<bool>>(391);
            builder.AddComponentParameter(392, "Color", Color.Primary);
            builder.AddComponentParameter(393, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(394, "Label", (string)AbpLocalizer["RequireConsent"]);
            // Value and ValueChanged together bind the checkbox both ways. Without ValueChanged
            // the box would keep showing the model's value after a click.
            builder.AddComponentParameter(395, "Value", clientModel.RequireConsent);
            builder.AddComponentParameter(396, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetRequireConsent));
            builder.CloseComponent();
            builder.AddMarkupContent(397, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(398);
            builder.AddComponentParameter(399, "Color", Color.Primary);
            builder.AddComponentParameter(400, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(401, "Label", (string)AbpLocalizer["RequireRequestObject"]);
            builder.AddComponentParameter(402, "Value", clientModel.RequireRequestObject);
            builder.AddComponentParameter(403, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetRequireRequestObject));
            builder.CloseComponent();
            builder.AddMarkupContent(404, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(405);
            builder.AddComponentParameter(406, "Color", Color.Primary);
            builder.AddComponentParameter(407, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(408, "Label", (string)AbpLocalizer["AllowRememberConsent"]);
            builder.AddComponentParameter(409, "Value", clientModel.AllowRememberConsent);
            // This checkbox and the BackChannel one below use On…Changed handlers instead of the
            // Set… setters used by the others. Both kinds are bound through the same ValueChanged
            // parameter.
            builder.AddComponentParameter(410, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnAllowRememberConsentChanged));
            builder.CloseComponent();
            builder.AddMarkupContent(411, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(412);
            builder.AddComponentParameter(413, "Color", Color.Primary);
            builder.AddComponentParameter(414, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(415, "Label", (string)AbpLocalizer["Enabled"]);
            builder.AddComponentParameter(416, "Value", clientModel.Enabled);
            builder.AddComponentParameter(417, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetEnabled));
            builder.CloseComponent();
            builder.AddMarkupContent(418, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(419);
            builder.AddComponentParameter(420, "Color", Color.Primary);
            builder.AddComponentParameter(421, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(422, "Label", (string)AbpLocalizer["AllowOfflineAccess"]);
            builder.AddComponentParameter(423, "Value", clientModel.AllowOfflineAccess);
            builder.AddComponentParameter(424, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetAllowOfflineAccess));
            builder.CloseComponent();
            builder.AddMarkupContent(425, "\r\n                        ");
            // The logout URI text fields sit between checkboxes, each directly before its matching
            // session-required checkbox.
            MudFieldRenderers.RenderClassTextField<string>(builder, 426, 427, Margin.Dense, 428, (string)AbpLocalizer["FrontChannelLogoutUri"], 429, "mt-2", 430, clientModel.FrontChannelLogoutUri, 431, EventCallback.Factory.Create<string>(this, SetFrontChannelLogoutUri));
            builder.AddMarkupContent(432, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(433);
            builder.AddComponentParameter(434, "Color", Color.Primary);
            builder.AddComponentParameter(435, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(436, "Label", (string)AbpLocalizer["FrontChannelLogoutSessionRequired"]);
            builder.AddComponentParameter(437, "Value", clientModel.FrontChannelLogoutSessionRequired);
            builder.AddComponentParameter(438, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetFrontChannelLogoutSessionRequired));
            builder.CloseComponent();
            builder.AddMarkupContent(439, "\r\n                        ");
            MudFieldRenderers.RenderClassTextField<string>(builder, 440, 441, Margin.Dense, 442, (string)AbpLocalizer["BackChannelLogoutUri"], 443, "mt-2", 444, clientModel.BackChannelLogoutUri, 445, EventCallback.Factory.Create<string>(this, SetBackChannelLogoutUri));
            builder.AddMarkupContent(446, "\r\n                        ");
            builder.OpenComponent<MudCheckBox<bool>>(447);
            builder.AddComponentParameter(448, "Color", Color.Primary);
            builder.AddComponentParameter(449, "UncheckedColor", Color.Default);
            builder.AddComponentParameter(450, "Label", (string)AbpLocalizer["BackChannelLogoutSessionRequired"]);
            builder.AddComponentParameter(451, "Value", clientModel.BackChannelLogoutSessionRequired);
            builder.AddComponentParameter(452, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnBackChannelLogoutSessionRequiredChanged));
            builder.CloseComponent();
            builder.AddMarkupContent(453, "\r\n                        ");
            // The signing algorithms are edited as one raw string, bound straight to the model
            // property with no parsing here.
            MudFieldRenderers.RenderClassTextField<string>(builder, 454, 455, Margin.Dense, 456, (string)AbpLocalizer["AllowedIdentityTokenSigningAlgorithms"], 457, "mt-2", 458, clientModel.AllowedIdentityTokenSigningAlgorithms, 459, EventCallback.Factory.Create<string>(this, SetAllowedIdentityTokenSigningAlgorithms));
        }

        /// <summary>
        /// These setters change clientModel in place and persist nothing themselves. Changes stay
        /// local to the model object until a save handler such as Save runs.
        /// </summary>
        private void SetEditClientName(string value)
        {
            clientModel.ClientName = value;
        }

        private void SetDescription(string value)
        {
            clientModel.Description = value;
        }

        private void SetEditClientUri(string value)
        {
            clientModel.ClientUri = value;
        }

        private void SetLogoUri(string value)
        {
            clientModel.LogoUri = value;
        }

        /// <summary>
        /// A checkbox value of false is stored the same way as true, with no extra handling.
        /// </summary>
        private void SetRequireConsent(bool value)
        {
            clientModel.RequireConsent = value;
        }

        /// <summary>
        /// The last setter shown follows the same pattern: a plain assignment, with the re-render
        /// driven by the EventCallback receiver.
        /// </summary>
        private void SetRequireRequestObject(bool value)
        {
            clientModel.RequireRequestObject = value;
        }
    }
}
