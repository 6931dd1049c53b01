using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Properties;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;
using Peltano.Cloud.Outlook.AddIn.Utility;

namespace Peltano.Cloud.Outlook.AddIn.Views
{
    /// <summary>
    /// Interaction logic for Credentials.xaml
    /// </summary>
    /// <remarks>
    /// Includes help to switch to a custom domain.
    /// </remarks>
    public partial class Credentials : Window
    {
        #region data fields
        /// <summary>
        /// Starts at Phase1 (the enum default), so the first click only asks whether the e-mail
        /// uses SSO.
        /// </summary>
        private LoginPhase _loginPhase;
        #endregion data fields

        #region ctor
        public Credentials()
        {
            InitializeComponent();
        }
        #endregion ctor

        #region event handling
        /// <summary>
        /// Sets the window's text at runtime and restores the
        /// previously saved credentials to this form.
        /// </summary>
        /// <remarks>
        /// Putting this in the constructor didn't seem to work.
        /// The window's text remained blank and was impervious
        /// to clicking on the "return strings to English" button.
        /// </remarks>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Properties.Resources.CredentialsCaption;
            passwordLabel.Content = Properties.Resources.Password + ":";
            emailAddressLabel.Content = Properties.Resources.EmailAddress + ":";
            twoStepLabel.Content = Properties.Resources.TwoStepSignonProcess;
            cancelButton.Content = Properties.Resources.Cancel;
            signInButton.Content = Properties.Resources.SignInButtonLabel;
            domainPromptLabel.Content = Properties.Resources.DomainPrompt;

            emailAddressTextBox.WatermarkText = Properties.Resources.EmailAddress;

            // This must run before the saved values are loaded, since Phase2 disables the e-mail
            // box.
            ShowLoginPhase(_loginPhase);

            passwordTextBox.PasswordChar = '*';

            // Load window with prior user settings
            emailAddressTextBox.Text = SettingsManager.Current.UserId;
            // The saved password is filled in even in Phase1, while the password box is still
            // hidden.
            passwordTextBox.Password = SettingsManager.Current.Password;
            domainTextBox.Text = SettingsManager.Current.Domain;
        }

        /// <summary>
        /// Remove the "full window" icon from the title bar.
        /// </summary>
        /// <param name="e">
        /// Additional data associated with the event.
        /// </param>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/aa972175.aspx"/>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            WindowHelper.HideWindowIcon(this);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// On the click of the Sign In button, validate the entries.
        /// </summary>
        private async void SignInButtonClick(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(emailAddressTextBox.Text))
            {
                ShowBlankUserIdWarning();
                emailAddressTextBox.TextBox.Focus();
                return;
            }

            // A password is required only in Phase2. In Phase1 it may be blank because SSO may not
            // need it.
            if (this._loginPhase == LoginPhase.Phase2 && String.IsNullOrWhiteSpace(passwordTextBox.Password))
            {
                ShowBlankPasswordWarning();
                passwordTextBox.Focus();
                return;
            }

            var useSso = false;
            var successfulLogin = false;
            ControlsEnabled(false);

            Cursor = Cursors.Wait;
            // Setting the cancel button's cursor to null keeps it out of the wait cursor while the
            // rest of the window is busy.
            cancelButton.Cursor = null;

            // In phase 1, find out whether the user signs in with SSO
            if (this._loginPhase == LoginPhase.Phase1)
            {
                try
                {
                    // An ArgumentException from the SSO check restores the controls and leaves the
                    // phase unchanged, so the user can edit the address and retry.
                    useSso = await PeltanoCloudApi.IsLoginTypeSso(emailAddressTextBox.Text);
                }
                catch (ArgumentException)
                {
                    this.Cursor = null;
                    ControlsEnabled(true);
                    return;
                }
                // If the account does not use SSO, the password field is shown. The phase field
                // itself changes only later.
                if (useSso == false)
                {
                    // Since we get to this context and will need the password to authenticate,
                    // prompt for the password.
                    ShowLoginPhase(LoginPhase.Phase2);
                }
            }

