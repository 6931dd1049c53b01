/*
 * Fills a combo box with a fixed call-me entry followed by the location titles sorted by title,
 * then selects the requested value, falling back to whatever
 * SettingsManager.ResetDefaultMeetingRoom returns when that value is absent.
 */
using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Properties;
using Peltano.Cloud.Outlook.AddIn.ValueTypes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Peltano.Cloud.Outlook.AddIn.Utility
{
  public static class ControlUtilities
  {
    public static void LoadMeetingRoomComboBox(ComboBox comboBox, IEnumerable<IMeetingLocation> meetingLocations, string valueToSelect)
    {
      comboBox.Items.Clear();
      comboBox.Items.Add(Resources.MeetingTypeCallMe);
      // A null location list leaves only the call-me entry.
      if (meetingLocations != null)
      {
        meetingLocations.OrderBy(loc => loc.title).ToList().ForEach(
          meetingLocation =>
          {
            comboBox.Items.Add(meetingLocation.title);
          });
      }

      comboBox.SelectedValue = valueToSelect;

      // A value matching no item leaves SelectedValue unequal to it.
      if ((string)comboBox.SelectedValue != valueToSelect)
      {
        comboBox.SelectedValue = SettingsManager.ResetDefaultMeetingRoom();
      }
    }
  }
}
