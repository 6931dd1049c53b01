using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

using Peltano.Cloud.Outlook.AddIn.Utility;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;

namespace Peltano.Cloud.Outlook.AddIn
{
   /// <summary>
   /// The add-in's ribbon, shown in Outlook's main window and in item windows. Its buttons start the
   /// add-in's jobs.
   /// </summary>
   public class Ribbon : IRibbonExtensibility
   {
      public string GetCustomUI( string RibbonID )
      {
         using ( var reader = new StreamReader( typeof( Ribbon ).Assembly.GetManifestResourceStream( "Peltano.Cloud.Outlook.AddIn.Ribbon.xml" ) ) )
         {
            return reader.ReadToEnd();
         }
      }

      #region Ribbon callbacks

      public async void OnScheduleMeeting( IRibbonControl control )
      {
         await PeltanoAppointment.ScheduleMeeting( true, CreateNewAppointment( control ) );
      }

      public async void OnChooseRoom( IRibbonControl control )
      {
         await PeltanoAppointment.ScheduleMeeting( false, CreateNewAppointment( control ) );
      }

      public async void OnCreateMeeting( IRibbonControl control )
      {
         await PeltanoAppointment.CreateMeeting( CreateNewAppointment( control ) );
      }

      public void OnSettings( IRibbonControl control )
      {
         WindowHelper.WpfShowDialog<Views.Settings>();
      }

      public void OnSignIn( IRibbonControl control )
      {
         WindowHelper.WpfShowDialog<Views.Credentials>();
      }

      public void OnSignOut( IRibbonControl control )
      {
         PeltanoCloudApi.Logout();
      }

      #endregion Ribbon callbacks

      /// <summary>
      /// In Outlook's main window a new appointment is filled; in an item's window, the item open there.
      /// </summary>
      private static bool CreateNewAppointment( IRibbonControl control )
      {
         return !( control.Context is Inspector );
      }
   }
}
