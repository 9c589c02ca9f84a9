using System;

namespace KeyLibrary {
  /// <summary>
  /// An activation code "AC1.payload.signature" (see SignedText). Payload fields: the activation id,
  /// the email it was issued to, its own expiry (UTC date, empty for never) and the activated license
  /// key. Throws BadCodeException unless the text is in that format and signed by the maker, so plain
  /// license-key text is refused too.
  /// </summary>
  public class ActivationCode {
    public ActivationCode(string rawCode) {
      string reason = SignedText.Check(rawCode, "AC1", 4, out string[] fields);
      if (reason != null) {
        throw new BadCodeException(reason);
      }
      try {
        Expiration = SignedText.ParseDate(fields[2]);
        LicenseKey = new LicenseKey(fields[3]);
      } catch (Exception x) when (x is FormatException || x is BadKeyException) {
        throw new BadCodeException("format");
      }
      RawCode = rawCode;
      Id = fields[0];
      Email = fields[1];
    }

    public string RawCode { get; }
    public LicenseKey LicenseKey { get; }
    public string Id { get; }
    public string Email { get; }
    /// <summary>The code's own validity, apart from its key's; null for never.</summary>
    public DateTime? Expiration { get; }
  }

  public class BadCodeException : Exception {
    public BadCodeException(string reason)
      : base(reason == "signature" ? "The activation code does not carry the maker's signature." : "The text is not an activation code.") {
      Reason = reason;
    }

    /// <summary>"format" or "signature".</summary>
    public string Reason { get; }
  }
}
