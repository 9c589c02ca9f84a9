using System.ComponentModel;

namespace KeyLibrary {
  /// <summary>The screens of LicenseManagementViewModel.</summary>
  public enum LicenseManagementScreens {
    CurrentKeyInfo,
    EnterAKey,
    EnterNameAndEmail,
    Activating,
    AutomaticActivationFailed,
    WebActivation,
    EnterACode,
    ValidateActivatedEmail,
    LicenseKeyNotFound,
    ActivationDenied,
    ActivationIsSuccess,
    TrialIsSuccess,
    EasyLicenseIsSuccess
  }

  /// <summary>Messages shown by LicenseManagementViewModel; ReadDescription gives their text.</summary>
  public enum LicenseManagementMessages {
    [Description("We're sorry, that is not a valid license key or activation code. Please double check that you pasted the entire key into the box.")]
    InvalidLicenseKeyOrActivationCode,
    [Description("We're sorry, that license key is for a different Belrovel product. Please try another key.")]
    DifferentProduct,
    [Description("We're sorry, that trial key is expired. Please purchase a license, or contact Belrovel to request a trial extension.")]
    TrialKeyExpired,
    [Description("We're sorry, you cannot begin a new trial. Please purchase a license, or contact Belrovel to request a trial extension.")]
    TrialNoOverwriteExpired,
    [Description("We're sorry, that license has expired. Please renew it, or enter a new license key.")]
    LicenseExpired,
    [Description("We're sorry, the maintenance plan associated with your key has expired and the key will not work with this version. Please purchase a subscription.")]
    MaintenanceExpired,
    [Description("We're sorry, that activation code is invalid. Please contact Belrovel.")]
    ActivationInvalid,
    [Description("The entered email does not match the email in the activation code.")]
    EmailDoesNotMatch,
    [Description("The license could not be activated due to a problem with the entered name or email.")]
    NameAndOrEmailInvalid
  }

  /// <summary>
  /// What the host read from the license file. FileContents is null when the file is missing or
  /// unreadable; ReadError then tells which (null: the file does not exist).
  /// </summary>
  public class LicenseFileReadResult {
    public string FileContents { get; set; }
    public System.Exception ReadError { get; set; }
    public bool WasReadSuccessful => FileContents != null;
  }

  public class LicenseFileWriteResult {
    public bool WasWriteSuccessful { get; set; }
  }

  /// <summary>A line for the host's log; IsError marks unexpected cases.</summary>
  public class LogRequest {
    public LogRequest(string message, bool isError) {
      Message = message;
      IsError = isError;
    }

    public string Message { get; }
    public bool IsError { get; }
  }
}
