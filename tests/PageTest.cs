using System.Security.Claims;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;

namespace Security.Tests;

/// <summary>
/// Renders a page as the host joins it: the same registration, with the popover and dialog
/// providers beside it, and drives it through its own fields and buttons.
/// </summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    protected IRenderedComponent<MudPopoverProvider> Popovers = default!;
    protected IRenderedComponent<MudDialogProvider> Dialogs = default!;
    protected IRenderedComponent<IComponent> Page = default!;

    protected PageTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
        Services.AddIdentityServerPagesStandIns(configuration);
        Services.AddScoped<AuthenticationStateProvider, SignedInUser>();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    Task IAsyncLifetime.DisposeAsync() => base.DisposeAsync().AsTask();

    protected T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    protected void Open<TPage>() where TPage : IComponent => Open(b => { b.OpenComponent<TPage>(0); b.CloseComponent(); });

    protected void Open(RenderFragment page)
    {
        Popovers = Render<MudPopoverProvider>();
        Dialogs = Render<MudDialogProvider>();
        Page = Render(page);
    }

    /// <summary>
    /// Finds the last shown element that matches again inside the renderer's dispatcher and acts on
    /// it; the dialogs keep the panels of the tabs not shown rendered.
    /// </summary>
    protected void Act<T>(IRenderedComponent<T> root, Func<IElement, bool> match, Action<IElement> action, string selector = "*")
        where T : IComponent =>
        root.InvokeAsync(() => action(root.FindAll(selector).Where(IsShown).Last(match))).GetAwaiter().GetResult();

    private static bool IsShown(IElement? element)
    {
        for (; element != null; element = element.ParentElement)
        {
            if (element.GetAttribute("role") == "tabpanel" && !element.ClassList.Contains("mud-tab-panel-active")) return false;
        }
        return true;
    }

    /// <summary>Clicks the button of that text, in the open dialog if one shows it, else on the page.</summary>
    protected void Click(string text)
    {
        Func<IElement, bool> match = b => b.TextContent.Trim() == text;
        if (Dialogs.FindAll("button").Any(match)) Act(Dialogs, match, b => b.Click(), "button");
        else Act(Page, match, b => b.Click(), "button");
    }

    protected void Tab(string text) => Act(Dialogs, t => t.TextContent.Trim() == text, t => t.Click(), ".mud-tab");

    protected void Set(string label, string value)
    {
        // A field takes its value on change, or on input when it is immediate.
        Act(Dialogs, c => c.QuerySelector("label")?.TextContent.Trim().TrimEnd('*') == label, c =>
        {
            var input = c.QuerySelector("input, textarea")!;
            try { input.Change(value); }
            catch (MissingEventHandlerException) { input.Input(value); }
        }, ".mud-input-control");
    }

    protected void Check(string label, bool value) =>
        Act(Dialogs, c => c.TextContent.Trim() == label, c => c.QuerySelector("input")!.Change(value), ".mud-checkbox");

    /// <summary>Opens the select of that label and clicks each of the items.</summary>
    protected void Select(string label, params string[] items)
    {
        Act(Dialogs, c => c.QuerySelector("label")?.TextContent.Trim() == label, c => c.MouseDown(), ".mud-input-control.mud-select");
        foreach (var item in items)
        {
            Act(Popovers, i => i.TextContent.Trim() == item, i => i.Click(), ".mud-list-item");
        }
    }

    /// <summary>Closes the chip of that text, which moves it to the other list.</summary>
    protected void Chip(string text) =>
        Act(Dialogs, c => c.TextContent.Trim() == text, c => c.QuerySelector(".mud-chip-close-button")!.Click(), ".mud-chip");

    protected void RowMenu(string rowText, string item)
    {
        Act(Page, r => r.TextContent.Contains(rowText), r => r.QuerySelector("button")!.Click(), ".mud-table-body tr");
        Act(Popovers, m => m.TextContent.Trim() == item, m => m.Click(), ".mud-menu-item");
    }

    /// <summary>Clicks the (remove) button of the dialog's table row that shows that text.</summary>
    protected void RemoveRow(string rowText) =>
        Act(Dialogs, r => r.TextContent.Contains(rowText), r => r.QuerySelector("button")!.Click(), ".mud-table-body tr");

    /// <summary>On the open tab, adds each entry with AddNew, then removes the first one's row again.</summary>
    protected void AddEachThenRemoveFirst(string[] labels, params string[][] entries)
    {
        foreach (var entry in entries)
        {
            for (var i = 0; i < labels.Length; i++) Set(labels[i], entry[i]);
            Click("AddNew");
        }
        RemoveRow(entries[0][0]);
    }

    /// <summary>Deletes from the row menu: "No" keeps the row, "Yes" removes it.</summary>
    protected void DeleteAnsweringNoThenYes(string rowText)
    {
        RowMenu(rowText, "Delete");
        Click("No");
        Assert.Single(Rows());
        RowMenu(rowText, "Delete");
        Click("Yes");
        Assert.Empty(Rows());
    }

    /// <summary>
    /// On the open tab: AddNew with empty fields warns and adds nothing, as does AddNew with any one
    /// field alone filled; the full entry is added once, and a second time is skipped.
    /// </summary>
    protected void AssertAddWarnsThenSkipsDuplicate(params (string Label, string Value)[] fields)
    {
        Get<ISnackbar>().Clear();
        Click("AddNew");
        Assert.Equal(["MissingRequiredField"], Shown(Severity.Warning));
        for (var filled = 0; filled < fields.Length && fields.Length > 1; filled++)
        {
            for (var i = 0; i < fields.Length; i++) Set(fields[i].Label, i == filled ? fields[i].Value : "");
            Click("AddNew");
        }
        Assert.Empty(DialogRows());
        for (var i = 0; i < 2; i++)
        {
            foreach (var (label, value) in fields) Set(label, value);
            Click("AddNew");
        }
        Assert.Single(DialogRows());
    }

    protected void Search(string filter)
    {
        Act(Page, i => true, i => i.Input(filter), "input[placeholder='Search']");
        Act(Page, i => true, i => i.KeyUp("Enter"), "input[placeholder='Search']");
    }

    protected List<string> DialogRows() => Dialogs.FindAll(".mud-table-body tr").Where(IsShown).Select(r => r.TextContent.Trim()).ToList();

    protected List<string> Rows() => Page.FindAll(".mud-table-body tr").Select(r => r.TextContent.Trim()).ToList();

    protected List<string> Shown(Severity severity) =>
        Get<ISnackbar>().ShownSnackbars.Where(s => s.Severity == severity).Select(s => s.Message!).ToList();

    private class SignedInUser(IConfiguration configuration) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() =>
            Task.FromResult(new AuthenticationState(new ClaimsPrincipal(
                new ClaimsIdentity([new Claim(ClaimTypes.Name, configuration["StandIns:UserName"]!)], "Test"))));
    }
}
