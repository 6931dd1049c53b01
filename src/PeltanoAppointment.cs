using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Utility;
using Peltano.Cloud.Outlook.AddIn.Views;
using Peltano.Cloud.Outlook.AddIn.ValueTypes;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;

using Properties = Peltano.Cloud.Outlook.AddIn.Properties;

namespace Peltano.Cloud.Outlook.AddIn
{
   /// <summary>
   /// This class represents calling instructions for join instructions appointments
   /// </summary>
   public static class PeltanoAppointment
   {
      /// <summary>
      /// These are non-breaking spaces, so the indent is kept when the body text is reflowed.
      /// </summary>
      private const string IndentSpacer = "\u00A0\u00A0\u00A0";
      private const string CountryCodeResourcePrefix = "_country_code_";

      // constants for replacing and inserting data in calling instructions
      private const string LocationUrl = "https://call.{1}/extension/{0}";
      private const string AdditionalNumbersUrl = "https://call.conference.example/numbers";

      // storage for replacing body while preserving edits
      private static string _priorCallingInstructions = String.Empty;
      private static string _priorPrefix = String.Empty;

      /// <summary>
      /// Action to create a new scheduled meeting appointment using an existing meeting room
      /// </summary>
      /// <returns></returns>
      public static async Task ScheduleMeeting( bool useDefaultMeetingRoom, bool createNewAppointment = true )
      {
         // if there's no credential present show a message and don't continue
         if ( !SettingsManager.CredentialsPresent )
         {
            ShowCredentialsNeededWarning();
            return;
         }

         // get meeting room from a dialog or setting
         var meetWithSelection = SelectMeetingRoom( useDefaultMeetingRoom );

         // dialog was cancelled
         if ( meetWithSelection == null || meetWithSelection == Properties.Resources.Cancel )
         {
            return;
         }

         bool meetingHasPasscode = false;
         bool meetingIsOwn = false;
         string meetingPasscode = null;

         string meetWithName;
         var phoneExtension = string.Empty;

         // get the phone extension and if there is a pin or own the meeting room
         if ( meetWithSelection == Properties.Resources.MeetingTypeCallMe )
         {
            meetWithName = await PeltanoCloudApi.GetMyName();
            phoneExtension = await PeltanoCloudApi.GetMyPhoneExtension();
         }
         else
         {
            meetWithName = meetWithSelection;
            phoneExtension = await PeltanoCloudApi.GetPhoneExtension( meetWithName );
            // These are separate sequential service calls for the same extension. The passcode
            // text is fetched even when the room reports no pin.
            meetingHasPasscode = await PeltanoCloudApi.MeetingRoomHasPin( phoneExtension );
            meetingIsOwn = await PeltanoCloudApi.MeetingRoomIsOwnedByCurrentUser( phoneExtension );
            meetingPasscode = await PeltanoCloudApi.GetMeetingRoomPin( phoneExtension );

         }

         var numbers = await PeltanoCloudApi.InboundPreferredNumbers();

         FillAppointment( meetWithName, phoneExtension, meetingHasPasscode, meetingIsOwn, meetingPasscode, createNewAppointment, numbers );

      }

