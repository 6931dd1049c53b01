using System.Windows.Threading;
using Microsoft.Office.Interop.Outlook;

using Peltano.Cloud.Outlook.AddIn.Utility;

namespace Peltano.Cloud.Outlook.AddIn
{
   /// <summary>
   /// The class Outlook starts: it is handed Outlook's Application at startup, and Outlook asks it
   /// for the add-in's ribbon.
   /// </summary>
   public class ThisAddIn
   {
      private Application _application;

      public static ThisAddIn Instance { get; private set; }

      public void Startup( Application application )
      {
         _application = application;
         // Outlook starts the add-in on its UI thread
         WindowHelper.UiDispatcher = Dispatcher.CurrentDispatcher;
         Instance = this;
      }

      public AppointmentItem NewAppointment
      {
         get { return _application.CreateItem( OlItemType.olAppointmentItem ) as AppointmentItem; }
      }

      /// <summary>
      /// The appointment open in the active window, or null when that window shows no appointment.
      /// </summary>
      public AppointmentItem CurrentAppointment
      {
         get { return ( _application.ActiveWindow() as Inspector )?.CurrentItem as AppointmentItem; }
      }

      public bool CurrentAppointmentIsValid
      {
         get { return CurrentAppointment != null; }
      }
   }
}
