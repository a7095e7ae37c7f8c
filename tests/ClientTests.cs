/*
 * Tests the client page, which depends on the other resource services: the identity and API
 * resources must exist before the page opens so its chip lists can offer them. Clients are created
 * through IClientAppService or the create dialog. Edits run across the dialog's many tabs, and the
 * single stored client is read back to compare every list and field. The tests also cover paging,
 * deleting with confirmation, the permissions dialog's grants in PermissionGrantStore, and the add
 * forms' checks for empty fields and duplicates.
 */
using Bunit;
using MudBlazor;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;
using Xunit;

namespace Security.Tests;

public class ClientTests : PageTest
{
    private IClientAppService Store => Get<IClientAppService>();

    /// <summary>
    /// Throws unless the store holds exactly one client; every test that uses it creates only spa.
    /// </summary>
    private ClientWithDetailsDto Stored() => Store.GetListAsync(new GetClientListInput()).Result.Items.Single();

    /// <summary>Identity resources openid and profile, and the API resource orders-api with scope orders.read.</summary>
    private void OpenWithResources()
    {
        // These resources are created before Open so the page loads them. orders-api is created by
        // name and then given its scope orders.read with a separate UpdateAsync call.
        foreach (var name in new[] { "openid", "profile" })
        {
            Get<IIdentityResourceAppService>().CreateAsync(new CreateIdentityResourceDto { Name = name });
        }
        var api = Get<IApiResourceAppService>().CreateAsync(new CreateApiResourceDto { Name = "orders-api" }).Result;
        Get<IApiResourceAppService>().UpdateAsync(api.Id, new UpdateApiResourceDto { Scopes = [new() { Scope = "orders.read" }] });
        Open<ClientManagement>();
    }

    /// <summary>
    /// Saves the client spa with the given allowed scopes through the service, opens the page with
    /// the resources and opens the client's edit dialog.
    /// </summary>
    private void CreateAndEdit(string[] scopes)
    {
        Store.CreateAsync(new CreateClientDto { ClientId = "spa", ClientName = "Spa", Scopes = scopes });
        OpenWithResources();
        RowMenu("spa", "Edit");
    }

    [Fact]
    public void BrowseSearchAndPage()
    {
        for (var i = 1; i <= 12; i++)
        {
            Store.CreateAsync(new CreateClientDto { ClientId = $"client-{i}", ClientName = $"Client {i}" });
        }
        Open<ClientManagement>();
        // With 12 clients the first page shows 10 rows, so the test expects a page size of 10.
        Assert.Equal(10, Rows().Count);
        Act(Page, b => b.GetAttribute("aria-label") == "Next page", b => b.Click(), "button");
        // The first word of each row's text is the client id; the second page holds the remaining
        // two clients.
        Assert.Equal(["client-11", "client-12"], Rows().Select(r => r.Split(' ', '\n')[0]));
        Search("CLIENT-1");
        // CLIENT-1 matches client-1, client-10, client-11 and client-12 when case is ignored,
        // which gives four rows.
        Assert.Equal(4, Rows().Count);
    }