      public static async Task CreateMeeting( bool createNewAppointment = true )
      {
         // if there's no credential present show a message and don't continue
         if ( !SettingsManager.CredentialsPresent )
         {
            ShowCredentialsNeededWarning();
            return;

         }

         // show a dialog to get information about the meeting room to be created
         var createMeetingDialogResult = WindowHelper.WpfShowDialog<CreateMeeting>();

         if ( createMeetingDialogResult != true )
         {
            return;
         }

         // The dialog result was true, so the view is expected to be the dialog that was just
         // shown. A different type would make this null.
         var createMeetingView = WindowHelper.CurrentDialog as CreateMeeting;
         var meetingName = createMeetingView.MeetingName;
         var meetingDescription = createMeetingView.MeetingDescription;
         var meetingPasscode = createMeetingView.MeetingPasscode;

         var meetingRoom = await PeltanoCloudApi.CreateMeeting( meetingName, meetingDescription, meetingPasscode );

         // bail out if the call failed
         if ( meetingRoom == null )
         {
            return;
         }

         // get values from gioven meeting room
         var meetWithName = meetingRoom.title;
         var phoneExtension = meetingRoom.connectionsId;
         // A whitespace-only pin counts as no passcode. The room created here is always treated as
         // the user's own, so its passcode can be shown.
         var meetingHasPasscode  = !string.IsNullOrWhiteSpace( meetingRoom.pin );
         var meetingIsOwn = true;
         meetingPasscode = meetingRoom.pin;

         var numbers = await PeltanoCloudApi.InboundPreferredNumbers();
         FillAppointment( meetWithName, phoneExtension, meetingHasPasscode, meetingIsOwn, meetingPasscode, createNewAppointment, numbers );
      }

      // this is where the calling instructions are assembled, and the appointment is filled and displayed
      private static void FillAppointment( string meetWithName, string phoneExtension, bool meetingHasPasscode, bool meetingIsOwn, string meetingPasscode, bool createNewAppointment, IList<InboundPreferredNumber> optionalNumbers )
      {
         // construct a URL
         var location = string.Format( LocationUrl, phoneExtension, SettingsManager.Current.Domain );

         var callingInstructions = CallingInstructions( location, meetWithName, phoneExtension, meetingHasPasscode, meetingIsOwn, meetingPasscode, optionalNumbers );

         Microsoft.Office.Interop.Outlook.AppointmentItem appointment;

         // get an appointment appropriate for what we are doing
         if ( createNewAppointment || !ThisAddIn.Instance.CurrentAppointmentIsValid )
         {
            appointment = ThisAddIn.Instance.NewAppointment;
         }
         else
         {
            appointment = ThisAddIn.Instance.CurrentAppointment;
         }

         // fill in the data
         if ( appointment != null )
         {
            appointment.Subject = string.Format( Properties.Resources.CallOnCloud, meetWithName );
            appointment.Location = location;
            // The flag passed here is the caller's request, not whether a new item was picked. An
            // invalid current appointment replaced by a new one still goes through the
            // preserve-edits path, which writes outright only if the new item's body is blank.
            PopulateAppointmentBody( appointment, callingInstructions, createNewAppointment );

            // display the appointment
            WindowHelper.ExecuteOnUiThread( () => appointment.Display() );
         }
         else
         {
            MessageBox.Show( Properties.Resources.CannotAccessAppointment, Properties.Resources.ProductName );
         }
      }

      /// <summary>
      /// Assemble calling instructions from components
      /// </summary>
      /// <param name="location"></param>
      /// <param name="meetWithName"></param>
      /// <param name="phoneExtension"></param>
      /// <param name="meetingHasPasscode"></param>
      /// <param name="meetingIsOwn"></param>
      /// <param name="meetingPasscode"></param>
      /// <param name="optionalNumbers"></param>
      /// <returns></returns>
      private static string CallingInstructions( string location, string meetWithName, string phoneExtension,
                                                 bool meetingHasPasscode, bool meetingIsOwn,
                                                 string meetingPasscode, IList<InboundPreferredNumber> optionalNumbers )
      {
         // avoid string business by using a builder
         var sb = new StringBuilder();

         sb.AppendLine( string.Format( Properties.Resources.YouAreInvitedToCall, meetWithName.Trim() ) );
         sb.AppendLine();
         sb.AppendLine( Properties.Resources.CallInByVideoHeader );

         // Passcode lines are written twice, once under the video header and once under the phone
         // header, so each section stands alone.
         AppendPasscodeData( meetingHasPasscode, meetingIsOwn, meetingPasscode, sb );

         // video section
         sb.AppendLine( IndentSpacer + location );
         sb.AppendLine();
         sb.AppendLine( string.Format( IndentSpacer + Properties.Resources.ConferenceRoomSystem, phoneExtension.Trim() ) );
         sb.AppendLine();
         sb.AppendLine( Properties.Resources.CallInByPhoneHeader );

         AppendPasscodeData( meetingHasPasscode, meetingIsOwn, meetingPasscode, sb );

         AddDialInNumbers(sb, phoneExtension, optionalNumbers);

         sb.AppendLine();
         sb.AppendLine( IndentSpacer + Properties.Resources.AdditionalNumbersHeader );
         sb.AppendLine( IndentSpacer + AdditionalNumbersUrl );

         sb.AppendLine();
         sb.AppendLine();
         sb.AppendLine( Properties.Resources.PeltanoSlogan );     

         return sb.ToString();
      }

