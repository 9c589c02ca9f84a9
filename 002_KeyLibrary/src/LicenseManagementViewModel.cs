/*
 * Runs a license dialog as a screen-driven state machine. Init reads the stored license through
 * the injected reader and then either opens a key entry screen, opens name-and-email entry for
 * activation, or only fills the Display* properties. User actions arrive as ICommands, and Submit
 * dispatches on the current Screen to one of three paths: key parsing, activation-code checks, or
 * asynchronous server activation through WebActivator. Accepted keys are written back as Base64
 * UTF-8 "key,id" and shown through the Display* properties. Screen, PreviousScreen, LicenseKey and
 * ActivationCode carry state from one step to the next, and every bindable setter raises
 * PropertyChanged only when its value actually changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace KeyLibrary {
  public class LicenseManagementViewModel : INotifyPropertyChanged {
    /// <summary>
    /// The constructor always replaces this default, because a null version argument throws before
    /// assignment.
    /// </summary>
    private string appVersion = "?";

    #region Constructors

    /// <summary>
    /// Every delegate except log is required, and a null throws ArgumentNullException. A null
    /// appBuildDate turns off the maintenance-expiry checks. now is captured once, so every expiry
    /// comparison made by this instance uses the same moment.
    /// </summary>
    public LicenseManagementViewModel(
      Products product,
      string productDisplayName,
      DateTime now,
      DateTime? appBuildDate,
      WebActivator webActivator,
      Func<LicenseFileReadResult> readLicenseFile,
      Func<string, LicenseFileWriteResult> writeLicenseFile,
      Func<string> readClipboard,
      Action<string> writeClipboard,
      Action<string> openUrl,
      Action<LogRequest> log,
      string version
    ) {
      if (productDisplayName == null) {
        throw new ArgumentNullException("productDisplayName");
      }
      if (webActivator == null) {
        throw new ArgumentNullException("webActivator");
      }
      if (readLicenseFile == null) {
        throw new ArgumentNullException("readLicenseFile");
      }
      if (writeLicenseFile == null) {
        throw new ArgumentNullException("writeLicenseFile");
      }
      if (readClipboard == null) {
        throw new ArgumentNullException("readClipboard");
      }
      if (writeClipboard == null) {
        throw new ArgumentNullException("writeClipboard");
      }
      if (openUrl == null) {
        throw new ArgumentNullException("openUrl");
      }
      if (version == null) {
        throw new ArgumentNullException("version");
      }
      this.product = product;
      this.productDisplayName = productDisplayName;
      this.now = now;
      this.appBuildDate = appBuildDate;
      this.webActivator = webActivator;
      this.readLicenseFile = readLicenseFile;
      this.writeLicenseFile = writeLicenseFile;
      this.readClipboard = readClipboard;
      this.writeClipboard = writeClipboard;
      this.openUrl = openUrl;
      // A no-op lambda replaces a null logger, so the many log calls below need no null check.
      this.log = log ?? (req => { });
      this.appVersion = version;
      // The backing fields start as null, so these assignments change the values, raise
      // notifications and clear ErrorMessage. They also guarantee that the Trim calls in the
      // submit paths see a string rather than null.
      this.SubmittedKeyOrCode = "";
      this.SubmittedName = "";
      this.SubmittedEmail = "";
      this.SubmittedActivationCode = "";
      this.ShowLicenseInfoCommand = new DelegateCommand(p => { showLicenseInfo(); });
      this.EnterNewKeyCommand = new DelegateCommand(p => { enterNewKey(); });
      // Only SubmitCommand and GoToActivationCodeEntryCommand are built with a can-execute
      // predicate and the view model itself. The other commands are given just an action.
      this.SubmitCommand = new DelegateCommand(async p => await submit(), p => canSubmit(), this);
      this.BeginWebActivationCommand = new DelegateCommand(p => { beginWebActivation(); });
      this.BackCommand = new DelegateCommand(p => { goBack(); });
      this.ExitCommand = new DelegateCommand(p => { exit(); });
      // The parameter is cast with as, so a non-string parameter becomes null and launchBrowser
      // then ignores it.
      this.OpenBrowserCommand = new DelegateCommand(p => { launchBrowser(p as String); });
      this.CopyTextCommand = new DelegateCommand(p => { copyText(p as String); });
      this.GoToActivationCodeEntryCommand = new DelegateCommand(p => { goToActivationCodeEntry(); }, p => canGoToActivationCodeEntry(), this);
    }

    #endregion Constructors

    #region Commands
    
    public ICommand ShowLicenseInfoCommand { get; }
    public ICommand EnterNewKeyCommand { get; }
    public ICommand SubmitCommand { get; }
    public ICommand BeginWebActivationCommand { get; }
    public ICommand BackCommand { get; }
    public ICommand ExitCommand { get; }
    public ICommand OpenBrowserCommand { get; }
    public ICommand CopyTextCommand { get; }
    public ICommand GoToActivationCodeEntryCommand { get; }

    /// <summary>
    /// Changing Screen here records the screen being left in PreviousScreen.
    /// submitActivationCodeFromDedicatedScreen and goBack later read that value to decide what to
    /// do.
    /// </summary>
    private void goToActivationCodeEntry() {
      ErrorMessage = "";
      Screen = LicenseManagementScreens.EnterACode;
    }

    private bool canGoToActivationCodeEntry() {
      // Entry to the code screen is allowed from AutomaticActivationFailed in every case. From
      // EnterNameAndEmail it is allowed only when nothing came before, or when the user came back
      // from EnterACode. Example: Init moves from a null screen to EnterNameAndEmail, leaving
      // PreviousScreen null, so entry is allowed. After submitKey, PreviousScreen is EnterAKey, so
      // entry is denied.
      return Screen == LicenseManagementScreens.AutomaticActivationFailed || (Screen == LicenseManagementScreens.EnterNameAndEmail && (PreviousScreen == null || PreviousScreen == LicenseManagementScreens.EnterACode));
    }

    #endregion Commands

    #region Bindables

    private bool isVisible;
    public bool IsVisible { get { return isVisible; } set { if (isVisible != value) { isVisible = value; onPropertyChanged(nameof(IsVisible)); } } }

    private LicenseManagementScreens? screen;
    public LicenseManagementScreens? Screen {
      get {
        return screen;
      }
      set {
        if (screen != value) {
          // The old value is saved before it is replaced. Assigning the screen already shown
          // leaves PreviousScreen untouched.
          PreviousScreen = screen;
          screen = value;
          onPropertyChanged(nameof(Screen));
          // CanNavigateToActivationCodeEntry is computed from Screen and PreviousScreen and has no
          // setter, so this is its only change notification.
          onPropertyChanged(nameof(CanNavigateToActivationCodeEntry));
        }
      }
    }

    private bool canExit;
    public bool CanExit { get { return canExit; } set { if (canExit != value) { canExit = value; onPropertyChanged(nameof(CanExit)); } } }

    public bool CanNavigateToActivationCodeEntry => canGoToActivationCodeEntry();

    private string submittedKeyOrCode;
    public string SubmittedKeyOrCode {
      get { return submittedKeyOrCode; }
      set {
        // Like the other Submitted* setters, a real change also clears ErrorMessage, so editing
        // the input hides the last validation error.
        if (submittedKeyOrCode != value) {
          submittedKeyOrCode = value;
          onPropertyChanged(nameof(SubmittedKeyOrCode));
          ErrorMessage = "";
        }
      }
    }

    private string submittedActivationCode;
    public string SubmittedActivationCode {
      get { return submittedActivationCode; }
      set { if (submittedActivationCode != value) { submittedActivationCode = value; onPropertyChanged(nameof(SubmittedActivationCode)); ErrorMessage = ""; } }
    }

    private string submittedName;
    public string SubmittedName {
      get { return submittedName; }
      set { if (submittedName != value) { submittedName = value; onPropertyChanged(nameof(SubmittedName)); ErrorMessage = ""; } }
    }

    private string submittedEmail;
    public string SubmittedEmail {
      get { return submittedEmail; }
      set { if (submittedEmail != value) { submittedEmail = value; onPropertyChanged(nameof(SubmittedEmail)); ErrorMessage = ""; } }
    }

    private string enterAKeyHeader;
    public string EnterAKeyHeader { get { return enterAKeyHeader; } set { if (enterAKeyHeader != value) { enterAKeyHeader = value; onPropertyChanged(nameof(EnterAKeyHeader)); } } }
    
    private bool isEnteringANewKey;
    public bool IsEnteringANewKey { get { return isEnteringANewKey; } set { if (isEnteringANewKey != value) { isEnteringANewKey = value; onPropertyChanged(nameof(IsEnteringANewKey)); } } }

    private string reasonKeyIsRequired;
    public string ReasonKeyIsRequired { get { return reasonKeyIsRequired; } set { if (reasonKeyIsRequired != value) { reasonKeyIsRequired = value; onPropertyChanged(nameof(ReasonKeyIsRequired)); } } }

    private string reasonActivationDenied;
    public string ReasonActivationDenied { get { return reasonActivationDenied; } set { if (reasonActivationDenied != value) { reasonActivationDenied = value; onPropertyChanged(nameof(ReasonActivationDenied)); } } }

    private string errorMessage;
    public string ErrorMessage { get { return errorMessage; } set { if (errorMessage != value) { errorMessage = value; onPropertyChanged(nameof(ErrorMessage)); } } }

    private string webActivationUrl;
    public string WebActivationUrl { get { return webActivationUrl; } set { if (webActivationUrl != value) { webActivationUrl = value; onPropertyChanged(nameof(WebActivationUrl)); } } }
    
    private bool displayIsTrial;
    public bool DisplayIsTrial { get { return displayIsTrial; } set { if (displayIsTrial != value) { displayIsTrial = value; onPropertyChanged(nameof(DisplayIsTrial)); } } }

    private string displayKeyDescription;
    public string DisplayKeyDescription { get { return displayKeyDescription; } set { if (displayKeyDescription != value) { displayKeyDescription = value; onPropertyChanged(nameof(DisplayKeyDescription)); } } }

    private string displayKey;
    public string DisplayKey { get { return displayKey; } set { if (displayKey != value) { displayKey = value; onPropertyChanged(nameof(DisplayKey)); } } }

    private string displayExpirationDescription;
    public string DisplayExpirationDescription { get { return displayExpirationDescription; } set { if (displayExpirationDescription != value) { displayExpirationDescription = value; onPropertyChanged(nameof(DisplayExpirationDescription)); } } }

    private string displayExpiration;
    public string DisplayExpiration { get { return displayExpiration; } set { if (displayExpiration != value) { displayExpiration = value; onPropertyChanged(nameof(DisplayExpiration)); } } }

    private string displayOwnerDescription;
    public string DisplayOwnerDescription { get { return displayOwnerDescription; } set { if (displayOwnerDescription != value) { displayOwnerDescription = value; onPropertyChanged(nameof(DisplayOwnerDescription)); } } }

    private string displayOwner;
    public string DisplayOwner { get { return displayOwner; } set { if (displayOwner != value) { displayOwner = value; onPropertyChanged(nameof(DisplayOwner)); } } }

    public string AppVersion { get { return appVersion; } set { if (appVersion != value) { appVersion = value; onPropertyChanged(nameof(AppVersion)); } } }

    #endregion Bindables

    #region Init and Public Helpers

    private readonly Products product;
    private readonly String productDisplayName;
    private readonly String productDisplayVersion;
    /// <summary>
    /// This is a single snapshot used for every trial, subscription and activation-code expiry
    /// check.
    /// </summary>
    private readonly DateTime now;
    private readonly DateTime? appBuildDate;
    private readonly WebActivator webActivator;
    private readonly Func<LicenseFileReadResult> readLicenseFile;
    private readonly Func<string, LicenseFileWriteResult> writeLicenseFile;
    private readonly Func<string> readClipboard;
    private readonly Action<string> writeClipboard;
    private readonly Action<string> openUrl;
    private readonly Action<LogRequest> log;
    
    /// <summary>
    /// Each get re-reads and decodes the license file, so the value reflects the last successful
    /// persistKey. It is null when the file is missing or cannot be parsed.
    /// </summary>
    public LicenseKey AcceptedLicenseKey => getStoredKey().Item1;
    public string AcceptedActivationId => getStoredKey().Item2;

    /// <summary>
    /// Init decides whether the dialog must open and on which screen. It leaves the dialog hidden
    /// when the stored key needs no further action.
    /// </summary>
    public void Init() {
      Tuple<LicenseKey, String> tuple = getStoredKey();
      LicenseKey key = tuple.Item1;
      Tuple<Boolean, String, String> response = isNewKeyRequired(key);
      if (response.Item1) {
        // The clipboard is read before switching screens, so a key copied by the user is already
        // in the input when EnterAKey appears.
        prepopulateKeyFromClipboard();
        Screen = LicenseManagementScreens.EnterAKey;
        EnterAKeyHeader = response.Item2;
        ReasonKeyIsRequired = response.Item3;
        // A reason exists only for an expired trial, an expired subscription or expired
        // maintenance. A missing key or a key for another product yields null here, so
        // IsEnteringANewKey stays false.
        IsEnteringANewKey = response.Item3 != null;
        IsVisible = true;
        return;
      }
      // Trial, already activated and zero-or-fewer-user keys need no activation, so only the
      // display fields are filled and IsVisible is not set.
      if (key.IsTrial || key.IsActivated || key.NumUsers <= 0) {
        setDisplayProperties(key, tuple.Item2 ?? "");
        return;
      }
      // This is the remaining case: a valid, unactivated multi-user key. It is kept for
      // attemptAutomaticActivation and beginWebActivation, and the user is asked for a name and
      // email.
      this.LicenseKey = key;
      Screen = LicenseManagementScreens.EnterNameAndEmail;
      IsVisible = true;
    }

    /// <summary>
    /// When submission is not allowed, a completed task is returned, so callers can await it either
    /// way.
    /// </summary>
    public Task Submit() {
      if (!canSubmit()) {
        return Task.FromResult(0);
      }
      return submit();
    }

    /// <summary>
    /// Each input screen is enabled once its required text is non-blank. The success screens and
    /// AutomaticActivationFailed are always enabled. Activating, CurrentKeyInfo, the error screens
    /// and a null Screen fall to default and are disabled.
    /// </summary>
    private bool canSubmit() {
      switch (Screen) {
        case LicenseManagementScreens.EnterAKey:
          return !String.IsNullOrWhiteSpace(SubmittedKeyOrCode);
        case LicenseManagementScreens.EnterNameAndEmail:
          return !String.IsNullOrWhiteSpace(SubmittedName) &&
                 !String.IsNullOrWhiteSpace(SubmittedEmail);
        case LicenseManagementScreens.WebActivation:
          return !String.IsNullOrWhiteSpace(SubmittedActivationCode);
        case LicenseManagementScreens.ValidateActivatedEmail:
          return !String.IsNullOrWhiteSpace(SubmittedEmail);
        case LicenseManagementScreens.AutomaticActivationFailed:
          return true;
        case LicenseManagementScreens.EnterACode:
          return !String.IsNullOrWhiteSpace(SubmittedActivationCode);
        case LicenseManagementScreens.ActivationIsSuccess:
          return true;
        case LicenseManagementScreens.TrialIsSuccess:
          return true;
        case LicenseManagementScreens.EasyLicenseIsSuccess:
          return true;
        default:
          return false;
      }
    }

    private async Task submit() {
      // The old error is cleared before dispatch. Each validation path sets it again only when it
      // fails.
      ErrorMessage = "";
      switch (Screen) {
        case LicenseManagementScreens.EnterAKey:
          submitKey();
          break;
        case LicenseManagementScreens.EnterNameAndEmail:
          await attemptAutomaticActivation();
          break;
        case LicenseManagementScreens.WebActivation:
          submitActivationCode();
          break;
        case LicenseManagementScreens.ValidateActivatedEmail:
          submitActivatedEmail();
          break;
        case LicenseManagementScreens.AutomaticActivationFailed:
          await attemptAutomaticActivation();
          break;
        case LicenseManagementScreens.EnterACode:
          submitActivationCodeFromDedicatedScreen();
          break;
        case LicenseManagementScreens.TrialIsSuccess:
        case LicenseManagementScreens.ActivationIsSuccess:
        case LicenseManagementScreens.EasyLicenseIsSuccess:
          exit();
          break;
      }
    }

    private void submitActivationCodeFromDedicatedScreen() {
      // PreviousScreen here is the screen shown before EnterACode. Coming from name-and-email
      // entry, the code is validated now and the email is confirmed on a separate screen.
      // Otherwise submitActivationCode checks the code against the SubmittedEmail that was already
      // entered.
      if (PreviousScreen == LicenseManagementScreens.EnterNameAndEmail) {
        try {
          String entered = SubmittedActivationCode.Trim();
          ActivationCode code = new ActivationCode(entered);

          Tuple<Boolean, String> isAcceptable = isActivationCodeAcceptable(code);
          if (!isAcceptable.Item1) {
            ErrorMessage = isAcceptable.Item2;
            return;
          }

          // The parsed code is kept so that submitActivatedEmail can compare its email and persist
          // it on the next submit.
          ActivationCode = code;
          Screen = LicenseManagementScreens.ValidateActivatedEmail;
        } catch (BadCodeException x) {
          log(new LogRequest($"entered key or code '{SubmittedActivationCode}' is not an activation code ({x.Reason}: {x.Message})", false));
          ErrorMessage = ReadDescription(LicenseManagementMessages.InvalidLicenseKeyOrActivationCode);
        }
      }
      else {
        submitActivationCode();
      }
    }

    private void showLicenseInfo() {
      // The Screen setter below overwrites PreviousScreen with the screen being left whenever the
      // screen actually changes. The null remains only if CurrentKeyInfo was already showing.
      PreviousScreen = null;
      Screen = LicenseManagementScreens.CurrentKeyInfo;
      // CanExit is set true only in this method.
      CanExit = true;
      IsVisible = true;
    }

    private void enterNewKey() {
      prepopulateKeyFromClipboard();
      Screen = LicenseManagementScreens.EnterAKey;
      // Unlike Init, this path always uses a fixed header and an empty reason, and it marks the
      // user as entering a new key.
      EnterAKeyHeader = "Enter New Key";
      IsEnteringANewKey = true;
      ReasonKeyIsRequired = "";
      ErrorMessage = "";
    }

    private void exit() {
      ErrorMessage = "";
      IsVisible = false;
    }

    /// <summary>
    /// The enum member is looked up as a public field of T by its name, and the text of its first
    /// DescriptionAttribute is returned. Without the attribute, the member name itself is returned,
    /// so a member DifferentProduct with no description yields "DifferentProduct".
    /// </summary>
    public static String ReadDescription<T>(T enumMember) {
      DescriptionAttribute[] attributes = (DescriptionAttribute[])typeof(T).GetField(enumMember.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
      return attributes.Length <= 0 ? enumMember.ToString() : attributes[0].Description;
    }

    #endregion Init and Public Helpers

    #region Private Behavior

    /// <summary>
    /// A failing clipboard read abandons prefill silently. Otherwise the text is tried as an
    /// activation code and then as a license key, and the first parse that succeeds sets
    /// SubmittedKeyOrCode. Any parse exception is swallowed, leaving the current input unchanged.
    /// </summary>
    private void prepopulateKeyFromClipboard() {
      String entered;
      try {
        entered = readClipboard()?.Trim();
      } catch {
        return;
      }
      try {
        ActivationCode code = new ActivationCode(entered);
        SubmittedKeyOrCode = code.RawCode.Trim();
        return;
      } catch { }
      try {
        LicenseKey key = new LicenseKey(entered);
        SubmittedKeyOrCode = key.RawKey.Trim();
      } catch { }
    }

    /// <summary>
    /// This returns the stored key and its activation id. persistKey writes Base64 of UTF-8
    /// "key,id", so "K,none" decodes and splits to key "K" with id "none". Contents that are not
    /// Base64 are retried as a bare key with an empty id. Only BadKeyException is caught around key
    /// parsing.
    /// </summary>
    private Tuple<LicenseKey, String> getStoredKey() {
      LicenseFileReadResult result = readLicenseFile();
      if (result == null || !result.WasReadSuccessful) {
        // A missing or unreadable file yields a null pair, which isNewKeyRequired treats as
        // needing a fresh key.
        return Tuple.Create((LicenseKey)null, (String)null);
      }
      String fileContents = null;
      try {
        fileContents = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(result.FileContents));
      } catch {
        log(new LogRequest($"license file contents '{result.FileContents}' could not be decoded", false));
      }
      if (fileContents != null) {
        String[] split = fileContents.Split(',');
        // The decoded text must have exactly one comma. Any extra comma in either part gives more
        // than two pieces and rejects the file.
        if (split.Length != 2) {
          log(new LogRequest($"decoded license file contents '{result.FileContents}' is not in the correct comma-delimted format", true));
          return Tuple.Create((LicenseKey)null, (String)null);
        }
        try {
          LicenseKey licenseKey = new LicenseKey(split[0]);
          return Tuple.Create(licenseKey, split[1]);
        } catch (BadKeyException x) {
          log(new LogRequest($"decoded key '{split[0]}' is not valid because ({x.Reason}: {x.Message})", true));
          return Tuple.Create((LicenseKey)null, (String)null);
        }
      }
      else {
        try {
          LicenseKey licenseKey = new LicenseKey(result.FileContents);
          return Tuple.Create(licenseKey, "");
        } catch (BadKeyException x) {
          log(new LogRequest($"undecoded license file contents '{result.FileContents}' is not a valid lk ({x.Reason}: {x.Message})", true));
          return Tuple.Create((LicenseKey)null, (String)null);
        }
      }
    }

    /// <returns>Item1: whether new key is required; Item2: header message; Item3: reason new key is required</returns>
    private Tuple<Boolean, String, String> isNewKeyRequired(LicenseKey oldKey) {
      // The checks run in order: no key, wrong product, an expired trial, an expired subscription,
      // then maintenance that ended before this build. Only the expiry cases supply a reason in
      // Item3.
      if (oldKey == null) {
        return Tuple.Create(true, "Welcome to " + productDisplayName + "!", (String)null);
      }
      if (!oldKey.Products.Contains(product)) {
        return Tuple.Create(true, "Welcome to " + productDisplayName + "!", (String)null);
      }

      if (oldKey.IsTrial) {
        // A C# lifted comparison with a null Expiration is false. A trial with no expiry therefore
        // never counts as expired, and .Value below runs only when a date exists.
        if (oldKey.Expiration < now) {
          return Tuple.Create(true, "Please Purchase " + productDisplayName + ".", "We're sorry, your trial expired on " + oldKey.Expiration.Value.ToShortDateString() + ".");
        }
      }
      else if (oldKey.IsSubscription) {
        if (oldKey.Expiration < now) {
          return Tuple.Create(true, "Please Renew " + productDisplayName + ".", "We're sorry, your subscription expired on " + oldKey.Expiration.Value.ToShortDateString() + ".");
        }
      }
      else if (oldKey.Expiration != null && appBuildDate != null && oldKey.Expiration.Value < appBuildDate.Value) {
        return Tuple.Create(true, "Please Renew " + productDisplayName + ".", ReadDescription(LicenseManagementMessages.MaintenanceExpired));
      }

      return Tuple.Create(false, (String)null, (String)null);
    }

    private void submitKey() {
      // The single input field accepts either form, so activation-code parsing is tried first and
      // license-key parsing is the fallback.
      String entered = SubmittedKeyOrCode.Trim();
      //try as an activation code
      try {
        ActivationCode code = new ActivationCode(entered);

        Tuple<Boolean, String> isAcceptable = isActivationCodeAcceptable(code);
        if (!isAcceptable.Item1) {
          ErrorMessage = isAcceptable.Item2;
          return;
        }

        ActivationCode = code;
        Screen = LicenseManagementScreens.ValidateActivatedEmail;
        return;
      } catch (BadCodeException x) {
        log(new LogRequest($"entered key or code '{SubmittedKeyOrCode}' is not an activation code ({x.Reason}: {x.Message})", false));
      }

      // The same generic message covers input that parses as neither form and a raw key that is
      // already activated.
      String errorMessage = ReadDescription(LicenseManagementMessages.InvalidLicenseKeyOrActivationCode);

      //try as a license key
      LicenseKey key;
      try {
        key = new LicenseKey(entered);
      } catch (BadKeyException x) {
        log(new LogRequest($"entered key or code '{SubmittedKeyOrCode}' is not a license key either ({x.Reason}: {x.Message})", true));
        ErrorMessage = errorMessage;
        return;
      }

      // An already activated raw key is refused here. Activated keys come in only through
      // activation codes or the server response.
      if (key.IsActivated) {
        log(new LogRequest($"entered key '{key.RawKey}' is already activated", true));
        ErrorMessage = errorMessage;
        return;
      }

      if (!key.Products.Contains(product)) {
        log(new LogRequest($"entered key '{key.RawKey}' is for {key.Products.First()}", true));
        ErrorMessage = ReadDescription(LicenseManagementMessages.DifferentProduct);
        return;
      }

      // A valid trial is accepted immediately and persisted with id "none", and the dialog is
      // hidden without a success screen. If any key is already stored, the trial must allow
      // overwriting.
      if (key.IsTrial) {
        if (key.Expiration < now) {
          log(new LogRequest($"entered key '{key.RawKey}' is for an expired trial key", true));
          ErrorMessage = ReadDescription(LicenseManagementMessages.TrialKeyExpired);
          return;
        }
        LicenseKey oldKey = getStoredKey().Item1;
        if (oldKey != null && !key.CanOverwriteKey) {
          log(new LogRequest($"entered key '{key.RawKey}' is a trial key that cannot overwrite current key {oldKey.RawKey}", true));
          ErrorMessage = ReadDescription(LicenseManagementMessages.TrialNoOverwriteExpired);
          return;
        }
        setDisplayProperties(key, "");
        persistKey(key.RawKey, "none", key.Name);
        IsVisible = false;
        return;
      }
      else if (key.IsSubscription) {
        if (key.Expiration < now) {
          log(new LogRequest($"entered key '{key.RawKey}' is an expired subscription key", true));
          ErrorMessage = ReadDescription(LicenseManagementMessages.LicenseExpired);
          return;
        }
      }
      else if (key.Expiration != null && appBuildDate != null && key.Expiration.Value < appBuildDate.Value) {
        log(new LogRequest($"entered key '{key.RawKey}' is an expired full/maintenance key", true));
        ErrorMessage = "We're sorry, the maintenance plan associated with that key expired on " + key.Expiration.Value.ToShortDateString() + " and the key will not work with this version of " + productDisplayName + ". Please purchase a subscription.";
        return;
      }
      //normal key success
      LicenseKey = key;
      // Zero users marks a key that needs no activation, so it is persisted with id "none" right
      // away. Any other count keeps the key in LicenseKey and asks for a name and email.
      if (key.NumUsers == 0) {
        //easy license key
        Screen = LicenseManagementScreens.EasyLicenseIsSuccess;
        setDisplayProperties(key, "");
        persistKey(key.RawKey, "none", key.Name);
      }
      else {
        Screen = LicenseManagementScreens.EnterNameAndEmail;
      }
    }

    /// <summary>
    /// The code's own expiry is checked first, then the product, trial and expiry rules of its
    /// embedded key. The expiry rules mirror isNewKeyRequired. Every false result in this method
    /// carries a message.
    /// </summary>
    private Tuple<Boolean, String> isActivationCodeAcceptable(ActivationCode code) {
      if (code.Expiration < now) {
        return Tuple.Create(false, "We're sorry, that Activation Code has expired. Please re-enter your License Key to activate " + productDisplayName + ".");
      }
      if (!code.LicenseKey.Products.Contains(product)) {
        return Tuple.Create(false, ReadDescription(LicenseManagementMessages.DifferentProduct));
      }
      if (code.LicenseKey.IsTrial) {
        return Tuple.Create(false, ReadDescription(LicenseManagementMessages.ActivationInvalid));
      }
      else if (code.LicenseKey.IsSubscription) {
        if (code.LicenseKey.Expiration < now) {
          return Tuple.Create(false, ReadDescription(LicenseManagementMessages.LicenseExpired));
        }
      }
      else if (code.LicenseKey.Expiration != null && appBuildDate != null && code.LicenseKey.Expiration.Value < appBuildDate.Value) {
        return Tuple.Create(false, ReadDescription(LicenseManagementMessages.LicenseExpired));
      }
      return Tuple.Create(true, (String)null);
    }

    /// <summary>
    /// This is used on the WebActivation screen and on the code screen when it was not reached from
    /// name-and-email entry. It parses, validates and matches the email, then persists the key with
    /// the code's id and shows ActivationIsSuccess.
    /// </summary>
    private void submitActivationCode() {
      ActivationCode code;
      try {
        String entered = SubmittedActivationCode.Trim();
        code = new ActivationCode(entered);
      } catch (BadCodeException x) {
        log(new LogRequest($"entered code '{SubmittedActivationCode}' is not a valid ac ({x.Reason}: {x.Message})", true));
        ErrorMessage = ReadDescription(LicenseManagementMessages.InvalidLicenseKeyOrActivationCode);
        return;
      }

      Tuple<Boolean, String> isAcceptable = isActivationCodeAcceptable(code);
      if (!isAcceptable.Item1) {
        log(new LogRequest($"entered code '{code.RawCode}' is not acceptable because '{isAcceptable.Item2}'", true));
        ErrorMessage = isAcceptable.Item2 ?? ReadDescription(LicenseManagementMessages.ActivationInvalid);
        return;
      }

      if (code.Email != SubmittedEmail) {
        log(new LogRequest($"entered code '{code.RawCode}' does not match submitted email '{SubmittedEmail}'", true));
        ErrorMessage = ReadDescription(LicenseManagementMessages.EmailDoesNotMatch);
        return;
      }

      setDisplayProperties(code.LicenseKey, code.Id);
      persistKey(code.LicenseKey.RawKey, code.Id, code.LicenseKey.Name);
      Screen = LicenseManagementScreens.ActivationIsSuccess;
    }

    private void submitActivatedEmail() {
      // ActivationCode must already hold the code set by submitKey or
      // submitActivationCodeFromDedicatedScreen before ValidateActivatedEmail is shown.
      if (ActivationCode.Email != SubmittedEmail) {
        log(new LogRequest($"entered code '{ActivationCode.RawCode}' does not match submitted email '{SubmittedEmail}'", true));
        ErrorMessage = ReadDescription(LicenseManagementMessages.EmailDoesNotMatch);
        return;
      }

      setDisplayProperties(ActivationCode.LicenseKey, ActivationCode.Id);
      persistKey(ActivationCode.LicenseKey.RawKey, ActivationCode.Id, ActivationCode.LicenseKey.Name);
      Screen = LicenseManagementScreens.ActivationIsSuccess;
    }

    /// <summary>
    /// This holds a validated code between its entry and the follow-up email confirmation.
    /// </summary>
    private ActivationCode ActivationCode { get; set; }

    /// <summary>
    /// This requires LicenseKey to have been set by Init or submitKey. Switching to Activating
    /// first disables Submit, because canSubmit returns false for it. As a side effect,
    /// PreviousScreen becomes Activating, so a 400 that returns to EnterNameAndEmail leaves the
    /// activation-code entry disabled.
    /// </summary>
    private async Task attemptAutomaticActivation() {
      Screen = LicenseManagementScreens.Activating;
      WebActivationResult result = await webActivator.Activate(LicenseKey.RawKey, SubmittedName, SubmittedEmail);
      // The one-second pause comes after the response, so the Activating screen stays up at least
      // that long on every outcome.
      await Task.Delay(1000);
      if (!result.RequestCompleted) {
        log(new LogRequest("activator could not complete request to server", true));
        Screen = LicenseManagementScreens.AutomaticActivationFailed;
      }
      else if (result.ActivatedKey != null && result.ActivationId != null) {
        LicenseKey activatedKey = null;
        try {
          activatedKey = new LicenseKey(result.ActivatedKey);
        } catch (BadKeyException x) {
          log(new LogRequest($"the key received from the server ({result.ActivatedKey}) is not valid ({x.Reason}: {x.Message})", true));
          Screen = LicenseManagementScreens.AutomaticActivationFailed;
          return;
        }
        setDisplayProperties(activatedKey, result.ActivationId);
        // The server's raw key string is persisted as received, after confirming it parses.
        persistKey(result.ActivatedKey, result.ActivationId, activatedKey.Name);
        Screen = LicenseManagementScreens.ActivationIsSuccess;
      }
      else if (result.ErrorCode == 404) { //the key does not exist
        log(new LogRequest($"received error code {result.ErrorCode} from server with message '{result.ErrorMessage}'", false));
        Screen = LicenseManagementScreens.LicenseKeyNotFound;
      }
      else if (result.ErrorCode == 403) { //key exists but has been deactivated 
        log(new LogRequest($"received error code {result.ErrorCode} from server with message '{result.ErrorMessage}'", false));
        Screen = LicenseManagementScreens.ActivationDenied;
        ReasonActivationDenied = result.ErrorMessage;
      }
      else if (result.ErrorCode == 400) { //email or name not accepted
        log(new LogRequest($"received error code {result.ErrorCode} from server with message '{result.ErrorMessage}'", false));
        Screen = LicenseManagementScreens.EnterNameAndEmail;
        // A blank server message is replaced by the built-in description. Otherwise the server's
        // own text is shown to the user.
        ErrorMessage = String.IsNullOrWhiteSpace(result.ErrorMessage) ? ReadDescription(LicenseManagementMessages.NameAndOrEmailInvalid) : result.ErrorMessage;
      }
      else {                                  //other unexpected error
        log(new LogRequest($"received unplanned error code {result.ErrorCode} from server with message '{result.ErrorMessage}'", true));
        Screen = LicenseManagementScreens.AutomaticActivationFailed;
      }
    }

    /// <summary>
    /// This is the inverse of getStoredKey: "key,id" is encoded as UTF-8 and then Base64. A failed
    /// write is only logged. DisplayOwner is still updated and the caller still moves on, while
    /// AcceptedLicenseKey keeps reading the older file.
    /// </summary>
    private void persistKey(String key, String id, String displayOwner) {
      String pair = key + ',' + id;
      String contents = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(pair));
      LicenseFileWriteResult result = writeLicenseFile(contents);
      if (!result.WasWriteSuccessful) {
        log(new LogRequest($"could not write contents '{contents}' to license file", true));
      }
      DisplayOwner = displayOwner;
    }

    private void beginWebActivation() {
      // Each value is URL-encoded, so spaces, ampersands or plus signs in a name or email cannot
      // break the query string. This needs LicenseKey to be set.
      String encodedKey = System.Net.WebUtility.UrlEncode(LicenseKey.RawKey);
      String encodedName = System.Net.WebUtility.UrlEncode(SubmittedName);
      String encodedEmail = System.Net.WebUtility.UrlEncode(SubmittedEmail);
      String url = $"https://www.belrovel.example/activation.php?licenseKey={encodedKey}&name={encodedName}&email={encodedEmail}";
      // The URL is kept in a bindable property as well as opened. Screen is changed before the
      // browser is launched.
      WebActivationUrl = url;
      Screen = LicenseManagementScreens.WebActivation;
      launchBrowser(url);
    }

    /// <summary>
    /// This is the unactivated key awaiting activation, set by Init or submitKey and read by both
    /// activation paths.
    /// </summary>
    private LicenseKey LicenseKey { get; set; }

    private LicenseManagementScreens? PreviousScreen { get; set; }

    /// <summary>
    /// Only WebActivation and EnterACode have a back action. On every other screen this does
    /// nothing.
    /// </summary>
    private void goBack() {
      switch (Screen) {
        case LicenseManagementScreens.WebActivation:
          Screen = LicenseManagementScreens.AutomaticActivationFailed;
          break;
        case LicenseManagementScreens.EnterACode:
          SubmittedActivationCode = "";
          // PreviousScreen is the screen shown before EnterACode. Returning to it makes
          // PreviousScreen EnterACode, so on EnterNameAndEmail the code-entry command remains
          // allowed.
          Screen = PreviousScreen;
          break;
      }
    }

    private void launchBrowser(String url) {
      // Command parameters that are null or not strings reach here as null and are ignored.
      if (url != null) {
        openUrl(url);
      }
    }

    private void copyText(String text) {
      if (text != null) {
        writeClipboard(text);
      }
    }

    /// <summary>
    /// Trials show the raw key with days remaining. Other keys show the activation id and either
    /// subscription or maintenance expiry, with "N/A" when no expiry exists.
    /// </summary>
    private void setDisplayProperties(LicenseKey key, String id) {
      if (key.IsTrial) {
        DisplayIsTrial = true;
        DisplayKeyDescription = "Trial Key";
        DisplayKey = key.RawKey;
        DisplayOwnerDescription = "Trial For";
        DisplayOwner = key.Name;
        DisplayExpirationDescription = "Trial Expires On";
        if (key.Expiration == null) {
          DisplayExpiration = "N/A";
        }
        else {
          // Casting a double to int truncates toward zero, so 2.9 days left displays as "2 days
          // left". An already expired trial shows only its date.
          int? daysLeft = key.Expiration < now ? null : (int?)(key.Expiration.Value - now).TotalDays ;
          String daysLeftString = daysLeft == null ? "" : $" ({daysLeft} days left)";
          DisplayExpiration = key.Expiration.Value.ToShortDateString() + daysLeftString;
        }
      }
      else {
        DisplayIsTrial = false;
        DisplayKeyDescription = "Activation Id";
        DisplayKey = id;
        DisplayOwnerDescription = "Licensed To";
        DisplayOwner = key.Name;
        DisplayExpirationDescription = key.IsSubscription ? "Subscription Expires On" : "Maintenance Expires On";
        DisplayExpiration = key.Expiration == null ? "N/A" : key.Expiration.Value.ToShortDateString();
      }
    }

    #endregion Private Behavior

    #region Notification

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The null-conditional skips raising the event when no handler is subscribed.
    /// </summary>
    private void onPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion Notification
  }
}