    [Fact]
    public void CreateThroughTheDialog()
    {
        OpenWithResources();
        Click("CreateANewClient");
        Tab("Basic");
        Set("ClientId", "spa");
        Set("ClientName", "Spa");
        Set("Description", "Single page");
        Set("ClientUri", "https://spa");
        Set("LogoUri", "https://spa/logo");
        Check("RequireConsent", true);
        Tab("Uris");
        Set("CallbackUrl", "https://spa/cb");
        Set("LogoutUrl", "https://spa/out");
        Tab("Secrets");
        AddEachThenRemoveFirst(["Value", "Description"], ["s1", "ds1"], ["s2", "ds2"]);
        Tab("IdentityResources");
        Chip("openid");
        Chip("profile");
        // profile is closed twice and ends where it began, so of the identity resources only
        // openid is allowed.
        Chip("profile");
        Tab("ApiResources");
        // Choosing orders-api adds its scope orders.read, not the resource name, to the allowed
        // scopes asserted below.
        Chip("orders-api");
        Click("Save");
        var client = Stored();
        Assert.Equal(("spa", "Spa", "Single page", "https://spa", "https://spa/logo", true),
            (client.ClientId, client.ClientName, client.Description, client.ClientUri, client.LogoUri, client.RequireConsent));
        Assert.Equal(["https://spa/cb"], client.RedirectUris.Select(x => x.RedirectUri));
        Assert.Equal(["https://spa/out"], client.PostLogoutRedirectUris.Select(x => x.PostLogoutRedirectUri));
        Assert.Equal(["SharedSecret s2 ds2"], client.ClientSecrets.Select(x => $"{x.Type} {x.Value} {x.Description}"));
        Assert.Equal(["openid", "orders.read"], client.AllowedScopes.Select(x => x.Scope));
        Assert.Contains("SavedSuccessfully", Shown(Severity.Success));
        Assert.Contains(Rows(), r => r.Contains("spa"));
        // A successful save is expected to close the dialog.
        Assert.Empty(Dialogs.FindAll(".mud-dialog"));
    }

    [Fact]
    public void Edit()
    {
        // The client starts with profile and orders.read allowed; the chips below remove both of
        // them and add openid.
        CreateAndEdit(["profile", "orders.read"]);
        Set("ClientName", "Spa 2");
        Set("Description", "Edited");
        Check("Enabled", false);
        Check("AllowOfflineAccess", true);
        Set("FrontChannelLogoutUri", "https://spa/front");
        // Each of these tabs takes one field: two values are added and the first is removed,
        // leaving the second as asserted below.
        foreach (var (tab, label, values) in new[]
        {
            ("Callback", "Uri", new[] { "https://cb1", "https://cb2" }),
            ("Signout", "Uri", ["https://out1", "https://out2"]),
            ("CORS", "Uri", ["https://o1", "https://o2"]),
            ("IdentityProviderRestrictions", "Restrictions", ["google", "github"]),
        })
        {
            Tab(tab);
            AddEachThenRemoveFirst([label], [values[0]], [values[1]]);
        }
        Tab("GrantTypes");
        // password is added from the select, then a custom type named token-exchange, and
        // password's row is removed, so only token-exchange is saved.
        Select("GrantType", "password");
        Click("AddNew");
        Select("GrantType", "custom");
        Set("CustomGrantType", "token-exchange");
        Click("AddNew");
        RemoveRow("password");
        Tab("Secrets");
        Set("Value", "s1");
        Set("Description", "ds1");
        Click("AddNew");
        Tab("Claims");
        Set("Type", "role");
        Set("Value", "admin");
        Click("AddNew");
        Tab("Properties");
        Set("Key", "k1");
        Set("Value", "v1");
        Click("AddNew");
        Tab("IdentityResources");
        Chip("profile");
        Chip("openid");
        Tab("ApiResources");
        Chip("orders-api");
        Tab("Tokens");
        // The lifetime is typed as text and is expected back as the number 600.
        Set("AccessTokenLifetime", "600");
        Set("PairWiseSubjectSalt", "salt");
        Click("Save");
        var client = Stored();
        Assert.Equal(("Spa 2", "Edited", false, true, "https://spa/front", 600, "salt"),
            (client.ClientName, client.Description, client.Enabled, client.AllowOfflineAccess, client.FrontChannelLogoutUri, client.AccessTokenLifetime, client.PairWiseSubjectSalt));
        Assert.Equal(["https://cb2"], client.RedirectUris.Select(x => x.RedirectUri));
        Assert.Equal(["https://out2"], client.PostLogoutRedirectUris.Select(x => x.PostLogoutRedirectUri));
        Assert.Equal(["https://o2"], client.AllowedCorsOrigins.Select(x => x.Origin));
        Assert.Equal(["github"], client.IdentityProviderRestrictions.Select(x => x.Provider));
        Assert.Equal(["token-exchange"], client.AllowedGrantTypes.Select(x => x.GrantType));
        // Only the value and description are compared here, unlike the create test, which also
        // checks the type.
        Assert.Equal(["s1 ds1"], client.ClientSecrets.Select(x => $"{x.Value} {x.Description}"));
        Assert.Equal(["role=admin"], client.Claims.Select(x => $"{x.Type}={x.Value}"));
        Assert.Equal(["k1=v1"], client.Properties.Select(x => $"{x.Key}={x.Value}"));
        Assert.Equal(["openid"], client.AllowedScopes.Select(x => x.Scope));
        Assert.Contains(Rows(), r => r.Contains("Spa 2"));
    }

