/*
 * Platform contract for sign-in with Apple: check IsAvailable, query the credential state for a
 * user id, or start sign-in and receive an AppleAccount.
 */
using System.Threading.Tasks;
using MileTro.Models;

namespace MileTro
{
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }

        Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);

        Task<AppleAccount> SignInAsync();
    }

}
