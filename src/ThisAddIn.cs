using System.Windows.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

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

      /// <summary>
      /// The dispatcher of the thread that started the add-in, Outlook's UI thread.
      /// </summary>
      internal Dispatcher Dispatcher { get; private set; }

      public void Startup( Application application )
      {
         _application = application;
         // Outlook starts the add-in on its UI thread
         Dispatcher = Dispatcher.CurrentDispatcher;
         Instance = this;
      }

      /// <summary>
      /// Outlook asks for the ribbon that it shows.
      /// </summary>
      public IRibbonExtensibility CreateRibbonExtensibilityObject()
      {
         return new Ribbon();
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
