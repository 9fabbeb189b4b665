/*
 * Contract for logging in and out, reporting whether a user is authenticated and which menu
 * entries are enabled.
 */
using AlleTia.Tasks.Models;
using AlleTia.Tasks.ViewModels;
using System.Threading.Tasks;

namespace AlleTia.Tasks.Services
{
    public interface IAuthenticationService
    {
        Task<bool> LoginAsync(bool reportBadGateway = false);
        Task<bool> LoginAsync(LoginViewModel viewModel);
        Task LogoutAsync();
        bool IsMenuEnabled(MenuType type);
        bool IsAuthenticated { get; }
    }
}
