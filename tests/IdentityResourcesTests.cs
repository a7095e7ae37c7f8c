/*
 * Tests the identity resource page through its list, its create and edit dialogs and its row menu.
 * Resources are created through the page, and each outcome is read back from the in-memory
 * IIdentityResourceAppService. Claims are chosen by closing chips, which move a claim between the
 * chosen and the unchosen list, so closing a chip twice undoes it.
 */
using Bunit;
using MudBlazor;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;
using Xunit;

namespace Security.Tests;

public class IdentityResourcesTests : PageTest
{
    private IIdentityResourceAppService Store => Get<IIdentityResourceAppService>();

    /// <summary>
    /// Throws unless exactly one resource has that name.
    /// </summary>
    private IdentityResourceWithDetailsDto Stored(string name) => Store.GetAllListAsync().Result.Single(x => x.Name == name);

    private void Create(params string[] names)
    {
        Open<IdentityResourcesManagement>();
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
        Create("openid", "profile");
        Assert.Equal(2, Rows().Count);
        // PRO in upper case matches profile but not openid only when case is ignored.
        Search("PRO");
        Assert.Single(Rows(), r => r.Contains("profile"));
    }

    [Fact]
    public void CreateThroughTheDialog()
    {
        Open<IdentityResourcesManagement>();
        Click("CreateANewResource");
        Set("Name", "profile");
        Set("DisplayName", "Profile");
        Set("Description", "Your profile");
        Check("Enabled", true);
        Check("Required", true);
        Check("Emphasize", true);
        Check("ShowInDiscoveryDocument", true);
        Tab("Claims");
        Chip("name");
        Chip("email");
        // name is closed twice and returns to the unchosen list, leaving only email.
        Chip("name");
        Click("Save");
        var resource = Stored("profile");
        Assert.Equal(("Profile", "Your profile", true, true, true, true), (resource.DisplayName, resource.Description, resource.Enabled, resource.Required, resource.Emphasize, resource.ShowInDiscoveryDocument));
        Assert.Equal(["email"], resource.UserClaims.Select(x => x.Type));
        Assert.Contains(Rows(), r => r.Contains("Profile"));
    }

    [Fact]
    public void Edit()
    {
        Create("profile");
        RowMenu("profile", "Edit");
        // Exactly one input of the edit dialog is expected to be disabled.
        Assert.Single(Dialogs.FindAll("input[disabled]"));
        Set("DisplayName", "Profile");
        Tab("Claims");
        Chip("role");
        Tab("Properties");
        // Adds k1 and k2, then removes the k1 row, so only k2=v2 is saved.
        AddEachThenRemoveFirst(["Key", "Value"], ["k1", "v1"], ["k2", "v2"]);
        Click("Save");
        var resource = Stored("profile");
        Assert.Equal("Profile", resource.DisplayName);
        Assert.Equal(["role"], resource.UserClaims.Select(x => x.Type));
        Assert.Equal(["k2=v2"], resource.Properties.Select(x => $"{x.Key}={x.Value}"));
    }

    [Fact]
    public void DeleteAfterConfirming()
    {
        Create("profile");
        // A No keeps the row and a Yes removes it; the store must then be empty as well.
        DeleteAnsweringNoThenYes("profile");
        Assert.Empty(Store.GetAllListAsync().Result);
    }

    [Fact]
    public void PropertyAddWarnsOnEmptyFieldsAndSkipsDuplicates()
    {
        Create("profile");
        RowMenu("profile", "Edit");
        Tab("Properties");
        // Empty or half-filled pairs warn and add nothing, and a repeated pair adds only one row,
        // so saving stores one property.
        AssertAddWarnsThenSkipsDuplicate(("Key", "k1"), ("Value", "v1"));
        Click("Save");
        Assert.Single(Stored("profile").Properties);
    }
}
