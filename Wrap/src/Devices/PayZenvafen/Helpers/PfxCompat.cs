using System.Security.Cryptography.X509Certificates;

namespace Wrap.Devices.PayZenvafen.Helpers;

/// <summary>
/// Loads a PFX as the mobile platforms need it: the leaf with its key apart from the rest of the chain.
/// </summary>
internal static class PfxCompat
{
    internal static (X509Certificate2 cert, X509Certificate2Collection chain) LoadLegacyPfx(string name, byte[] pfxBytes, string password)
    {
        var all = X509CertificateLoader.LoadPkcs12Collection(pfxBytes, password, X509KeyStorageFlags.Exportable);
        var leaf = all.Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey)
                   ?? throw new Tools.MessageException($"Certificate '{name}' has no private key.");
        var chain = new X509Certificate2Collection();
        foreach (var cert in all)
        {
            if (!ReferenceEquals(cert, leaf))
                chain.Add(cert);
        }
        return (leaf, chain);
    }
}
