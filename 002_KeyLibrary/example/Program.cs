// The library's example: plays the host's part for both license dialogs. The license file lives in a
// temporary folder, the clipboard is a string, addresses are printed, and an HttpListener on this
// machine stands in for the license server, refusing every activation. It runs Init, submits the key
// given on the command line and prints the screen and the message each dialog shows.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using KeyLibrary;
using KeyLibrary.New;

// Without a key on the command line: a well-formed key whose signature is not the maker's.
string key = args.Length > 0 ? args[0] : "LK1.RGF8U3wxfDIwMzAtMDEtMDF8U2FtcGxlIFVzZXI.AAECAwQFBgcICQoLDA0ODxAREhMUFRYXGBkaGxwdHh8gISIjJCUmJygpKissLS4vMDEyMzQ1Njc4OTo7PD0-Pw";
string folder = Directory.CreateTempSubdirectory("keylibrary-").FullName;
var host = new Host(Path.Combine(folder, "license.txt"));

// The stand-in license server: answers every request 403.
var probe = new TcpListener(IPAddress.Loopback, 0);
probe.Start();
int port = ((IPEndPoint)probe.LocalEndpoint).Port;
probe.Stop();
var server = new HttpListener();
server.Prefixes.Add($"http://127.0.0.1:{port}/");
server.Start();
_ = Task.Run(async () => {
  while (server.IsListening) {
    HttpListenerContext context = await server.GetContextAsync();
    context.Response.StatusCode = 403;
    byte[] refusal = System.Text.Encoding.UTF8.GetBytes("This license server activates no key.");
    context.Response.OutputStream.Write(refusal);
    context.Response.Close();
  }
});
host.Activator.ActivationUrl = $"http://127.0.0.1:{port}/activationKeys";
Console.WriteLine($"license file {host.LicenseFile}, license server {host.Activator.ActivationUrl}");

var old = new LicenseManagementViewModel(Products.Da, "Da", DateTime.UtcNow, null, host.Activator,
  host.ReadLicenseFile, host.WriteLicenseFile, host.ReadClipboard, host.WriteClipboard, host.OpenUrl,
  request => Console.WriteLine($"  log: {request.Message}"), "1.0");
old.Init();
Console.WriteLine($"old dialog after Init: {old.Screen}, \"{old.EnterAKeyHeader}\"");
old.SubmittedKeyOrCode = key;
await old.Submit();
Console.WriteLine($"old dialog after Submit: {old.Screen}, \"{old.ErrorMessage}\"");

var vm = new LicensingVM(new ProductInfo { Product = Products.Da, ProductDisplayName = "Da" }, host, Serilog.Core.Logger.None,
  firstTime => Console.WriteLine("  workflow completed"));
vm.Init();
Console.WriteLine($"new dialog after Init: {vm.Screen}, \"{vm.EnterAKeyHeader}\"");
vm.KeyOrCodeEntry = key;
vm.SubmitCommand.Execute(null);
Console.WriteLine($"new dialog after Submit: {vm.Screen}, \"{vm.EnterAKeyError}\"");
Console.WriteLine($"license file written: {File.Exists(host.LicenseFile)}");
server.Stop();
Directory.Delete(folder, true);

/// <summary>The host's side of both dialogs.</summary>
class Host : ILicensingDependencies {
  private string clipboard = "";

  public Host(string licenseFile) { LicenseFile = licenseFile; }

  public string LicenseFile { get; }
  public WebActivator Activator { get; } = new WebActivator();
  public DateTime NowUtc => DateTime.UtcNow;

  public LicenseFileReadResult ReadLicenseFile() {
    try {
      return new LicenseFileReadResult { FileContents = File.ReadAllText(LicenseFile) };
    } catch (FileNotFoundException) {
      return new LicenseFileReadResult();
    } catch (Exception x) {
      return new LicenseFileReadResult { ReadError = x };
    }
  }

  public LicenseFileWriteResult WriteLicenseFile(string base64Contents) {
    File.WriteAllText(LicenseFile, base64Contents);
    return new LicenseFileWriteResult { WasWriteSuccessful = true };
  }

  public string ReadClipboard() => clipboard;
  public void WriteClipboard(string text) => clipboard = text;
  public void OpenUrl(string url) => Console.WriteLine($"  open {url}");

  public async Task<ActivationKeysResult> PostToActivationKeys(string name, string email, string rawKey, CancellationToken token) {
    WebActivationResult result = await Activator.Activate(rawKey, name, email);
    token.ThrowIfCancellationRequested();
    return new ActivationKeysResult {
      ActivatedLicenseKey = result.ActivatedKey, ActivationId = result.ActivationId, ReturnCode = result.ErrorCode,
      APIErrorMessage = result.ErrorMessage, RequestError = result.RequestCompleted ? null : new HttpRequestException("no answer from the license server")
    };
  }

  /// <summary>The license server renews no key.</summary>
  public Task<WasKeyRenewedResult> PostToWasKeyRenewed(string rawKey, CancellationToken token) {
    return Task.FromResult(new WasKeyRenewedResult { ReturnCode = 404 });
  }
}
