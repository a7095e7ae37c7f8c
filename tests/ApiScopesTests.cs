/*
 * Tests the API scope page through its list, its create and edit dialogs and its row menu. Scopes
 * are created through the page itself, and each result is read back from the in-memory
 * IApiScopeAppService. Because localization has no texts, the success message is compared by its
 * key.
 */
using MudBlazor;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ApiScope.Dtos;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;
using Xunit;

namespace Security.Tests;

public class ApiScopesTests : PageTest
{
    private IApiScopeAppService Store => Get<IApiScopeAppService>();

    private ApiScopeWithDetailsDto Stored(string name) => Store.GetAllListAsync().Result.Single(x => x.Name == name);

    private void Create(params string[] names)
    {
        Open<ApiScopesManagement>();
        foreach (var name in names)
        {
            Click("CreateANewScope");
            Set("Name", name);
            Click("Save");
        }
    }

    [Fact]
    public void BrowseAndSearch()
    {
        Create("orders", "billing");
        Assert.Equal(2, Rows().Count);
        // ORD matches orders but not billing only if the filter ignores case.
        Search("ORD");
        Assert.Single(Rows(), r => r.Contains("orders"));
    }

    [Fact]
    public void CreateThroughTheDialog()
    {
        Open<ApiScopesManagement>();
        Click("CreateANewScope");
        Set("Name", "orders");
        Set("DisplayName", "Orders");
        Set("Description", "Order API");
        Check("Required", true);
        // Enabled is unchecked so that the save is shown to keep a false flag next to the flags
        // set to true.
        Check("Enabled", false);
        Check("ShowInDiscoveryDocument", true);
        Check("Emphasize", true);
        Tab("Claims");
        Chip("email");
        Click("Save");
        var scope = Stored("orders");
        Assert.Equal(("Orders", "Order API", true, false, true, true), (scope.DisplayName, scope.Description, scope.Required, scope.Enabled, scope.ShowInDiscoveryDocument, scope.Emphasize));
        Assert.Equal(["email"], scope.UserClaims.Select(x => x.Type));
        // With no localized texts, the snackbar shows the key SavedSuccessfully itself.
        Assert.Contains("SavedSuccessfully", Shown(Severity.Success));
        Assert.Contains(Rows(), r => r.Contains("Orders"));
    }

    [Fact]
    public void Edit()
    {
        Create("orders");
        RowMenu("orders", "Edit");
        Set("DisplayName", "Orders");
        Tab("Claims");
        // email is closed twice, moving it into the chosen list and back out, so only role is
        // saved.
        Chip("email");
        Chip("role");
        Chip("email");
        Tab("Properties");
        // Adds k1 and k2, then removes the k1 row, leaving k2=v2 to be saved.
        AddEachThenRemoveFirst(["Key", "Value"], ["k1", "v1"], ["k2", "v2"]);
        Click("Save");
        var scope = Stored("orders");
        Assert.Equal("Orders", scope.DisplayName);
        Assert.Equal(["role"], scope.UserClaims.Select(x => x.Type));
        Assert.Equal(["k2=v2"], scope.Properties.Select(x => $"{x.Key}={x.Value}"));
    }

    [Fact]
    public void DeleteAfterConfirming()
    {
        Create("orders");
        DeleteAnsweringNoThenYes("orders");
        Assert.Empty(Store.GetAllListAsync().Result);
    }

    [Fact]
    public void PropertyAddWarnsOnEmptyFieldsAndSkipsDuplicates()
    {
        Create("orders");
        RowMenu("orders", "Edit");
        Tab("Properties");
        // Checks that empty and half-filled key/value pairs warn and add nothing, and that a
        // repeated pair yields one row. The save then confirms that the store holds just that one
        // property.
        AssertAddWarnsThenSkipsDuplicate(("Key", "k1"), ("Value", "v1"));
        Click("Save");
        Assert.Single(Stored("orders").Properties);
    }
}