      private static void AppendPasscodeData( bool meetingHasPasscode, bool meetingIsOwn, string meetingPasscode, StringBuilder callingInstructions )
      {
         // The protected notice is shown whenever the room has a passcode. The passcode itself is
         // shown only for the user's own room and only when it is not blank. Every branch ends the
         // line and adds a blank line after it.
         if ( meetingHasPasscode )
         {
            callingInstructions.Append( IndentSpacer + Properties.Resources.TheMeetingIsPasscodeProtected );

            if ( meetingIsOwn && !String.IsNullOrWhiteSpace( meetingPasscode ) )
            {
               callingInstructions.AppendLine( string.Format( Properties.Resources.MeetingPasscode, meetingPasscode.Trim() ) );
            }
            else
            {
               callingInstructions.AppendLine();
            }

            callingInstructions.AppendLine();
         }
      }

      // create a string of Extensions for the dial in numbers
      private static void AddDialInNumbers( StringBuilder callingInstructions, string phoneExtension, ICollection<InboundPreferredNumber> optionalNumbers )
      {
         // show a list of known preferred numbers
         if ( optionalNumbers != null && optionalNumbers.Count > 0 )
         {
            // iterate to get country name from a code and fill it in formatted text
            optionalNumbers.ToList().ForEach( number =>
                                                 {
                                                    // An unknown code, meaning no resource entry, falls
                                                    // back to showing the raw code.
                                                    var country = CountryNameFromCountryCode( number.countryCode );

                                                    callingInstructions.AppendLine( IndentSpacer + string.Format( Properties.Resources.OptionalNumberFormat, country, number.phoneNumber, phoneExtension ) );
                                                 } );
         }
         
         // show fixed text if we didn't show an optional number
         else
         {
            callingInstructions.AppendLine( IndentSpacer + string.Format( Properties.Resources.DialInExtensionUS, phoneExtension.Trim() ) );
         }

      }

      private static string CountryNameFromCountryCode( string countryCode )
      {
         // Resource keys have the form _country_code_ plus the code, for example _country_code_US.
         var resourceKey = CountryCodeResourcePrefix + countryCode;
         return Properties.Resources.ResourceManager.GetString( resourceKey ) ?? countryCode;
      }

