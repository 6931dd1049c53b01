/*
 * Drives the settings dialog. On load it fills captions from localized resources, shows the saved
 * invite prefix and loads the meeting location list with the saved default room preselected.
 * Refresh reloads the list with forced refresh, then puts back the user's current choice. Save
 * writes the room and trimmed prefix to the shared settings, persists them and closes with a
 * positive result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Utility;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;

namespace Peltano.Cloud.Outlook.AddIn.Views
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings
    {
        public Settings()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Properties.Resources.ProductName + " " + Properties.Resources.Settings;
            saveButton.Content = Properties.Resources.SaveButtonLabel;
            cancelButton.Content = Properties.Resources.Cancel;
            meetingLocationLabel.Content = Properties.Resources.DefaultMeetingLocationLabel;
            customInviteLabel.Content = Properties.Resources.CustomInvitationLabel;
            customInviteTextBox.Text = SettingsManager.Current.CustomInvitePrefix;
            customInviteTextBox.ToolTip = Properties.Resources.CustomMessagePrefixTooltip;
            refreshButton.ToolTip = Properties.Resources.RefreshTooltip;
            await LoadMeetingRoomList();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.HideWindowIcon(this);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Disables the combo while the fetch is pending so nothing can be picked; forceRefresh
        /// goes straight to the API call, and the saved default room is handed to the loader as the
        /// selection.
        /// </summary>
        private async Task LoadMeetingRoomList(bool forceRefresh = false)
        {
            meetingLocationCombo.IsEnabled = false;
            var meetingLocations = await PeltanoCloudApi.GetMeetingLocations(forceRefresh); 

            Utility.ControlUtilities.LoadMeetingRoomComboBox(meetingLocationCombo, meetingLocations, SettingsManager.Current.DefaultMeetingRoom);
            // Swaps the throbber back to the refresh button, undoing what refreshButton_Click set
            // before the reload.
            refreshThrobber.Visibility = Visibility.Hidden;
            refreshButton.Visibility = Visibility.Visible;
            meetingLocationCombo.IsEnabled = true;
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsManager.Current.DefaultMeetingRoom = (string)meetingLocationCombo.SelectedValue;
            // Only trailing whitespace is trimmed; leading spaces are kept.
            SettingsManager.Current.CustomInvitePrefix = customInviteTextBox.Text.TrimEnd();
            SettingsManager.Save();
            DialogResult = true;
        }

        private async void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            var preRefreshSelection = (string)meetingLocationCombo.SelectedValue;
            refreshThrobber.Visibility = Visibility.Visible;
            refreshButton.Visibility = Visibility.Hidden;
            await LoadMeetingRoomList(forceRefresh: true);
            // Runs after the load, so the pre-refresh choice replaces the saved default the loader
            // selected.
            meetingLocationCombo.SelectedValue = preRefreshSelection;
        }
    }
}
