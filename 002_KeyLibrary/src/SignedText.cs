using System;
using System.Buffers.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace KeyLibrary {
  /// <summary>
  /// Licence keys and activation codes are signed texts "PREFIX.payload.signature". The payload is
  /// base64url of UTF-8 fields joined by '|'; the signature is base64url of the maker's ECDSA P-256
  /// SHA-256 signature (IEEE P1363 form) over "PREFIX.payload". Only the maker's public key is held
  /// here: no private key exists in this repository, so no text made here passes the check.
  /// </summary>
  internal static class SignedText {
    private const string MakerPublicKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEH/8hx7Uem1DiesR2WqbCk3DXG2UpotfS+/Bpnj5TtTzsjMlzF944YgmjEMiVPXYs37mJWriOB5ko2ZTu1yjd9g==";

    /// <summary>
    /// Returns null and the payload fields when the text is in the format and carries the maker's
    /// signature; otherwise the reason it is refused: "format" or "signature".
    /// </summary>
    internal static string Check(string text, string prefix, int fieldCount, out string[] fields) {
      fields = null;
      string[] parts = (text ?? "").Split('.');
      if (parts.Length != 3 || parts[0] != prefix) {
        return "format";
      }
      byte[] signature;
      try {
        fields = Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1])).Split('|');
        signature = Base64Url.DecodeFromChars(parts[2]);
      } catch (FormatException) {
        return "format";
      }
      if (fields.Length != fieldCount) {
        return "format";
      }
      using (ECDsa maker = ECDsa.Create()) {
        maker.ImportSubjectPublicKeyInfo(Convert.FromBase64String(MakerPublicKey), out _);
        if (!maker.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), signature, HashAlgorithmName.SHA256)) {
          return "signature";
        }
      }
      return null;
    }

    /// <summary>An empty field means "never"; otherwise a UTC date, yyyy-MM-dd.</summary>
    internal static DateTime? ParseDate(string field) {
      if (field == "") {
        return null;
      }
      return DateTime.ParseExact(field, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }
  }
}
