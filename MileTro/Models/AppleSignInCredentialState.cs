/*
 * The possible results of a credential state query: Authorized, Revoked, NotFound, Transferred or Unknown.
 */
namespace MileTro.Models
{
    public enum AppleSignInCredentialState
    {
        Authorized,
        Revoked,
        NotFound,
        Transferred,
        Unknown
    }
}
