/*
 * Runs the licensing UI as a screen-by-screen state machine. It reads the base64 license file
 * through ILicensingDependencies, chooses the first screen, and then moves between screens as the
 * Submit and Cancel commands fire. Bindable properties raise PropertyChanged through SetField, and
 * each change of Screen or of a user entry re-raises CanExecuteChanged on the commands.
 * Auto-renewal and activation run as async void methods that post to remote services under a token
 * held in activeCTS, check the returned key, and then either rewrite the license file or route to
 * an error or entry screen. Fields such as keyToActivate and codeToValidate carry state from one
 * screen to the next, so Submit and Cancel act on whatever the previous step left there.
 */
using Serilog;
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace KeyLibrary.New
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand: every private setter goes through SetField, which
    /// raises PropertyChanged with the caller's property name, and derived properties are raised
    /// separately.
    /// </summary>
    public class LicensingVM : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly ProductInfo productInfo;
        private readonly ILicensingDependencies dependencies;
        private readonly Serilog.ILogger logger;
        /// <summary>
        /// Receives true when Init found no parsable stored key (oldKey is null) and false when an
        /// earlier key is being replaced; it is invoked from goToEndOfWorkflow only after the new
        /// key has been written.
        /// </summary>
        private readonly Action<bool> onWorkflowCompleted;

        /// <summary>
        /// Backing field for ActiveLicenseKey. It is set either by init, for a stored key that
        /// needs no further steps, or right after a new key has been written to the license file.
        /// </summary>
        private LicenseKey? activeLicenseKey;
        private LicensingScreens screen;
        /// <summary>
        /// Token source of the auto-renewal or activation currently awaiting a remote call, or null
        /// when none is running. CancelPendingOperations cancels it and clears it, and each running
        /// operation clears it on exit only if it still holds its own source.
        /// </summary>
        private CancellationTokenSource? activeCTS;

        private string? currentLicenseKey;
        private bool currentLicenseIsTrial;
        private string? currentLicenseExpiration;
        private string? currentLicenseRenewUrl;
        private string? currentLicenseActivationId;
        private string? currentLicenseActivatedUser;

        private string enterAKeyHeader;
        private string enterAKeyInstructions;
        private string? enterAKeyError;
        private string? keyOrCodeEntry;
        private string? nameEntry;
        private string? emailEntry;
        private string? enterNameAndEmailError;
        private string? webActivationUrl;
        private string enterACodeHeader;
        private string enterACodeInstructions;
        private string? enterACodeError;
        private string? codeEntry;
        private string? validateActivatedEmailEntry;
        private string? validateActivatedEmailError;
        private string? pleaseContactBelrovelInstructions;

        /// <summary>
        /// Set only by init, and only once the file's first field parses as a LicenseKey, even if
        /// that key is for another product or has expired. It feeds RenewLicenseUrl, the
        /// trial-overwrite rule in submitKeyOrCode and the flag passed to onWorkflowCompleted.
        /// </summary>
        private LicenseKey? oldKey;
        /// <summary>
        /// Remembered by goToAutoRenewing so that Submit on the AutoRenewalFailed screen can retry
        /// and Cancel can show the expiry date.
        /// </summary>
        private LicenseKey? keyToAutoRenew;
        /// <summary>
        /// The unactivated key awaiting activation, read by Submit and Cancel on the
        /// EnterNameAndEmail and AutomaticActivationFailed screens.
        /// </summary>
        private LicenseKey? keyToActivate;
        /// <summary>
        /// The parsed activation code whose embedded email the user must confirm; validateEmail
        /// writes its key to the file once the emails match.
        /// </summary>
        private ActivationCode? codeToValidate;
        /// <summary>
        /// Name and email that came from the license file or from the last step that stored them.
        /// goToAutoRenewing and goToEnterNameAndEmail overwrite them, and submitKeyOrCode passes
        /// them on when a newly entered key needs renewal or activation.
        /// </summary>
        private string? storedName;
        private string? storedEmail;

        public LicensingVM(
            ProductInfo productInfo,
            ILicensingDependencies dependencies,
            Serilog.ILogger logger,
            Action<bool> onWorkflowCompleted)
        {
            this.productInfo = productInfo;
            this.dependencies = dependencies;
            this.logger = logger;
            this.onWorkflowCompleted = onWorkflowCompleted;

            // All commands for the views are fired on the UI thread, hence we don't need any synchronization here.

            this.CopyTextCommand = this.Command((arg) =>
            {
                // A non-string command argument becomes an empty string, so the dependency always
                // receives a non-null string.
                dependencies.WriteClipboard(arg as string ?? "");
            });

            this.OpenUrlCommand = this.Command((arg) =>
            {
                dependencies.OpenUrl(arg as string ?? "");
            });

            // Submit is the only command built with a can-execute handler. Cancel and
            // GoToEnterACode are always enabled, and cancel ignores screens it has no case for.
            this.SubmitCommand = this.Command(canSubmit, submit);

            this.CancelCommand = this.Command(cancel);

            this.GoToEnterACodeCommand = this.Command(() =>
            {
                // Pull from Clipboard even though user invoked this, because they might have first copied the code before navigating to this screen
                this.goToEnterACode("License Activation", "Please enter the activation code you received:", error: null, pullFromClipboard: true);
            });
        }

        /// <summary>
        /// Derived from ActiveLicenseKey with no backing field of its own, so the ActiveLicenseKey
        /// setter raises its change notification.
        /// </summary>
        public bool IsActiveLicense => this.ActiveLicenseKey is not null;

        /// <summary>
        /// With no old key this yields the bare account page. Otherwise the raw key of the file's
        /// original key is appended as the id query parameter without URL encoding.
        /// </summary>
        public string RenewLicenseUrl => "https://licensing.example/my_account.php" + (this.oldKey == null ? "" : ("?id=" + this.oldKey.RawKey));

        //
        // Properties for "Current License" view
        //

        public LicenseKey? ActiveLicenseKey
        {
            get => this.activeLicenseKey;
            private set
            {
                this.SetField(ref this.activeLicenseKey, value);
                // IsActiveLicense is computed, so SetField's notification for ActiveLicenseKey
                // alone would not tell bindings that it changed.
                this.SignalDerivedPropertyChanged(nameof(IsActiveLicense));
            }
        }

        /// <summary>
        /// True from the point where an auto-renewal or activation stores its token source until
        /// that operation finishes or is cancelled.
        /// </summary>
        public bool HasPendingOperation => this.activeCTS is not null;

        /// <summary>
        /// Gets the active UI screen for the licensing workflow
        /// </summary>
        public LicensingScreens Screen
        {
            get => this.screen;
            private set
            {
                this.SetField(ref this.screen, value);
                // canSubmit switches on Screen, so every screen change must re-raise
                // CanExecuteChanged, or Submit would keep the enabled state of the previous
                // screen.
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets the license key that is currently stored
        /// </summary>
        public string? CurrentLicenseKey
        {
            get => this.currentLicenseKey;
            private set => this.SetField(ref this.currentLicenseKey, value);
        }

        /// <summary>
        /// Gets whether the current key is a trial key, or an actual license key
        /// </summary>
        public bool CurrentLicenseIsTrial
        {
            get => this.currentLicenseIsTrial;
            private set => this.SetField(ref this.currentLicenseIsTrial, value);
        }

        /// <summary>
        /// Gets the expiration date of the current license
        /// </summary>
        public string? CurrentLicenseExpiration
        {
            get => this.currentLicenseExpiration;
            private set => this.SetField(ref this.currentLicenseExpiration, value);
        }

        /// <summary>
        /// Gets the URL for renewing the current license
        /// </summary>
        public string? CurrentLicenseRenewUrl
        {
            get => this.currentLicenseRenewUrl;
            private set => this.SetField(ref this.currentLicenseRenewUrl, value);
        }

        /// <summary>
        /// Gets the activation ID for the current license
        /// </summary>
        public string? CurrentLicenseActivationId
        {
            get => this.currentLicenseActivationId;
            private set => this.SetField(ref this.currentLicenseActivationId, value);
        }

        /// <summary>
        /// Gets the email of the activated user for the current license
        /// </summary>
        public string? CurrentLicenseActivatedUser
        {
            get => this.currentLicenseActivatedUser;
            private set => this.SetField(ref this.currentLicenseActivatedUser, value);
        }

        //
        // Properties for EnterAKey View
        //

        /// <summary>
        /// Gets the header to show in the "EnterAKey" UI
        /// </summary>
        public string EnterAKeyHeader
        {
            get => this.enterAKeyHeader;
            private set => this.SetField(ref this.enterAKeyHeader, value);
        }

        /// <summary>
        /// Gets the instructions to show in the "EnterAKey" UI
        /// </summary>
        public string EnterAKeyInstructions
        {
            get => this.enterAKeyInstructions;
            private set => this.SetField(ref this.enterAKeyInstructions, value);
        }

        /// <summary>
        /// Gets an error to show in the "EnterAKey" UI
        /// </summary>
        public string? EnterAKeyError
        {
            get => this.enterAKeyError;
            private set => this.SetField(ref this.enterAKeyError, value);
        }

        /// <summary>
        /// Gets or sets the entry of a key or activation code in the "EnterAKey" UI
        /// </summary>
        public string? KeyOrCodeEntry
        {
            get => this.keyOrCodeEntry;
            set
            {
                this.SetField(ref this.keyOrCodeEntry, value);
                // On EnterAKey, canSubmit requires this entry to be non-empty, so each keystroke
                // re-evaluates whether Submit is enabled.
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets or sets the entered name of the user in thr "EnterNameAndEmail" UI
        /// </summary>
        public string? NameEntry
        {
            get => this.nameEntry;
            set
            {
                this.SetField(ref this.nameEntry, value);
                // On EnterNameAndEmail, Submit needs both the name and the email to be non-empty.
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets or sets the entered email address of the user in thr "EnterNameAndEmail" UI
        /// </summary>
        public string? EmailEntry
        {
            get => this.emailEntry;
            set
            {
                this.SetField(ref this.emailEntry, value);
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets an error message to show the user in the "EnterNameAndEmail" UI
        /// </summary>
        public string? EnterNameAndEmailError
        {
            get => this.enterNameAndEmailError;
            private set => this.SetField(ref this.enterNameAndEmailError, value);
        }

        //
        // Properties for "AutomaticActivationFailed" View
        //

        /// <summary>
        /// Gets the URL to visit in the user's web browser for manual activation
        /// </summary>
        public string? WebActivationUrl
        {
            get => this.webActivationUrl;
            private set => this.SetField(ref this.webActivationUrl, value);
        }

        //
        // Properties for "EnterACode" view
        //

        /// <summary>
        /// Gets the header to show in the "EnterACode" UI
        /// </summary>
        public string EnterACodeHeader
        {
            get => this.enterACodeHeader;
            private set => this.SetField(ref this.enterACodeHeader, value);
        }

        /// <summary>
        /// Gets the instructions to show in the "EnterACode" UI
        /// </summary>
        public string EnterACodeInstructions
        {
            get => this.enterACodeInstructions;
            private set => this.SetField(ref this.enterACodeInstructions, value);
        }

        /// <summary>
        /// Gets an error to show in the "EnterACode" UI
        /// </summary>
        public string? EnterACodeError
        {
            get => this.enterACodeError;
            private set => this.SetField(ref this.enterACodeError, value);
        }

        /// <summary>
        /// Gets or sets the entry of an activation code in the "EnterACode" UI
        /// </summary>
        public string? CodeEntry
        {
            get => this.codeEntry;
            set
            {
                this.SetField(ref this.codeEntry, value);
                // On EnterACode, Submit is enabled only while this entry is non-empty.
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets or sets the entry of an email address in the "ValidateActivatedEmail" UI
        /// </summary>
        public string? ValidateActivatedEmailEntry
        {
            get => this.validateActivatedEmailEntry;
            set
            {
                this.SetField(ref this.validateActivatedEmailEntry, value);
                // On ValidateActivatedEmail, Submit is enabled only while this entry is non-empty.
                this.updateCanExecuteCommands();
            }
        }

        /// <summary>
        /// Gets an error to show in the "ValidateActivatedEmail" UI
        /// </summary>
        public string? ValidateActivatedEmailError
        {
            get => this.validateActivatedEmailError;
            private set => this.SetField(ref this.validateActivatedEmailError, value);
        }

        //
        // Properties for "PleaseContactBelrovel" view
        //

        /// <summary>
        /// Gets the instructions to show in the "PleaseContactBelrovel" UI
        /// </summary>
        public string? PleaseContactBelrovelInstructions
        {
            get => this.pleaseContactBelrovelInstructions;
            private set => this.SetField(ref this.pleaseContactBelrovelInstructions, value);
        }

        //
        // Commands
        //

        public DelegateCommand CopyTextCommand { get; }

        public DelegateCommand OpenUrlCommand { get; }

        public DelegateCommand SubmitCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand GoToEnterACodeCommand { get; }

        //
        // Methods
        //


        /// <summary>
        /// Initializes the view model, which will show a different workflow screen to the user depending on what the state of the stored license is
        /// </summary>
        public void Init()
        {
            // Public entry point for the private init, which reads the license file and sets the
            // first screen.
            this.init();
        }

        /// <summary>
        /// Cancels any pending asynchronous operations
        /// </summary>
        public void CancelPendingOperations()
        {
            if (this.activeCTS != null)
            {
                // After cancellation the field is cleared at once, so HasPendingOperation is false
                // before the running method resumes. That method then sees that its own source no
                // longer matches activeCTS and leaves the field alone, and its
                // OperationCanceledException handler chooses the next screen.
                this.activeCTS.Cancel();
                this.activeCTS = null;
            }
        }

        /// <summary>
        /// Reads and decodes the stored license, then routes to exactly one screen: EnterAKey when
        /// the file is missing, undecodable, for the wrong product, or holds an expired trial or
        /// non-subscription key; AutoRenewing for an expired subscription; Activating for an
        /// unactivated multi-user key; and otherwise ViewCurrentLicense with the key made active.
        /// </summary>
        private void init()
        {
            var header = $"Welcome to {this.productInfo.ProductDisplayName}!";
            var instructions = "Please enter your license key (or activation code):";

            var readResult = this.dependencies.ReadLicenseFile();
            // A null FileContents covers both a missing file and a failed read. Both lead to the
            // same EnterAKey screen with clipboard prefill and no error text; they differ only in
            // what is logged.
            if (readResult.FileContents == null)
            {
                if (readResult.ReadError == null)
                {
                    this.logger.Verbose("key file does not exist");
                }
                else
                {
                    this.logger.Error(readResult.ReadError, "error reading the key file");
                }

                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }

            string decodedUTF8;
            try
            {
                // Decodes the base64 text produced by overwriteLicenseFile back into its
                // comma-separated UTF-8 form. Invalid base64 throws here and is treated like a
                // missing file.
                decodedUTF8 = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(readResult.FileContents));
            }
            catch (Exception e)
            {
                this.logger.Error(e, "key file could not be base64 decoded");
                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }

            // Fields in order are the key, then an optional activation id, then the name and the
            // email, which always comes last.
            var elements = decodedUTF8.Split(',');
            if (elements.Length == 0)
            {
                this.logger.Error("key file has no lines");
                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }

            // 1. First line is the stored license key, including possibly an expired trial
            LicenseKey storedKey;
            try
            {
                // Any parse failure, whether a BadKeyException carrying a reason or another
                // exception, sends the user to enter a new key without showing an error, and
                // oldKey stays null.
                storedKey = new LicenseKey(elements[0]);
            }
            catch (BadKeyException ex)
            {
                this.logger.Error(ex, "first line of key file is not a license key because {badKeyReason}", ex.Reason);
                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "first line of key file is not a license key");
                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }

            // Regardless of what happens next, the current file contents should be stored in the old key, in case we need to overwrite the file contents and signal that the ID can be overwritten on the remote
            this.oldKey = storedKey;

            // This check runs after oldKey is assigned, so a key for a different product still
            // counts as an existing key when the user enters a trial later.
            if (!storedKey.Products.Contains(this.productInfo.Product))
            {
                this.logger.Error("the stored license key is for the wrong product");
                this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                return;
            }

            // Read once, so every expiry comparison in the rest of init uses the same instant.
            var now = this.dependencies.NowUtc;

            string? activationId = elements.Length >= 2 ? elements[1] : null;
            // The email is the last field, so a comma written inside the name stays in the name.
            string? name = elements.Length >= 4 ? String.Join(",", elements[2..^1]) : elements.Length >= 3 ? elements[2] : null;
            // Example: the text "K,A1,Doe, Jane,j@x" splits into five elements, giving name "Doe,
            // Jane" and email "j@x". The text "K,A1,Jo" gives name "Jo" and a null email. A lone
            // "K" leaves the activation id, name and email all null.
            string? email = elements.Length >= 4 ? elements[^1] : null;

            // We can now take either of two paths:
            // A) If the key is not expired, and fully activated if activation is valid, we are all done here; the key can be used already.
            // B) If the key is expired, an auto-renew or manual renewal workflow is required.

            if (storedKey.Expiration is not null && storedKey.Expiration < now)
            {
                // Only keys that have an expiration date and are past it reach this point; a null
                // Expiration never expires.
                this.logger.Debug($"license key expired on {storedKey.Expiration}");

                // Trials cannot be renewed and must be replaced. Subscriptions get a remote
                // renewal attempt. Any other expired key must also be replaced by a new key or
                // code.
                if (storedKey.IsTrial)
                {
                    var trialExpiredHeader = $"Please Purchase {this.productInfo.ProductDisplayName}.";
                    var trialExpiredInstructions = $"We're sorry, your trial expired on {storedKey.Expiration.Value.ToShortDateString()}. Please enter your new license key (or activation code):";
                    this.goToEnterAKey(trialExpiredHeader, trialExpiredInstructions, error: null, pullFromClipboard: true);
                }
                else if (storedKey.IsSubscription)
                {
                    // The name and email from the file are passed along so that the renewed key
                    // can be activated without asking the user again.
                    this.goToAutoRenewing(storedKey, name, email);
                }
                else
                {
                    var nonTrialNonSubscriptionExpiredHeader = $"Please Purchase {this.productInfo.ProductDisplayName}.";
                    var nonTrialNonSubscriptionExpiredInstructions = $"We're sorry, your license has expired. Please enter your new license key (or activation code):";
                    this.goToEnterAKey(nonTrialNonSubscriptionExpiredHeader, nonTrialNonSubscriptionExpiredInstructions, error: null, pullFromClipboard: true);
                }

                return;
            }

            // Keys whose NumUsers is zero skip activation and are used as they are, as are trials
            // and keys that are already activated.
            if (!storedKey.IsTrial && !storedKey.IsActivated && storedKey.NumUsers > 0)
            {
                this.logger.Debug("stored key is not a trial and also not activated");
                this.goToActivating(storedKey, name, email);
                return;
            }

            // This is an active license key which is ready for use.
            this.ActiveLicenseKey = storedKey;

            // This path neither rewrites the file nor calls onWorkflowCompleted. Only
            // goToEndOfWorkflow fires the callback, and it runs only after a new key has been
            // written.
            var renewUrl = "https://licensing.example/my_account.php?id=" + storedKey.RawKey;
            // The stored email is shown as the activated user, and null values are shown as "N/A"
            // by goToViewCurrentLicense.
            this.goToViewCurrentLicense(storedKey.RawKey, storedKey.IsTrial, storedKey.Expiration?.ToString(), renewUrl, activationId, email);
        }

        /// <summary>
        /// Fills in every field of the current-license view before switching Screen, so bindings
        /// already hold the new values when the view changes. A null expiration, activation id or
        /// user is shown as "N/A".
        /// </summary>
        private void goToViewCurrentLicense(string licenseKey, bool isTrial, string? expiration, string? renewUrl, string? activationId, string? activatedUser)
        {
            this.CurrentLicenseKey = licenseKey;
            this.CurrentLicenseIsTrial = isTrial;
            this.CurrentLicenseExpiration = expiration ?? "N/A";
            this.CurrentLicenseRenewUrl = renewUrl;
            this.CurrentLicenseActivationId = activationId ?? "N/A";
            this.CurrentLicenseActivatedUser = activatedUser ?? "N/A";
            this.Screen = LicensingScreens.ViewCurrentLicense;
        }

        /// <summary>
        /// Sets header, instructions and error, optionally prefills KeyOrCodeEntry from the
        /// clipboard, and then switches Screen. When nothing usable is on the clipboard,
        /// KeyOrCodeEntry keeps whatever value it had before.
        /// </summary>
        private void goToEnterAKey(string header, string instructions, string? error, bool pullFromClipboard)
        {
            this.EnterAKeyHeader = header;
            this.EnterAKeyInstructions = instructions;
            this.EnterAKeyError = error;

            if (pullFromClipboard)
            {
                var pasteboard = this.dependencies.ReadClipboard();
                if (pasteboard is not null)
                {
                    // Surrounding whitespace is removed so that a copied code or key with a
                    // trailing newline still parses.
                    pasteboard = pasteboard.Trim();

                    var now = this.dependencies.NowUtc;

                    try
                    {
                        // Check if the clipboard contents is an activation code
                        var code = new ActivationCode(pasteboard);
                        if (code.LicenseKey.Expiration is not null && code.LicenseKey.Expiration < now)
                        {
                            // Throwing sends an expired code to the catch block below, where the
                            // same text is then tried as a license key instead.
                            throw new Exception("activation code on clipboard is expired");
                        }

                        // User copied the code to the clipboard, then navigated to this screen through the Help menu, then
                        // whats on the clipboard is most likely the code they intended to enter, assuming it's not expired.
                        this.KeyOrCodeEntry = code.RawCode;
                    }
                    catch
                    {
                        // Check if the clipboard contents are a license key - this is used by Web Ninja and other external activators to pass the license
                        try
                        {
                            var key = new LicenseKey(pasteboard);
                            // A key with no expiration, or one expiring at or after now, is
                            // prefilled. An expired key is silently ignored, as is text that
                            // parses as neither a code nor a key.
                            if (key.Expiration == null || key.Expiration >= now)
                            {
                                this.KeyOrCodeEntry = key.RawKey;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }

            // Set last, so the view appears only after its header, instructions and any prefill
            // are in place.
            this.Screen = LicensingScreens.EnterAKey;
        }

        /// <summary>
        /// Sets the AutoRenewing screen synchronously and then awaits the renewal. As async void,
        /// it returns to the caller at the first await. Only OperationCanceledException is handled
        /// here; every other outcome chooses its screen inside the local function.
        /// </summary>
        private async void goToAutoRenewing(LicenseKey expiredKey, string? storedName, string? storedEmail)
        {
            this.keyToAutoRenew = expiredKey;
            this.storedName = storedName;
            this.storedEmail = storedEmail;

            this.logger.Verbose("attempting to auto-renew license which expired on {expiration}", expiredKey.Expiration);

            this.Screen = LicensingScreens.AutoRenewing;

            // The source is disposed when the operation ends. Storing it in activeCTS first lets
            // CancelPendingOperations reach it while the remote call is awaited.
            using (var cts = new CancellationTokenSource())
            {
                this.activeCTS = cts;
                try
                {
                    await fromGoToAutoRenewingAsync(cts.Token);
                }
                catch (OperationCanceledException)
                {
                    this.logger.Verbose("the auto-renew process was canceled");

                    var header = $"Please Renew {this.productInfo.ProductDisplayName}";
                    // Expiration is never null here, because every caller passes a key that init
                    // or submitKeyOrCode has already found to be non-null and past its date.
                    var instructions = $"We're sorry, your subscription expired on {expiredKey.Expiration!.Value.ToShortDateString()}. Please re-attempt auto-renewal by restarting the application, or enter your new license key (or activation code):";
                    this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                }

                // The field is cleared only if it still refers to this operation's source. After a
                // cancel it is already null, and a newer operation's source must not be cleared.
                if (cts == this.activeCTS)
                {
                    this.activeCTS = null;
                }
            }


            // Inside this local function, storedName and storedEmail refer to the enclosing
            // method's parameters rather than to the fields of the same name.
            async Task fromGoToAutoRenewingAsync(CancellationToken token)
            {
                var wasKeyRenewedResult = await this.dependencies.PostToWasKeyRenewed(expiredKey.RawKey, token);
                // A null NewLicenseKey means no renewal. A transport error leads to
                // AutoRenewalFailed, where Submit retries and Cancel falls back to key entry; any
                // other response means the subscription was not renewed, and the user is asked for
                // a new key.
                if (wasKeyRenewedResult.NewLicenseKey == null)
                {
                    if (wasKeyRenewedResult.RequestError != null)
                    {
                        this.logger.Error(wasKeyRenewedResult.RequestError, "request to wasKeyRenewed failed");
                        this.goToAutoRenewalFailed();
                    }
                    else
                    {
                        this.logger.Debug("request to wasKeyRenewed returned error code {returnCode}", wasKeyRenewedResult.ReturnCode);
                        var header = $"Please Renew {this.productInfo.ProductDisplayName}";
                        var instructions = $"We're sorry, your subscription expired on {expiredKey.Expiration!.Value.ToShortDateString()}, and could not be auto-renewed. Please enter your new license key (or activation code):";
                        this.goToEnterAKey(header, instructions, error: null, pullFromClipboard: true);
                    }
                    return;
                }

                LicenseKey renewedLicense;
                try
                {
                    // The returned key gets the same checks as a stored key: it must parse, cover
                    // this product and not be expired. Any failure ends on the contact screen.
                    renewedLicense = new LicenseKey(wasKeyRenewedResult.NewLicenseKey);
                }
                catch (BadKeyException ex)
                {
                    this.logger.Error(ex, "key returned from wasKeyRenewed is not valid because {badKeyReason}", ex.Reason);
                    goToPleaseContactBelrovel("There was an unexpected error when attempting to auto-renew your license.");
                    return;
                }
                catch (Exception ex)
                {
                    this.logger.Error(ex, "key returned from wasKeyRenewed is not valid");
                    goToPleaseContactBelrovel("There was an unexpected error when attempting to auto-renew your license.");
                    return;
                }

                if (!renewedLicense.Products.Contains(this.productInfo.Product))
                {
                    this.logger.Error("key returned from wasKeyRenewed is not for this product");
                    goToPleaseContactBelrovel("There was an unexpected error when attempting to auto-renew your license.");
                    return;
                }

                // This is technically possible yet somewhat suspicious - might indicate someone is messing with their system clock.
                if (renewedLicense.Expiration is not null && renewedLicense.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error("key returned from wasKeyRenewed is already expired");
                    goToPleaseContactBelrovel("There was an unexpected error when attempting to auto-renew your license.");
                    return;
                }

                // Without both a name and an email, activation cannot be posted. The renewed key
                // is handed to the name-and-email screen, and that screen's Submit starts
                // goToActivating.
                if (storedName == null || storedEmail == null)
                {
                    goToEnterNameAndEmail(renewedLicense, storedName, storedEmail, error: null);
                    this.logger.Verbose("auto-renew successful, but manual activation required as either name or email is not currently stored");
                    return;
                }

                var activationKeysResult = await this.dependencies.PostToActivationKeys(storedName, storedEmail, renewedLicense.RawKey, token);
                // A success requires both a key and a non-empty activation id. A 200 response
                // missing either is therefore treated as a failure and reported in the log.
                if (activationKeysResult.ActivatedLicenseKey == null || String.IsNullOrEmpty(activationKeysResult.ActivationId))
                {
                    if (activationKeysResult.RequestError != null)
                    {
                        this.logger.Error(activationKeysResult.RequestError, "request to activationKeys failed");
                        // Transport failures show a manual web activation URL rather than an
                        // error, since the service may be unreachable from this machine.
                        this.goToAutomaticActivationFailed(renewedLicense, storedName, storedEmail);
                    }
                    else if (activationKeysResult.ReturnCode == 400)
                    {
                        this.logger.Error("activationKeys service claims that there is an error in submitted name or email: {errorMsg}", activationKeysResult.APIErrorMessage);
                        // A 400 response returns the user to editing name and email, with the
                        // service's message shown as the error.
                        this.goToEnterNameAndEmail(renewedLicense, storedName, storedEmail, $"The license could not be activated due to a problem with the entered name or email: {activationKeysResult.APIErrorMessage}");
                    }
                    else
                    {
                        if (activationKeysResult.ReturnCode == 200)
                        {
                            if (activationKeysResult.ActivatedLicenseKey == null)
                                this.logger.Error("activation of auto-renewed license returned 200 (success), but the activated license key is missing in the response");
                            else
                                this.logger.Error("activation of auto-renewed license returned 200 (success), but the activation id is missing (or empty) in the response");
                        }
                        else if (activationKeysResult.ReturnCode == 403)
                        {
                            this.logger.Error("activation of auto-renewed license denied due to killswitch");
                        }
                        else if (activationKeysResult.ReturnCode == 404)
                        {
                            this.logger.Error("activation failed because the license key is not in the remote system, even though auto-renewal just occurred");
                        }
                        else
                        {
                            this.logger.Error("after successful auto-renewal, activation failed with unknown return code {returnCode}", activationKeysResult.ReturnCode);
                        }

                        // All remaining failures end on the contact screen: 200 with incomplete
                        // data, 403, 404 or any other code. The differences appear only in the
                        // log.
                        goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your auto-renewed license.");
                    }

                    return;
                }

                LicenseKey activatedKey;
                try
                {
                    activatedKey = new LicenseKey(activationKeysResult.ActivatedLicenseKey);
                }
                catch (BadKeyException ex)
                {
                    this.logger.Error(ex, "key returned from activationKeys is not valid because {badKeyReason}", ex.Reason);
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your auto-renewed license.");
                    return;
                }
                catch (Exception ex)
                {
                    this.logger.Error(ex, "key returned from activationKeys is not valid");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your auto-renewed license.");
                    return;
                }

                if (!activatedKey.Products.Contains(this.productInfo.Product))
                {
                    this.logger.Error("key returned from activationKeys is not for this product");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your auto-renewed license.");
                    return;
                }

                // This is technically possible yet somewhat suspicious - might indicate someone is messing with their system clock.
                if (activatedKey.Expiration is not null && activatedKey.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error("key returned from activationKeys is already expired");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your auto-renewed license.");
                    return;
                }

                // The file is written before ActiveLicenseKey is set and before the
                // workflow-completed callback runs, so the stored file already holds the activated
                // key when observers react.
                this.overwriteLicenseFile(activatedKey, activationKeysResult.ActivationId, storedName, storedEmail);
                this.logger.Verbose("automatic activation succeeded after auto-renewal");
                this.ActiveLicenseKey = activatedKey;
                this.goToEndOfWorkflow(activatedKey, activationKeysResult.ActivationId, storedEmail);
            }
        }

        private void goToAutoRenewalFailed()
        {
            this.Screen = LicensingScreens.AutoRenewalFailed;
        }

        /// <summary>
        /// Besides filling the visible entries, this overwrites the storedName and storedEmail
        /// fields with the values passed in, which may be user-typed values coming from
        /// goToActivating.
        /// </summary>
        private void goToEnterNameAndEmail(LicenseKey unactivatedKey, string? storedName, string? storedEmail, string? error)
        {
            this.keyToActivate = unactivatedKey;
            this.storedName = storedName;
            this.storedEmail = storedEmail;
            this.NameEntry = storedName;
            this.EmailEntry = storedEmail;
            this.EnterNameAndEmailError = error;
            this.Screen = LicensingScreens.EnterNameAndEmail;
        }

        /// <summary>
        /// Validates the name and email locally first; failures go to the name-and-email screen
        /// with a message and no network call. Otherwise it shows Activating and awaits the post,
        /// with the same cancellation and token-source handling as goToAutoRenewing.
        /// </summary>
        private async void goToActivating(LicenseKey unactivatedKey, string? name, string? email)
        {
            if (String.IsNullOrEmpty(name))
            {
                this.goToEnterNameAndEmail(unactivatedKey, name, email, "Please enter your name.");
                return;
            }
            if (String.IsNullOrEmpty(email))
            {
                this.goToEnterNameAndEmail(unactivatedKey, name, email, "Please enter your email.");
                return;
            }
            // Only the presence of '@' is checked. For example, "jo.example" is rejected, while
            // "jo@x" passes and is left for the service to judge, which may answer 400.
            if (!email.Contains('@'))
            {
                this.goToEnterNameAndEmail(unactivatedKey, name, email, "Please enter a valid email address.");
                return;
            }

            // The success path updates the visible entries and keyToActivate but not the
            // storedName and storedEmail fields.
            this.keyToActivate = unactivatedKey;
            this.NameEntry = name;
            this.EmailEntry = email;

            this.logger.Verbose("attempting to activate license");

            this.Screen = LicensingScreens.Activating;

            using (var cts = new CancellationTokenSource())
            {
                this.activeCTS = cts;
                try
                {
                    await fromGoToActivating(cts.Token);
                }
                catch (OperationCanceledException)
                {
                    this.logger.Verbose("the activation process was canceled");
                    // Cancelling returns to name-and-email entry with the same key and values, so
                    // Submit can retry at once.
                    this.goToEnterNameAndEmail(unactivatedKey, name, email, error: null);
                }
                if (cts == this.activeCTS) this.activeCTS = null;
            }


            async Task fromGoToActivating(CancellationToken token)
            {
                // The null-forgiving operators hold because the checks at the top of
                // goToActivating have already returned for a null or empty name or email.
                var activationKeysResult = await this.dependencies.PostToActivationKeys(name!, email!, unactivatedKey.RawKey, token);
                if (activationKeysResult.ActivatedLicenseKey == null || String.IsNullOrEmpty(activationKeysResult.ActivationId))
                {
                    if (activationKeysResult.RequestError != null)
                    {
                        this.logger.Error(activationKeysResult.RequestError, "request to activationKeys failed");
                        this.goToAutomaticActivationFailed(unactivatedKey, name, email);
                    }
                    else if (activationKeysResult.ReturnCode == 400)
                    {
                        this.logger.Error("activationKeys service claims that there is an error in submitted name or email: {errorMsg}", activationKeysResult.APIErrorMessage);
                        this.goToEnterNameAndEmail(unactivatedKey, name, email, $"The license could not be activated due to a problem with the entered name or email: {activationKeysResult.APIErrorMessage}");
                    }
                    else if (activationKeysResult.ReturnCode == 200)
                    {
                        if (activationKeysResult.ActivatedLicenseKey == null)
                            this.logger.Error("activation of license returned 200 (success), but the activated license key is missing in the response");
                        else
                            this.logger.Error("activation of license returned 200 (success), but the activation id is missing (or empty) in the response");

                        goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    }
                    else if (activationKeysResult.ReturnCode == 403)
                    {
                        this.logger.Error("activation of license denied due to killswitch");
                        goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    }
                    else if (activationKeysResult.ReturnCode == 404)
                    {
                        this.logger.Error("activation failed because the license key is not in the remote system");
                        // A 404 means the service does not know this key, so the user is sent back
                        // to key entry without a clipboard prefill, because the clipboard probably
                        // still holds the rejected key.
                        this.goToEnterAKey("There was a problem activating...", "We couldn't find the license key you entered in our system. Please enter a new key (or contact Belrovel if you need assistance):", error: null, pullFromClipboard: false);
                    }
                    else
                    {
                        this.logger.Error("activation failed with unknown return code {returnCode}", activationKeysResult.ReturnCode);
                        goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    }

                    return;
                }

                LicenseKey activatedKey;
                try
                {
                    // The activated key must parse, cover this product and not be expired before
                    // it replaces the file. Any failure leads to the contact screen.
                    activatedKey = new LicenseKey(activationKeysResult.ActivatedLicenseKey);
                }
                catch (BadKeyException ex)
                {
                    this.logger.Error(ex, "key returned from activationKeys is not valid because {badKeyReason}", ex.Reason);
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    return;
                }
                catch (Exception ex)
                {
                    this.logger.Error(ex, "key returned from activationKeys is not valid");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    return;
                }

                if (!activatedKey.Products.Contains(this.productInfo.Product))
                {
                    this.logger.Error("key returned from activationKeys is not for this product");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    return;
                }

                // This is technically possible yet somewhat suspicious - might indicate someone is messing with their system clock.
                if (activatedKey.Expiration is not null && activatedKey.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error("key returned from activationKeys is already expired");
                    goToPleaseContactBelrovel("There was an unexpected problem when attempting to activate your license.");
                    return;
                }

                this.overwriteLicenseFile(activatedKey, activationKeysResult.ActivationId, name!, email!);
                this.logger.Verbose("automatic activation succeeded");
                this.ActiveLicenseKey = activatedKey;
                this.goToEndOfWorkflow(activatedKey, activationKeysResult.ActivationId, email);
            }
        }

        /// <summary>
        /// Builds the manual activation link from the key, name and email, each URL-encoded so that
        /// spaces, '&amp;' or '+' in a name cannot break the query string. Submit on this screen
        /// retries automatic activation, and Cancel returns to name and email entry.
        /// </summary>
        private void goToAutomaticActivationFailed(LicenseKey keyToActivate, string? name, string? email)
        {
            var activationKeyEncoded = WebUtility.UrlEncode(keyToActivate.RawKey); // URL encoded in case it has special characters, which all are anyway, but still for robustness
            var nameEncoded = WebUtility.UrlEncode(name); // Probably a robust URL encoding is not necessary for the patterns of characters we expect in names and emails... but... well... robustness...
            var emailEncoded = WebUtility.UrlEncode(email);
            this.WebActivationUrl = "https://www.licensing.example/activation.php?licenseKey=" + activationKeyEncoded + "&name=" + nameEncoded + "&email=" + emailEncoded;

            this.Screen = LicensingScreens.AutomaticActivationFailed;
        }

        /// <summary>
        /// Same flow as goToEnterAKey but limited to activation codes. An unexpired code on the
        /// clipboard prefills CodeEntry; anything else is ignored, and the previous CodeEntry is
        /// left unchanged.
        /// </summary>
        private void goToEnterACode(string header, string instructions, string? error, bool pullFromClipboard)
        {
            this.EnterACodeHeader = header;
            this.EnterACodeInstructions = instructions;
            this.EnterACodeError = error;

            if (pullFromClipboard)
            {
                // Check if the pasteboard contains an unexpired code, and pre-populate if so, as the user may have copied
                // the to the clipboard before navigating to this screen.
                var pasteboard = this.dependencies.ReadClipboard();
                if (pasteboard != null)
                {
                    pasteboard = pasteboard.Trim();
                    var now = this.dependencies.NowUtc;
                    try
                    {
                        var code = new ActivationCode(pasteboard);
                        if (code.LicenseKey.Expiration is not null && code.LicenseKey.Expiration < now)
                        {
                            throw new Exception("not an unexpired code");
                        }

                        this.CodeEntry = code.RawCode;
                    }
                    catch
                    {

                    }
                }
            }

            this.Screen = LicensingScreens.EnterACode;
        }

        /// <summary>
        /// Keeps the parsed code for validateEmail and shows the screen that asks the user to
        /// retype the email embedded in it.
        /// </summary>
        private void goToValidateActivatedEmail(ActivationCode code, string? error)
        {
            this.codeToValidate = code;
            this.ValidateActivatedEmailError = error;
            this.Screen = LicensingScreens.ValidateActivatedEmail;
        }

        /// <summary>
        /// Terminal error screen. Its Submit starts over at key entry.
        /// </summary>
        private void goToPleaseContactBelrovel(string instructions)
        {
            this.PleaseContactBelrovelInstructions = instructions;
            this.Screen = LicensingScreens.PleaseContactBelrovel;
        }

        /// <summary>
        /// The callback runs before the view is switched to ViewCurrentLicense. Its argument is
        /// true only when init found no parsable key in the file.
        /// </summary>
        private void goToEndOfWorkflow(LicenseKey key, string? activationId, string? activatedUser)
        {
            onWorkflowCompleted(this.oldKey == null);

            var renewUrl = "https://licensing.example/my_account.php?id=" + key.RawKey;
            this.goToViewCurrentLicense(key.RawKey, key.IsTrial, key.Expiration?.ToString(), renewUrl, activationId, activatedUser);
        }

        /// <summary>
        /// Submit is enabled on each screen listed here, with entry screens also requiring their
        /// text fields to be non-empty. The AutoRenewing and Activating screens fall to the
        /// default, which keeps Submit disabled while a remote call is pending.
        /// </summary>
        private bool canSubmit(object? param)
        {
            return this.Screen switch
            {
                LicensingScreens.ViewCurrentLicense => true,
                LicensingScreens.EnterAKey => !String.IsNullOrEmpty(this.KeyOrCodeEntry),
                LicensingScreens.AutoRenewalFailed => true,
                LicensingScreens.EnterNameAndEmail => !String.IsNullOrEmpty(this.NameEntry) && !String.IsNullOrEmpty(this.EmailEntry),
                LicensingScreens.AutomaticActivationFailed => true,
                LicensingScreens.EnterACode => !String.IsNullOrEmpty(this.CodeEntry),
                LicensingScreens.ValidateActivatedEmail => !String.IsNullOrEmpty(this.ValidateActivatedEmailEntry),
                LicensingScreens.PleaseContactBelrovel => true,
                _ => false,
            };
        }

        /// <summary>
        /// Dispatches Submit by screen. Each case relies on fields left by the step that showed
        /// that screen, and the throw expressions fire if such a field is missing.
        /// </summary>
        private void submit(object? param)
        {
            switch (this.Screen)
            {
                case LicensingScreens.ViewCurrentLicense:
                    // Lets a user who already has a working license enter a different key or code.
                    this.goToEnterAKey($"Welcome back to {this.productInfo.ProductDisplayName}!", "Please enter your new license key (or activation code):", error: null, pullFromClipboard: true);
                    break;
                case LicensingScreens.EnterAKey:
                    submitKeyOrCode();
                    break;
                case LicensingScreens.AutoRenewalFailed:
                    // Retries renewal with the key, name and email that goToAutoRenewing stored,
                    // which starts a fresh cancellation source.
                    this.goToAutoRenewing(this.keyToAutoRenew ?? throw new Exception("keyToAutoRenew null"), this.storedName, this.storedEmail);
                    break;
                case LicensingScreens.EnterNameAndEmail:
                    this.goToActivating(this.keyToActivate ?? throw new Exception("keyToActivate null"), this.NameEntry, this.EmailEntry);
                    break;
                case LicensingScreens.AutomaticActivationFailed:
                    // Retries automatic activation with the same values; goToActivating validates
                    // them again before posting.
                    this.goToActivating(this.keyToActivate ?? throw new Exception("keyToActivate null"), this.NameEntry ?? throw new Exception("NameEntry null"), this.EmailEntry ?? throw new Exception("EmailEntry null"));
                    break;
                case LicensingScreens.EnterACode:
                    submitCode();
                    break;
                case LicensingScreens.ValidateActivatedEmail:
                    validateEmail();
                    break;
                case LicensingScreens.PleaseContactBelrovel:
                    this.goToEnterAKey($"Welcome back to {this.productInfo.ProductDisplayName}!", "Please enter your new license key (or activation code):", error: null, pullFromClipboard: true);
                    break;
            }
        }

        /// <summary>
        /// On the two busy screens, Cancel only signals the token, and the running operation's
        /// handler picks the next screen. On the two failure screens it moves back one step. On
        /// every other screen it does nothing.
        /// </summary>
        private void cancel()
        {
            switch (this.Screen)
            {
                case LicensingScreens.AutoRenewing:
                    this.CancelPendingOperations();
                    break;
                case LicensingScreens.AutoRenewalFailed:
                    this.goToEnterAKey($"Please Renew {this.productInfo.ProductDisplayName}.", $"We're sorry, your subscription expired on {(this.keyToAutoRenew ?? throw new Exception("keyToAutoRenew null")).Expiration!.Value.ToShortDateString()}, and could not be auto-renewed. Please enter your new license key (or activation code):", error: null, pullFromClipboard: true);
                    break;
                case LicensingScreens.Activating:
                    this.CancelPendingOperations();
                    break;
                case LicensingScreens.AutomaticActivationFailed:
                    this.goToEnterNameAndEmail(this.keyToActivate ?? throw new Exception("keyToActivate null"), this.NameEntry ?? throw new Exception("NameEntry null"), this.EmailEntry ?? throw new Exception("EmailEntry null"), error: null);
                    break;
            }
        }

        /// <summary>
        /// Tries the entry first as an activation code, which leads to email validation, and then
        /// as a plain license key. Trials are written immediately, expired non-trials are sent to
        /// auto-renewal, and unexpired non-trials go to name-and-email entry for activation.
        /// </summary>
        private void submitKeyOrCode()
        {
            if (String.IsNullOrEmpty(this.KeyOrCodeEntry))
            {
                this.EnterAKeyError = "Please enter a license key or activation code.";
                return;
            }

            LicenseKey? key = null;
            try
            {
                // Any exception thrown inside this block, including a failed parse, falls through
                // to the catch and on to license-key parsing. The validation failures below return
                // directly and never reach the key attempt.
                var code = new ActivationCode(this.KeyOrCodeEntry!.Trim());

                // The code's own expiry is checked first, separately from the expiry of the
                // license key it carries, which is checked further down.
                if (code.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Debug("user attempted to enter an activation code after it expired on {expiration}", code.Expiration);
                    this.EnterAKeyError = "We're sorry, that activation code has expired. Please get a new activation code from Belrovel.";
                    return;
                }

                if (!code.LicenseKey.Products.Contains(this.productInfo.Product))
                {
                    this.logger.Error("user entered activation code for wrong product");
                    this.EnterAKeyError = "We're sorry, that code is for a different Belrovel product. Please try another key.";
                    return;
                }

                // A valid code must wrap an activated, non-trial key that is not expired. Each
                // violation gets the same user message but a distinct log line.
                if (!code.LicenseKey.IsActivated)
                {
                    this.logger.Error("user entered activation code with unactivated key");
                    this.EnterAKeyError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                if (code.LicenseKey.IsTrial)
                {
                    this.logger.Error("user entered activation code containing a trial key");
                    this.EnterAKeyError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                if (code.LicenseKey.Expiration is not null && code.LicenseKey.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error("user entered activation code containing an expired key");
                    this.EnterAKeyError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                this.goToValidateActivatedEmail(code, error: null);
                return;
            }
            catch
            {
                key = null;
            }

            try
            {
                key = new LicenseKey(this.KeyOrCodeEntry!.Trim());
            }
            catch (BadKeyException ex)
            {
                this.logger.Error(ex, "key or code entry is not an activation code, and is not a license key because {badKeyReason}", ex.Reason);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "key or code entry is neither a key nor a code");
            }

            if (key == null)
            {
                this.EnterAKeyError = "We're sorry, that is not a valid license key or activation code. Please double check that you pasted the entire key into the box.";
                return;
            }

            // Activated keys are accepted only inside activation codes, so a bare activated key is
            // rejected with the generic not-valid message.
            if (key.IsActivated)
            {
                this.logger.Error("user entered an already-activated license key");
                this.EnterAKeyError = "We're sorry, that is not a valid license key or activation code. Please double check that you pasted the entire key into the box.";
                return;
            }

            if (!key.Products.Contains(this.productInfo.Product))
            {
                this.logger.Error("user entered license key for wrong product");
                this.EnterAKeyError = "We're sorry, that license key is for a different Belrovel product. Please try another key.";
                return;
            }

            // Note that we can overwrite unexpired trial keys, but we cannot overwrite unexpired NON-trial keys.
            // A user can always activate a NON-trial key, thereby overwriting their trial key.
            // Also note that we're not overwriting activation IDs when overwriting existing keys.
            if (key.IsTrial)
            {
                // Cannot overwrite unexpired nontrial, but expired nontrial will be replaced by this trial
                if (key.Expiration is not null && key.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error($"user entered expired trial license key");
                    this.EnterAKeyError = "We're sorry, that trial key is expired. Please purchase a license, or contact Belrovel to request a trial extension.";
                    return;
                }

                // When init parsed an earlier key, a trial may replace it only if the trial's
                // CanOverwriteKey allows it. With no earlier key, any unexpired trial for this
                // product is accepted.
                if (this.oldKey != null && !key.CanOverwriteKey)
                {
                    this.logger.Error($"user entered trial key that cannot overwrite existing key");
                    this.EnterAKeyError = "We're sorry, you cannot begin a new trial. Please purchase a license, or contact Belrovel to request a trial extension.";
                    return;
                }

                // Trials need no activation, so only the raw key is written and the workflow ends
                // right away.
                this.overwriteLicenseFile(key, activationId: null, storedName: null, storedEmail: null);
                this.ActiveLicenseKey = key;
                this.goToEndOfWorkflow(key, null, null);
                return;
            }

            if (key.Expiration is not null && key.Expiration < this.dependencies.NowUtc)
            {
                this.logger.Error($"user entered expired key - attempting auto-renew");
                // Uses the name and email held in the fields, which may be null, in which case the
                // renewed key goes to manual name-and-email entry.
                this.goToAutoRenewing(key, this.storedName, this.storedEmail);
                return;
            }

            // Prefills the entry fields with any stored name and email so that the user only
            // confirms or completes them.
            this.goToEnterNameAndEmail(key, this.storedName, this.storedEmail, null);
        }

        /// <summary>
        /// Repeats the activation-code checks from submitKeyOrCode but reports every problem,
        /// including parse failures, through EnterACodeError, since this screen accepts only codes.
        /// </summary>
        private void submitCode()
        {
            if (String.IsNullOrEmpty(this.CodeEntry))
            {
                this.EnterACodeError = "Please enter an activation code.";
                return;
            }

            try
            {
                var code = new ActivationCode(this.CodeEntry!.Trim());

                if (code.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Debug("user attempted to enter an activation code after it expired on {expiration}", code.Expiration);
                    this.EnterACodeError = "We're sorry, that activation code has expired. Please get a new activation code from Belrovel.";
                    return;
                }

                if (!code.LicenseKey.Products.Contains(this.productInfo.Product))
                {
                    this.logger.Error("user entered activation code for wrong product");
                    this.EnterACodeError = "We're sorry, that code is for a different Belrovel product. Please try another key.";
                    return;
                }

                if (!code.LicenseKey.IsActivated)
                {
                    this.logger.Error("user entered activation code with unactivated key");
                    this.EnterACodeError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                if (code.LicenseKey.IsTrial)
                {
                    this.logger.Error("user entered activation code containing a trial key");
                    this.EnterACodeError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                if (code.LicenseKey.Expiration is not null && code.LicenseKey.Expiration < this.dependencies.NowUtc)
                {
                    this.logger.Error("user entered activation code containing an expired key");
                    this.EnterACodeError = "We're sorry, that activation code is invalid. Please contact Belrovel.";
                    return;
                }

                // Only a code that passed every check reaches email confirmation.
                this.goToValidateActivatedEmail(code, error: null);
            }
            catch (BadCodeException ex)
            {
                this.logger.Error(ex, "user entered an invalid activation code for reason {reason}", ex.Reason);
                this.EnterACodeError = "We're sorry, that is not a valid activation code. Please double check that you pasted the entire code into the box.";
                return;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "user entered an invalid activation code");
                this.EnterACodeError = "We're sorry, that is not a valid activation code. Please double check that you pasted the entire code into the box.";
                return;
            }
        }

        /// <summary>
        /// Confirms that the user knows the email bound to the activation code before the code's
        /// key is written and made active.
        /// </summary>
        private void validateEmail()
        {
            if (String.IsNullOrEmpty(this.ValidateActivatedEmailEntry))
            {
                this.ValidateActivatedEmailError = "Please enter a valid email address.";
                return;
            }

            if (!String.Equals(this.ValidateActivatedEmailEntry, this.codeToValidate?.Email, StringComparison.CurrentCultureIgnoreCase))
            {
                this.logger.Error("email entered by user does not match the email in the activation code");
                this.ValidateActivatedEmailError = "The entered email does not match the email in the activation code.";
                return;
            }

            if (this.codeToValidate is null)
            {
                throw new Exception("codeToValidate null");
            }

            // Writes the code's key, its id and email, together with the name entry or an empty
            // string when none was entered. Since the name is never null here, the file always
            // gets the four-field form.
            this.overwriteLicenseFile(this.codeToValidate.LicenseKey, this.codeToValidate.Id, this.NameEntry ?? "", this.codeToValidate.Email);

            this.logger.Verbose($"manual activation succeeded");
            this.ActiveLicenseKey = this.codeToValidate.LicenseKey;
            this.goToEndOfWorkflow(this.codeToValidate.LicenseKey, this.codeToValidate.Id, this.codeToValidate.Email);
        }

        /// <summary>
        /// Builds the comma-separated record read back by init and writes it base64-encoded.
        /// Example: key "K", id "A1", name "Jo", email "j@x" gives "K,A1,Jo,j@x". A null id with a
        /// name and email gives "K,,Jo,j@x". Id "A1" alone gives "K,A1", and nothing but the key
        /// gives "K".
        /// </summary>
        private void overwriteLicenseFile(LicenseKey key, string? activationId, string? storedName, string? storedEmail)
        {
            string keyAndMaybeActivationIdAndNameAndEmail;

            // The name and email are written together or not at all, because init reads the email
            // only when there are at least four fields.
            if (storedName is not null && storedEmail is not null)
            {
                keyAndMaybeActivationIdAndNameAndEmail = String.Join(",", key.RawKey, activationId ?? "", storedName, storedEmail);
            }
            else if (activationId is not null)
            {
                keyAndMaybeActivationIdAndNameAndEmail = String.Join(",", key.RawKey, activationId);
            }
            else
            {
                keyAndMaybeActivationIdAndNameAndEmail = key.RawKey;
            }

            // Base64 of the UTF-8 bytes is the exact inverse of the decoding step in init.
            var base64Encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(keyAndMaybeActivationIdAndNameAndEmail));

            this.dependencies.WriteLicenseFile(base64Encoded);
        }

        private void updateCanExecuteCommands()
        {
            // Raised for all three commands, although only SubmitCommand has a can-execute handler
            // that can change its result.
            this.SubmitCommand.SignalCanExecuteChanged();
            this.CancelCommand.SignalCanExecuteChanged();
            this.GoToEnterACodeCommand.SignalCanExecuteChanged();
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Assigns the field and always raises PropertyChanged, even when the value has not
        /// changed. CallerMemberName supplies the name of the calling property's setter.
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            field = value;

            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used for computed properties, which have no field for SetField to assign.
        /// </summary>
        void SignalDerivedPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private DelegateCommand Command(Action execute)
        {
            // Wraps a parameterless action and ignores the command parameter; with no
            // CanExecuteHandler, the command is always enabled.
            return new DelegateCommand { ExecuteHandler = (_) => execute() };
        }

        private DelegateCommand Command(Action<object?> execute)
        {
            // Passes the command parameter straight to the action and sets no can-execute handler.
            return new DelegateCommand { ExecuteHandler = execute };
        }

        private DelegateCommand Command(Func<object?, bool> canExecute, Action<object?> execute)
        {
            // The only overload that sets a can-execute handler; SubmitCommand is built through
            // it.
            return new DelegateCommand { CanExecuteHandler = canExecute, ExecuteHandler = execute };
        }


        /// <summary>
        /// Minimal ICommand built from optional delegates. A command with no handlers does nothing
        /// and reports itself as executable.
        /// </summary>
        public class DelegateCommand : ICommand
        {
            public Func<object?, bool>? CanExecuteHandler { get; set; }
            public Action<object?>? ExecuteHandler { get; set; }

            public event EventHandler? CanExecuteChanged;

            public bool CanExecute(object? parameter)
            {
                // With no handler assigned, the command reports that it can execute.
                return this.CanExecuteHandler?.Invoke(parameter) ?? true;
            }

            public void Execute(object? parameter)
            {
                this.ExecuteHandler?.Invoke(parameter);
            }

            /// <summary>
            /// Lets the view model tell bound controls to query CanExecute again after state that
            /// it depends on has changed.
            /// </summary>
            public void SignalCanExecuteChanged()
            {
                this.CanExecuteChanged?.Invoke(this, new EventArgs());
            }
        }
    }
}
