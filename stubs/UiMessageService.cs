// Stand-in for the message service of the package behind Volo.Abp.AspNetCore.Components.Messages,
// which no registry here serves: only the calls the pages make, shown with MudBlazor (Warn and
// Success as snackbars, Confirm as a message box that answers true only for yes).
using System.Threading.Tasks;
using MudBlazor;

namespace Volo.Abp.AspNetCore.Components.Messages
{
    public interface IUiMessageService
    {
        Task Warn(string message);
        Task Success(string message);
        Task<bool> Confirm(string message, string title);
    }

    public class MudUiMessageService(ISnackbar snackbar, IDialogService dialogService) : IUiMessageService
    {
        public Task Warn(string message)
        {
            snackbar.Add(message, Severity.Warning);
            return Task.CompletedTask;
        }

        public Task Success(string message)
        {
            snackbar.Add(message, Severity.Success);
            return Task.CompletedTask;
        }

        public async Task<bool> Confirm(string message, string title) =>
            await dialogService.ShowMessageBoxAsync(title, message, "Yes", "No") == true;
    }
}
