using System;
using System.Globalization;
using System.Linq;

namespace KeyLibrary {
  /// <summary>The products a license key can unlock.</summary>
  public enum Products {
    Da
  }

  /// <summary>
  /// A license key "LK1.payload.signature" (see SignedText). Payload fields: the products ('+'
  /// between Products names), flags (T trial, S subscription, A activated, O may overwrite a stored
  /// key), the number of users, the expiry (UTC date, empty for never) and the licensee's name.
  /// Throws BadKeyException unless the text is in that format and signed by the maker.
  /// </summary>
  public class LicenseKey {
    public LicenseKey(string rawKey) {
      string reason = SignedText.Check(rawKey, "LK1", 5, out string[] fields);
      if (reason != null) {
        throw new BadKeyException(reason);
      }
      try {
        Products = fields[0].Split('+').Select(Enum.Parse<KeyLibrary.Products>).ToArray();
        NumUsers = int.Parse(fields[2], CultureInfo.InvariantCulture);
        Expiration = SignedText.ParseDate(fields[3]);
      } catch (Exception x) when (x is FormatException || x is ArgumentException || x is OverflowException) {
        throw new BadKeyException("format");
      }
      RawKey = rawKey;
      IsTrial = fields[1].Contains('T');
      IsSubscription = fields[1].Contains('S');
      IsActivated = fields[1].Contains('A');
      CanOverwriteKey = fields[1].Contains('O');
      Name = fields[4];
    }

    public string RawKey { get; }
    public Products[] Products { get; }
    public bool IsTrial { get; }
    public bool IsSubscription { get; }
    public bool IsActivated { get; }
    /// <summary>0 or less: used without online activation.</summary>
    public int NumUsers { get; }
    /// <summary>End of the trial or subscription, or of maintenance for other keys; null for never.</summary>
    public DateTime? Expiration { get; }
    /// <summary>Whether this trial key may replace a key already stored.</summary>
    public bool CanOverwriteKey { get; }
    public string Name { get; }
  }

  public class BadKeyException : Exception {
    public BadKeyException(string reason)
      : base(reason == "signature" ? "The license key does not carry the maker's signature." : "The text is not a license key.") {
      Reason = reason;
    }

    /// <summary>"format" or "signature".</summary>
    public string Reason { get; }
  }
}