      // put data in the appointment body but preserve edits
      private static void PopulateAppointmentBody( Microsoft.Office.Interop.Outlook.AppointmentItem appointment, string callingInstructions, bool newAppointment )
      {
         // Two line breaks separate a prefix from the instructions. A blank or whitespace-only
         // setting is still added as it stands, with no separator after it.
         var customInvitePrefix = SettingsManager.Current.CustomInvitePrefix + ( String.IsNullOrWhiteSpace( SettingsManager.Current.CustomInvitePrefix ) ? String.Empty : Environment.NewLine + Environment.NewLine );

         // just write the body if it is a new appointment, or if the current body is empty
         if ( newAppointment || String.IsNullOrWhiteSpace( appointment.Body ) )
         {
            appointment.Body = customInvitePrefix + callingInstructions + Environment.NewLine;

            // save the instructions and prefix so we can replace appropriately if invited again and values are edited
            _priorCallingInstructions = callingInstructions;
            _priorPrefix = customInvitePrefix;
            return;
         }

         // detect a change in prefix, replace prefix with new one if necessary
         if ( appointment.Body.Contains( _priorPrefix ) && ( _priorPrefix != customInvitePrefix ) )
         {
            // replace the previous prefix with the new one, but only if there was a previous prefix
            if ( _priorPrefix.Length > 0 )
            {
               // Replace swaps every occurrence of the old prefix, so one that the user also typed
               // in their own text changes too. This branch runs only when the body contains the
               // old prefix, so the new one lands where the old one stood.
               appointment.Body = appointment.Body.Replace( _priorPrefix, customInvitePrefix );
            }
            else
            {
               // The prior prefix was empty, and every body contains the empty string, so a newly
               // configured prefix is placed at the very front of the existing body.
               appointment.Body = customInvitePrefix + appointment.Body;
            }
         }
         // The prefix is recorded even when the user later answers No below. The next run then
         // compares against the setting, not against what the body actually holds.
         _priorPrefix = customInvitePrefix;

         // replace without confirmation if the current calling instructions haven't been changed
         if ( _priorCallingInstructions.Length > 0 && appointment.Body.Contains( _priorCallingInstructions ) )
         {
            appointment.Body = appointment.Body.Replace( _priorCallingInstructions, callingInstructions );
            // The new text becomes the baseline for the next comparison. This state is static, so
            // it is shared across all appointments in the session, not kept per appointment.
            _priorCallingInstructions = callingInstructions;
            // don't need to replace the prefix because checks above would already have indicated it 
            return;
         }

         // body contains edits made by user. ask about overwriting.
         {
            // Yes overwrites the whole body, including anything the user added around the
            // instructions. Any other result leaves the body and the stored instructions
            // untouched.
            switch ( MessageBox.Show( Properties.Resources.MeetingRoomChangingText,
                                      Properties.Resources.ProductName,
                                      MessageBoxButton.YesNo,
                                      MessageBoxImage.Question ) )
            {
               case MessageBoxResult.Yes:
                  appointment.Body = customInvitePrefix + callingInstructions + Environment.NewLine;
                  break;
               case MessageBoxResult.No:
                  return;
            }
         }

         // This is reached only after Yes, because No returns first. The stored instructions then
         // match what was just written.
         _priorCallingInstructions = callingInstructions;
      }

      #region Local methods

      /// <summary>
      ///  Determine whether to use default meeting room, or ask with a dialog
      /// </summary>
      /// <param name="useDefaultMeetingRoom"></param>
      /// <returns></returns>
      private static string SelectMeetingRoom( bool useDefaultMeetingRoom )
      {
         string selection;

         // get a dialog to choose a meeting room
         if ( !useDefaultMeetingRoom )
         {
            var chooseMeetingDialogResult = WindowHelper.WpfShowDialog<ChooseMeetingRoom>();

            if ( chooseMeetingDialogResult != true )
            {
               return null;
            }

            var chooseMeetingRoomView = WindowHelper.CurrentDialog as ChooseMeetingRoom;
            // If the current dialog cannot be read as the chooser view, the configured default
            // room is used.
            selection = chooseMeetingRoomView == null ? SettingsManager.Current.DefaultMeetingRoom : chooseMeetingRoomView.SelectedRoom;
         }

         // bail out and show a warning if default meeting room is needed but not set
         else if ( String.IsNullOrEmpty( SettingsManager.Current.DefaultMeetingRoom ) )
         {
            ShowDefaultMeetingRoomNotSet();
            return null;
         }

         // just get the default meeting room
         else
         {
            selection = SettingsManager.Current.DefaultMeetingRoom;
         }

         return selection;
      }

      #endregion Local methods

      #region Utilities

      static void ShowDefaultMeetingRoomNotSet()
      {
         MessageBox.Show( Properties.Resources.DefaultMeetingRoomNotSetText, Properties.Resources.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand );
      }

      static void ShowCredentialsNeededWarning()
      {
         MessageBox.Show( Properties.Resources.CredentialsNeededText, Properties.Resources.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning );
      }

      #endregion Utilities
   }
}
