// Stand-ins for the localization resource markers of the packages behind
// Volo.Abp.IdentityServer.Localization and Volo.Abp.UI.Navigation.Localization.Resource, which no
// registry here serves. They only name the resource for IStringLocalizer<T>.
namespace Volo.Abp.IdentityServer.Localization
{
    public class AbpIdentityServerResource
    {
    }
}

namespace Volo.Abp.UI.Navigation.Localization.Resource
{
    public class AbpUiNavigationResource
    {
    }
}