            // If using SSO or already in phase 2...
            if (useSso ||
                this._loginPhase == LoginPhase.Phase2)
            {
                // This runs either for SSO in Phase1 or for a password login in Phase2. A first
                // non-SSO click skips it, so the user must click again after entering a password.
                successfulLogin = await PeltanoCloudApi.Login(domainTextBox.Text, emailAddressTextBox.Text, passwordTextBox.Password,true);
            }

            // After any attempt that did not use SSO, the dialog stays in Phase2, including a
            // failed password login. A failed SSO login leaves it in Phase1.
            if(useSso == false)
            {
                // Move to phase 2.  We don't advance to phase 2 until we check whether phase 2 is needed in the
                // case of sso.  We don't want to prompt for a password until sso returns false.
                this._loginPhase = LoginPhase.Phase2;
            }

            Cursor = null;
            ControlsEnabled(true);

            // Settings are saved only after a successful login, so a failed attempt never
            // overwrites the stored credentials.
            if (successfulLogin)
            {
                SettingsManager.Current.Domain = domainTextBox.Text;
                SettingsManager.Current.UserId = emailAddressTextBox.Text;
                SettingsManager.Current.Password = passwordTextBox.Password;
                SettingsManager.Save();

                // Reset context incase we are logging in again
                this._loginPhase = LoginPhase.Phase1;
                DialogResult = true;
            }
        }

        private static void ShowBlankUserIdWarning()
        {
            MessageBox.Show(Properties.Resources.SaveSettingsErrorBlankEmailAddressText,
                            Properties.Resources.ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
        }

        private static void ShowBlankPasswordWarning()
        {
            MessageBox.Show(Properties.Resources.SaveSettingsErrorBlankPasswordText,
                            Properties.Resources.ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
        }

        /// <summary>
        /// Handle the double-click on the background of the credentials-entry window.
        /// If the Shift key is pressed, display the domain prompt label and also the domain text box,
        /// concealed in a Grid until this point.
        /// </summary>
        /// <param name="sender">
        /// As seen in WPF event handlers.
        /// </param>
        /// <param name="e">
        /// As seen in WPF event handlers.
        /// </param>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The domain fields appear only when the window is double-clicked while either Shift
            // key is held.
            if ( Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) )
            {
                domainPromptLabel.Visibility = Visibility.Visible;
                domainInputPanel.Visibility = Visibility.Visible;
            }
        }
        #endregion event handling
        /// <summary>
        /// Cancel is left out so that the user can always leave while a request is pending.
        /// </summary>
        private void ControlsEnabled(bool enable)
        {
            // Phase2 keeps the e-mail box disabled, as ShowLoginPhase sets it
            this.emailAddressTextBox.IsEnabled = enable && _loginPhase == LoginPhase.Phase1;
            this.passwordTextBox.IsEnabled = enable;
            this.domainInputPanel.IsEnabled = enable;
            this.signInButton.IsEnabled = enable;

        }
        private void ShowLoginPhase(LoginPhase phase)
        {
            if (phase == LoginPhase.Phase1)
            {
                passwordLabel.Visibility = Visibility.Hidden;
                passwordTextBox.Visibility = Visibility.Hidden;
                twoStepLabel.Visibility = Visibility.Visible;
                this.emailAddressTextBox.IsEnabled = true;
            }
            else
            {
                passwordLabel.Visibility = Visibility.Visible;
                passwordTextBox.Visibility = Visibility.Visible;
                // Phase2 collapses the two-step label but Phase1 only hides the password fields,
                // so the password's space stays reserved in the layout.
                twoStepLabel.Visibility = Visibility.Collapsed;
                this.emailAddressTextBox.IsEnabled = false;
            }
        }


        /// <summary>
        /// Indicates what parameters are necessary for user authentication.
        /// </summary>
        private enum LoginPhase
        {
            /// <summary>
            /// Only user name is required, which is used to determine if SSO is in use.
            /// </summary>
            Phase1,

            /// <summary>
            /// Both user name and password are required, which allows login without SSO.
            /// </summary>
            Phase2,
        }
    }
}
