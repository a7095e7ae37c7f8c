// Stand-in for the message service of the package behind Volo.Abp.AspNetCore.Components.Messages,
// which no registry here serves: only the calls the pages make.
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components.Messages
{
    public interface IUiMessageService
    {
        Task Warn(string message);
        Task Success(string message);
        Task<bool> Confirm(string message, string title);
    }
}
