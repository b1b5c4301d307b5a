/*
 * Turns a base64-encoded PFX client certificate into certificate objects, either as an
 * X509CertificateCollection or as a list of X509Certificate2. On Android, iOS and Mac Catalyst
 * both methods load it through PfxCompat.LoadLegacyPfx and add the returned certificate followed
 * by its chain. Elsewhere the bytes go straight to the X509Certificate2 constructor, and only that
 * one certificate is returned.
 */
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using Tools;

namespace Wrap.Devices.PayZenvafen.Helpers;

internal static class CertUtil
{
    /// <summary>
    /// Load existing X.509 certificate collection
    /// </summary>
    /// <exception cref="MessageException"></exception>
    internal static X509CertificateCollection GetCertificate(string certKeyName, string certBase64, string? certPassword = null)
    {
        // A null or empty string stops here with a MessageException before any decoding, while
        // text that is not valid base64 fails later in Convert.FromBase64String.
        if (string.IsNullOrEmpty(certBase64))
        {
            throw new MessageException("Client certificate not set. Go to settup.");
        }
        
        X509CertificateCollection certificateCollection;
        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() || OperatingSystem.IsMacCatalyst())
        {
            byte[] certificateBytes = Convert.FromBase64String(certBase64);
            // A missing password is passed on as an empty string.
            var (cert, chain) = PfxCompat.LoadLegacyPfx(certKeyName, certificateBytes, certPassword ?? string.Empty);
            certificateCollection = new X509CertificateCollection {cert};
            certificateCollection.AddRange(chain);
        }
        else
        {
            // Keys go to the user key store, can be exported and are kept on disk rather than
            // removed when the object is released.
            X509KeyStorageFlags keysetFlags = X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;
            certificateCollection = new X509CertificateCollection {new X509Certificate2(Convert.FromBase64String(certBase64), certPassword ?? string.Empty, keysetFlags)};
        }

        return certificateCollection;
    }

    internal static List<X509Certificate2> GetCertificateAsList(string certKeyName, string? certBase64, string certPassword)
    {
        if (string.IsNullOrEmpty(certBase64))
        {
            throw new MessageException("Client certificate not set. Go to settup.");
        }

        List<X509Certificate2> certificateCollection;
        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() || OperatingSystem.IsMacCatalyst())
        {
            byte[] certificateBytes = Convert.FromBase64String(certBase64);
            var (cert, chain) = PfxCompat.LoadLegacyPfx(certKeyName, certificateBytes, certPassword ?? string.Empty);
            certificateCollection = new List<X509Certificate2>() { cert };
            // Each chain entry is cast to X509Certificate2 so it fits the list.
            certificateCollection.AddRange(chain.Cast<X509Certificate2>());
        }
        else
        {
            X509KeyStorageFlags keysetFlags = X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;
            certificateCollection = [new X509Certificate2(Convert.FromBase64String(certBase64), certPassword ?? string.Empty, keysetFlags)];
        }

        return certificateCollection;
    }
}