    [Fact]
    public void DeleteAfterConfirming()
    {
        Store.CreateAsync(new CreateClientDto { ClientId = "spa", ClientName = "Spa" });
        Open<ClientManagement>();
        DeleteAnsweringNoThenYes("spa");
        Assert.Empty(Store.GetListAsync(new GetClientListInput()).Result.Items);
    }

    [Fact]
    public void PermissionsItemStoresGrantsForTheClient()
    {
        Store.CreateAsync(new CreateClientDto { ClientId = "spa", ClientName = "Spa" });
        Open<ClientManagement>();
        RowMenu("spa", "Permissions");
        // The dialog's title carries the client name.
        Assert.Contains("Permissions - Spa", Dialogs.Markup);
        Check("IdentityServer.ApiScope", true);
        Click("Save");
        // The grant is read back under provider name C with the key Spa, which is the client name
        // rather than its id spa.
        Assert.True(Get<PermissionGrantStore>().IsGranted("IdentityServer.ApiScope", "C", "Spa"));
        RowMenu("spa", "Permissions");
        // Reopening the dialog must show that one permission checked, so the dialog reads the
        // stored grants back.
        Assert.Equal(["IdentityServer.ApiScope"], Dialogs.FindAll(".mud-checkbox").Where(c => c.QuerySelector("input")!.HasAttribute("checked")).Select(c => c.TextContent.Trim()));
    }

    [Fact]
    public void AddFormsWarnOnEmptyFieldsAndSkipDuplicates()
    {
        Store.CreateAsync(new CreateClientDto { ClientId = "spa", ClientName = "Spa" });
        Open<ClientManagement>();
        Click("CreateANewClient");
        Tab("Secrets");
        // In the create dialog the secret is added and then dropped by Cancel, so it does not
        // count toward the single secret asserted at the end.
        AssertAddWarnsThenSkipsDuplicate(("Value", "s0"), ("Description", "d0"));
        Click("Cancel");
        Assert.Empty(Dialogs.FindAll(".mud-dialog"));
        RowMenu("spa", "Edit");
        Tab("Secrets");
        AssertAddWarnsThenSkipsDuplicate(("Value", "s1"), ("Description", "d1"));
        Tab("Claims");
        AssertAddWarnsThenSkipsDuplicate(("Value", "admin"), ("Type", "role"));
        Tab("Properties");
        AssertAddWarnsThenSkipsDuplicate(("Key", "k1"), ("Value", "v1"));
        Tab("IdentityProviderRestrictions");
        // Restrictions has one field, so only the empty-field warning and the duplicate check run.
        AssertAddWarnsThenSkipsDuplicate(("Restrictions", "google"));
        Click("Save");
        var client = Stored();
        // One of each confirms that neither the warned adds nor the repeated ones were saved.
        Assert.Equal((1, 1, 1, 1), (client.ClientSecrets.Count, client.Claims.Count, client.Properties.Count, client.IdentityProviderRestrictions.Count));
    }

    [Fact]
    public void GrantTypeAddSkipsBlankCustomAndDuplicates()
    {
        CreateAndEdit([]);
        Tab("GrantTypes");
        Select("GrantType", "custom");
        // custom with an empty custom name adds no row.
        Click("AddNew");
        Assert.Empty(DialogRows());
        Select("GrantType", "password");
        Click("AddNew");
        // The second AddNew of password is skipped as a duplicate.
        Click("AddNew");
        Click("Save");
        Assert.Equal(["password"], Stored().AllowedGrantTypes.Select(x => x.GrantType));
    }
}
