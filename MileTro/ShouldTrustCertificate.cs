/*
 * Callback that receives an ICertificate and returns a bool deciding whether that certificate is
 * trusted.
 */
namespace MileTro
{
    public delegate bool ShouldTrustCertificate(ICertificate certificate);
}
