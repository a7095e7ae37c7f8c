// Example host: serves the identity server pages with the stand-ins from stubs/.
using Security.Host.Components;
using Volo.Abp.IdentityServer.Blazor.MudBlazor.Pages.IdentityServer;

// Hosts the identity server Razor pages as interactive server components, with authentication,
// authorization and antiforgery middleware placed ahead of the component endpoints.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddIdentityServerPagesStandIns(builder.Configuration);

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(ClientManagement).Assembly);
app.Run();
