// Stand-in for the page header and toolbar of the theme package behind
// Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor, which no registry here serves: the title,
// the breadcrumbs and a button per toolbar entry.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars;

namespace Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.PageToolbars
{
    public class PageToolbar
    {
        public List<(string Text, Func<Task> Clicked, string Icon)> Buttons { get; } = new();

        public void AddButton(string text, Func<Task> clicked, string icon)
        {
            Buttons.Add((text, clicked, icon));
        }
    }
}

namespace Volo.Abp.AspNetCore.Components.Web.Theming.MudBlazor.Layout
{
    public class PageHeader : ComponentBase
    {
        [Parameter] public string Title { get; set; }
        [Parameter] public List<BreadcrumbItem> BreadcrumbItems { get; set; }
        [Parameter] public PageToolbar Toolbar { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h5);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(3, Title)));
            builder.CloseComponent();
            builder.OpenComponent<MudBreadcrumbs>(4);
            builder.AddComponentParameter(5, "Items", BreadcrumbItems);
            builder.CloseComponent();
            foreach (var button in Toolbar?.Buttons ?? new())
            {
                builder.OpenComponent<MudButton>(6);
                builder.AddComponentParameter(7, "Variant", Variant.Filled);
                builder.AddComponentParameter(8, "Color", Color.Primary);
                builder.AddComponentParameter(9, "StartIcon", button.Icon);
                builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, button.Clicked));
                builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(b => b.AddContent(12, button.Text)));
                builder.CloseComponent();
            }
        }
    }
}
