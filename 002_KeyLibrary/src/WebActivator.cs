using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KeyLibrary {
  /// <summary>
  /// Posts a key, name and email (form fields licenseKey, name, email) to the activation service at
  /// ActivationUrl. The service answers 200 with the activated key and the activation id on two
  /// lines, or an error status with a message. Never throws: a request that gets no answer comes
  /// back with RequestCompleted false.
  /// </summary>
  public class WebActivator {
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    /// <summary>The address of the activation service; the host may point it elsewhere.</summary>
    public string ActivationUrl { get; set; } = "https://www.belrovel.example/activationKeys.php";

    public async Task<WebActivationResult> Activate(string rawKey, string name, string email) {
      try {
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["licenseKey"] = rawKey, ["name"] = name, ["email"] = email });
        using (HttpResponseMessage response = await client.PostAsync(ActivationUrl, form)) {
          string body = await response.Content.ReadAsStringAsync();
          var result = new WebActivationResult { RequestCompleted = true, ErrorCode = (int)response.StatusCode };
          if (!response.IsSuccessStatusCode) {
            result.ErrorMessage = body;
            return result;
          }
          string[] lines = body.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
          result.ActivatedKey = lines.Length == 2 ? lines[0] : null;
          result.ActivationId = lines.Length == 2 ? lines[1] : null;
          return result;
        }
      } catch (Exception) {
        return new WebActivationResult { RequestCompleted = false };
      }
    }
  }

  public class WebActivationResult {
    /// <summary>False when the service could not be reached or did not answer.</summary>
    public bool RequestCompleted { get; set; }
    /// <summary>Both set on success only.</summary>
    public string ActivatedKey { get; set; }
    public string ActivationId { get; set; }
    /// <summary>The HTTP status: 404 unknown key, 403 deactivated key, 400 name or email refused.</summary>
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
  }
}
