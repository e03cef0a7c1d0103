/*
 * Exposes a certificate's host together with its hash and public key, each given as bytes and as a
 * string.
 */
namespace MileTro
{
    public interface ICertificate
    {
        string Host { get; }
        byte[] Hash { get; }
        string HashString { get; }
        byte[] PublicKey { get; }
        string PublicKeyString { get; }
    }
}
