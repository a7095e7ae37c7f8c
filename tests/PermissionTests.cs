/*
 * Checks that the IdentityServer management pages follow the current user's permissions, once for
 * each of four page types. A record named "x" is created in each service so that the table has a
 * row to act on. The page is rendered through AuthorizeRouteView with its grants unchanged, and
 * the create button must appear. Then the test denies the four child permissions in the shared
 * grant store and renders again. This checks that the create button disappears and that the row's
 * menu shows disabled Edit and Delete items. Denying the base policy last must block the whole
 * page.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.IdentityResource;
using Xunit;

namespace Security.Tests;

public class PermissionTests : PageTest
{
    /// <summary>The page as the host's router shows it, through AuthorizeRouteView.</summary>
    private static RenderFragment Routed(Type page) => b =>
    {
        b.OpenComponent<AuthorizeRouteView>(0);
        // The empty value dictionary gives the page no route parameters.
        b.AddComponentParameter(1, "RouteData", new RouteData(page, new Dictionary<string, object?>()));
        b.CloseComponent();
    };

    [Theory]
    [InlineData(typeof(ClientManagement), "IdentityServer.Client", "CreateANewClient")]
    [InlineData(typeof(IdentityResourcesManagement), "IdentityServer.IdentityResource", "CreateANewResource")]
    [InlineData(typeof(ApiResourcesManagement), "IdentityServer.ApiResource", "CreateANewResource")]
    [InlineData(typeof(ApiScopesManagement), "IdentityServer.ApiScope", "CreateANewScope")]
    public void ButtonsMenuItemsAndPageFollowThePermissions(Type page, string policy, string createButton)
    {
        // Seeding all four services means every theory case finds a row, whichever page it
        // renders.
        Get<IClientAppService>().CreateAsync(new() { ClientId = "x", ClientName = "x" });
        Get<IIdentityResourceAppService>().CreateAsync(new() { Name = "x" });
        Get<IApiResourceAppService>().CreateAsync(new() { Name = "x" });
        Get<IApiScopeAppService>().CreateAsync(new() { Name = "x" });
        var store = Get<PermissionGrantStore>();
        var user = Get<IConfiguration>()["StandIns:UserName"];
        Open(Routed(page));
        Assert.Contains(createButton, Page.Markup);
        foreach (var permission in new[] { ".Create", ".Update", ".Delete", ".ManagePermissions" })
        {
            // Passing false records a denial for the configured user name, so the page's
            // permission checks fail for these actions.
            store.Set(policy + permission, PermissionGrantStore.UserProvider, user, false);
        }
        // A new render picks up the changed grants.
        Page = Render(Routed(page));
        Assert.DoesNotContain(createButton, Page.Markup);
        // Acts on the table row whose text contains "x" by clicking that row's first button.
        Act(Page, r => r.TextContent.Contains("x"), r => r.QuerySelector("button")!.Click(), ".mud-table-body tr");
        var items = Popovers.FindAll(".mud-menu-item");
        // Sorting makes the check independent of the order of the menu items.
        Assert.Equal(["Delete", "Edit"], items.Select(i => i.TextContent.Trim()).Order());
        Assert.All(items, i => Assert.Equal("true", i.GetAttribute("aria-disabled")));
        // Denying the parent policy is checked last because it blocks the page.
        store.Set(policy, PermissionGrantStore.UserProvider, user, false);
        Assert.Contains("Not authorized", Render(Routed(page)).Markup);
    }
}
