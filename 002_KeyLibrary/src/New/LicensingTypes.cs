using System;
using System.Threading;
using System.Threading.Tasks;

namespace KeyLibrary.New
{
    /// <summary>
    /// The screens of LicensingVM. EnterAKey comes first, as it is the screen shown before Init.
    /// </summary>
    public enum LicensingScreens
    {
        EnterAKey,
        ViewCurrentLicense,
        AutoRenewing,
        AutoRenewalFailed,
        EnterNameAndEmail,
        Activating,
        AutomaticActivationFailed,
        EnterACode,
        ValidateActivatedEmail,
        PleaseContactBelrovel,
    }

    public class ProductInfo
    {
        public Products Product { get; init; }
        public string ProductDisplayName { get; init; }
    }

    /// <summary>
    /// What LicensingVM needs from its host. Both posts throw OperationCanceledException when the
    /// token is cancelled and return every other failure in their result, never throwing.
    /// </summary>
    public interface ILicensingDependencies
    {
        DateTime NowUtc { get; }
        LicenseFileReadResult ReadLicenseFile();
        LicenseFileWriteResult WriteLicenseFile(string base64Contents);
        string ReadClipboard();
        void WriteClipboard(string text);
        void OpenUrl(string url);
        Task<WasKeyRenewedResult> PostToWasKeyRenewed(string rawKey, CancellationToken token);
        Task<ActivationKeysResult> PostToActivationKeys(string name, string email, string rawKey, CancellationToken token);
    }

    public class WasKeyRenewedResult
    {
        /// <summary>Null when the key was not renewed.</summary>
        public string NewLicenseKey { get; init; }
        /// <summary>Set when the request got no answer.</summary>
        public Exception RequestError { get; init; }
        public int ReturnCode { get; init; }
    }

    public class ActivationKeysResult
    {
        public string ActivatedLicenseKey { get; init; }
        public string ActivationId { get; init; }
        /// <summary>Set when the request got no answer.</summary>
        public Exception RequestError { get; init; }
        /// <summary>200 success, 400 name or email refused, 403 deactivated key, 404 unknown key.</summary>
        public int ReturnCode { get; init; }
        public string APIErrorMessage { get; init; }
    }
}
