using System;
using System.Windows;
using System.Windows.Controls;

using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Properties;
using Peltano.Cloud.Outlook.AddIn.Utility;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;
using System.Threading.Tasks;

namespace Peltano.Cloud.Outlook.AddIn.Views
{
    /// <summary>
    /// Interaction logic for ChooseMeetingRoom.xaml
    /// </summary>
    public partial class ChooseMeetingRoom : Window
    {
        #region data fields
        string selectedRoom;
        #endregion data fields

        #region ctor
        public ChooseMeetingRoom()
        {
            InitializeComponent();
        }
        #endregion ctor

        #region public properties
        /// <summary>
        /// Gets the value of the selected meeting room (after a successful dialog box return).
        /// </summary>
        public string SelectedRoom
        {
            get { return this.selectedRoom; }
        }
        #endregion public properties

        #region event handling
        /// <summary>
        /// Remove the "full window" icon from the title bar.
        /// </summary>
        /// <param name="e">
        /// Additional data associated with the event.
        /// </param>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/aa972175.aspx"/>
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.HideWindowIcon(this);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Sets the window's text at runtime.
        /// </summary>
        /// <remarks>
        /// Putting this in the constructor didn't seem to work.
        /// The window's text remained blank and was impervious
        /// to clicking on the "return strings to English" button.
        /// </remarks>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Properties.Resources.ProductName;
            meetingLocationLabel.Content = Properties.Resources.MeetingLocationLabel;
            cancelButton.Content = Properties.Resources.Cancel;
            selectButton.Content = Properties.Resources.Select;
            refreshButton.ToolTip = Properties.Resources.RefreshTooltip;

            // The list is loaded after the window is shown, so the dialog opens with the combo
            // disabled until the server call finishes.
            await LoadMeetingRoomList();
        }

        /// <summary>
        /// Use the meeting room ID that WAS selected before the Refresh.
        /// </summary>
        private async void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            // The current value is saved first because reloading refills the combo and would
            // otherwise reset the selection to the default room.
            string selectedValueBuffer = meetingLocationCombo.SelectedValue as string;
            await LoadMeetingRoomList(true);
            // If the saved value is absent from the refreshed list, the combo is left without that
            // selection.
            meetingLocationCombo.SelectedValue = selectedValueBuffer;
        }

        /// <summary>
        /// Load the combo box with the requested list of meeting rooms.
        /// </summary>
        /// <param name="forceRefresh">True indicates a server-based refresh of the list is desired.</param>
        private async Task LoadMeetingRoomList(bool forceRefresh = false)
        {
            // The combo stays disabled while the list loads, and the refresh button is swapped for
            // the busy indicator in the same grid cell. If GetMeetingLocations throws, neither is
            // restored.
            meetingLocationCombo.IsEnabled = false;

            refreshButton.Visibility = Visibility.Hidden;
            refreshThrobber.Visibility = Visibility.Visible;

            // With forceRefresh false, GetMeetingLocations is called without forcing a server
            // refresh.
            var meetings = await PeltanoCloudApi.GetMeetingLocations(forceRefresh);

            ControlUtilities.LoadMeetingRoomComboBox(meetingLocationCombo, meetings, SettingsManager.Current.DefaultMeetingRoom);

            meetingLocationCombo.IsEnabled = true;

            refreshThrobber.Visibility = Visibility.Hidden;
            refreshButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Validate that an item is selected in the combo box.
        /// </summary>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, so the dialog stays open and focus
            // returns to the combo.
            if (meetingLocationCombo.SelectedIndex < 0)
            {
                MessageBox.Show(Properties.Resources.SelectMeetingRoom, Properties.Resources.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                meetingLocationCombo.Focus();
            }
            else
            {
                // The room is returned as the selected item's ToString() text, not as
                // SelectedValue.
                this.selectedRoom = meetingLocationCombo.SelectedItem.ToString();
                DialogResult = true;
                this.Close();
            }
        }
        #endregion event handling
    }
}
