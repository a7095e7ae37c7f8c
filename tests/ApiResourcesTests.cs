/*
 * Tests the API resource page end to end. Each test creates resources through the page's create
 * dialog or straight through the in-memory services, then drives the dialogs by their labels, tabs
 * and chips. It then reads what was saved back from IApiResourceAppService. Localization has no
 * texts, so buttons and messages are matched by their keys.
 */
using MudBlazor;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ApiScope.Dtos;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;
using Xunit;

namespace Security.Tests;

public class ApiResourcesTests : PageTest
{
    private IApiResourceAppService Store => Get<IApiResourceAppService>();

    /// <summary>
    /// Blocks on the in-memory list and throws unless exactly one resource has that name, so a
    /// duplicate save would fail the test here.
    /// </summary>
    private ApiResourceWithDetailsDto Stored(string name) => Store.GetAllListAsync().Result.Single(x => x.Name == name);

    /// <summary>
    /// Opens the page once, then goes through the create dialog for each name in turn, setting only
    /// the name.
    /// </summary>
    private void Create(params string[] names)
    {
        Open<ApiResourcesManagement>();
        foreach (var name in names)
        {
            Click("CreateANewResource");
            Set("Name", name);
            Click("Save");
        }
    }

    [Fact]
    public void BrowseAndSearch()
    {
        Create("orders-api", "billing-api");
        Assert.Equal(2, Rows().Count);
        // An upper-case filter against lower-case names: the test expects matching to ignore case
        // and to leave only orders-api.
        Search("ORD");
        Assert.Single(Rows(), r => r.Contains("orders-api"));
    }

    [Fact]
    public void CreateThroughTheDialog()
    {
        Open<ApiResourcesManagement>();
        Click("CreateANewResource");
        Set("Name", "orders-api");
        Set("DisplayName", "Orders API");
        Set("Description", "Orders");
        Set("AllowedAccessTokenSigningAlgorithms", "RS256");
        Check("ShowInDiscoveryDocument", true);
        Tab("Claims");
        Chip("role");
        Click("Save");
        var resource = Stored("orders-api");
        Assert.Equal(("Orders API", "Orders", "RS256", true), (resource.DisplayName, resource.Description, resource.AllowedAccessTokenSigningAlgorithms, resource.ShowInDiscoveryDocument));
        Assert.Equal(["role"], resource.UserClaims.Select(x => x.Type));
        Assert.Contains(Rows(), r => r.Contains("Orders API"));
    }

    [Fact]
    public void Edit()
    {
        foreach (var scope in new[] { "orders.read", "orders.write" })
        {
            // The scopes go into the scope service before the page opens, so the Scopes select has
            // items to pick.
            Get<IApiScopeAppService>().CreateAsync(new CreateApiScopeDto { Name = scope });
        }
        Create("orders-api");
        RowMenu("orders-api", "Edit");
        Check("Enabled", false);
        Select("Scopes", "orders.read", "orders.write");
        Tab("Claims");
        Chip("email");
        Tab("Secrets");
        // Adds s1 and s2, then removes the s1 row. No type is set, so the expected SharedSecret
        // type is the one the page fills in itself.
        AddEachThenRemoveFirst(["Value", "Description"], ["s1", "ds1"], ["s2", "ds2"]);
        Tab("Properties");
        AddEachThenRemoveFirst(["Key", "Value"], ["k1", "v1"], ["k2", "v2"]);
        Click("Save");
        var resource = Stored("orders-api");
        Assert.False(resource.Enabled);
        // Sorted, so the assertion does not depend on the order in which the selected scopes come
        // back.
        Assert.Equal(["orders.read", "orders.write"], resource.Scopes.Select(x => x.Scope).Order());
        Assert.Equal(["email"], resource.UserClaims.Select(x => x.Type));
        Assert.Equal(["SharedSecret s2 ds2"], resource.Secrets.Select(x => $"{x.Type} {x.Value} {x.Description}"));
        Assert.Equal(["k2=v2"], resource.Properties.Select(x => $"{x.Key}={x.Value}"));
    }

    [Fact]
    public void DeleteAfterConfirming()
    {
        Create("orders-api");
        DeleteAnsweringNoThenYes("orders-api");
        Assert.Empty(Store.GetAllListAsync().Result);
    }

    [Fact]
    public void SecretAndPropertyAddWarnOnEmptyFieldsAndSkipDuplicates()
    {
        Create("orders-api");
        RowMenu("orders-api", "Edit");
        Tab("Secrets");
        // Secrets take only a Value here, so the helper skips its one-field-at-a-time step and
        // checks only the empty warning and the duplicate.
        AssertAddWarnsThenSkipsDuplicate(("Value", "s1"));
        Tab("Properties");
        AssertAddWarnsThenSkipsDuplicate(("Key", "k1"), ("Value", "v1"));
        Click("Save");
        Assert.Single(Stored("orders-api").Secrets);
        Assert.Single(Stored("orders-api").Properties);
    }
}
