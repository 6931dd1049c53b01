using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Properties;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;
using Peltano.Cloud.Outlook.AddIn.Utility;

namespace Peltano.Cloud.Outlook.AddIn.Views
{
    /// <summary>
    /// Interaction logic for CreateMeeting.xaml
    /// </summary>
    public partial class CreateMeeting : Window
    {
        #region data fields
        string name;
        string description;
        string passcode;
        #endregion data fields

        #region ctor
        public CreateMeeting()
        {
            InitializeComponent();
        }
        #endregion ctor

        #region public properties
        /// <summary>
        /// Gets the value of the meeting's name (after a successful dialog box return).
        /// </summary>
        public string MeetingName
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the value of the meeting's description (after a successful dialog box return).
        /// </summary>
        public string MeetingDescription
        {
            get { return this.description; }
        }

        /// <summary>
        /// Gets the value of the meeting's passcode (after a successful dialog box return).
        /// </summary>
        public string MeetingPasscode
        {
            get { return this.passcode; }
        }
        #endregion public properties

        #region event handling
        /// <summary>
        /// Sets the window's text at runtime.
        /// </summary>
        /// <remarks>
        /// Putting this in the constructor didn't seem to work.
        /// The window's text remained blank and was impervious
        /// to clicking on the "return strings to English" button.
        /// </remarks>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Properties.Resources.CreateMeetingCaption;
            nameLabel.Content = Properties.Resources.CreateMeetingName + ":";
            meetingOptionsLabel.Content = Properties.Resources.CreateMeetingOptions;
            descriptionLabel.Content = Properties.Resources.CreateMeetingDescription + ":";
            requirePasscodeCheckBox.Content = Properties.Resources.CreateMeetingRequirePasscode;
            cancelButton.Content = Properties.Resources.Cancel;
            saveButton.Content = Properties.Resources.SaveButtonLabel;

            // Set the initial states of the various controls
            passcodeTextBox.IsEnabled = false;
            // The description is capped at 250 characters, wraps, and accepts Enter as a new line
            // rather than triggering the default Save button.
            descriptionTextBox.TextBox.MaxLength = 250;
            descriptionTextBox.TextBox.TextWrapping = TextWrapping.Wrap;
            descriptionTextBox.TextBox.AcceptsReturn = true;
            descriptionTextBox.WatermarkText = Properties.Resources.DescriptionPlaceHolder;
            // Ten characters is the upper bound that the passcode check in SaveButtonClick relies
            // on.
            passcodeTextBox.TextBox.MaxLength = 10;
            passcodeTextBox.WatermarkText = Properties.Resources.PasscodePlaceHolder;
            // This is wired here rather than in XAML because the inner TextBox of the watermark
            // control is reached only in code.
            passcodeTextBox.TextBox.TextChanged += new TextChangedEventHandler(passcodeTextBox_TextChanged);
            passcodeErrorLabel.Content = "";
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
        /// When the user clicks OK, validate the entries.
        /// </summary>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            bool fieldsValid = true;

            // Validate the meeting name, which is required.
            this.name = nameTextBox.Text;
            // Trim catches a name made only of spaces, which counts as empty and is rejected.
            if (this.name.Trim() == string.Empty)
            {
                nameErrorLabel.Content = Properties.Resources.WrongNameError;
                nameErrorImage.Visibility = Visibility.Visible;
                fieldsValid = false;
            }
            else
            {
                nameErrorLabel.Content = string.Empty;
                nameErrorImage.Visibility = Visibility.Hidden;
            }

            // Validate the meeting description.
            this.description = descriptionTextBox.Text;

            // Validate the meeting passcode.
            if (requirePasscodeCheckBox.IsChecked.Value)
            {
                // The passcode is read only while the box is checked, so an unchecked dialog
                // always returns a null passcode.
                this.passcode = passcodeTextBox.Text;

                // If the passcode exists, it must have at least 4 characters,
                // all of which must be digits.
                if (this.passcode.All(char.IsDigit) == false
                 || this.passcode.Length < 4)
                {
                    passcodeErrorLabel.Content = Properties.Resources.WrongPasscodeError;
                    passcodeErrorImage.Visibility = Visibility.Visible;
                    fieldsValid = false;
                }
                else
                {
                    passcodeErrorLabel.Content = string.Empty;
                    passcodeErrorImage.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Clearing the passcode here means text typed before unchecking the box is never
                // returned.
                this.passcode = null;
                passcodeErrorLabel.Content = string.Empty;
                passcodeErrorImage.Visibility = Visibility.Hidden;
            }

            // If all of the fields are valid, return the dialog box results
            // as successful
            if (fieldsValid)
            {
                // DialogResult is set only when every field passes, so callers should read
                // MeetingName, MeetingDescription and MeetingPasscode only after a true result.
                DialogResult = true;
                this.Close();
                return;
            }
        }

        /// <summary>
        /// Enable or disable the passcode entry field depending on whether
        /// the Require Passcode box is checked.
        /// </summary>
        private void requirePasscodeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read through .Value, which assumes the check box never reaches the
            // indeterminate (null) state.
            passcodeTextBox.IsEnabled = (requirePasscodeCheckBox.IsChecked.Value);
            if (passcodeTextBox.IsEnabled == false)
            {
                passcodeErrorLabel.Content = string.Empty;
                // Unchecking wipes the typed passcode, so re-checking starts from an empty field.
                passcodeTextBox.TextBox.Text = string.Empty;
                passcodeErrorImage.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clear previous error messages when the meeting name is typed.
        /// </summary>
        private void nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            nameErrorLabel.Content = string.Empty;
            nameErrorImage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clear previous error messages when the passcode is typed.
        /// </summary>
        private void passcodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            passcodeErrorLabel.Content = string.Empty;
            passcodeErrorImage.Visibility = Visibility.Hidden;
        }
        #endregion event handling
    }
}
