// Stand-in for Outlook's interop assembly: Outlook is the host program and is not rebuilt. It holds
// only the members that the add-in calls; Display() prints the appointment instead of opening a window.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olAppointmentItem = 1
    }

    public class Application
    {
        private object _activeWindow = new Explorer();

        public object CreateItem(OlItemType ItemType)
        {
            return new AppointmentItem(this);
        }

        /// <summary>The main window (an Explorer), or the Inspector of the item last displayed.</summary>
        public object ActiveWindow()
        {
            return _activeWindow;
        }

        internal void Activate(object window)
        {
            _activeWindow = window;
        }
    }

    /// <summary>Outlook's main window.</summary>
    public class Explorer
    {
    }

    /// <summary>The window of one open item.</summary>
    public class Inspector
    {
        internal Inspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; }
    }

    public class AppointmentItem
    {
        private readonly Application _application;

        internal AppointmentItem(Application application)
        {
            _application = application;
        }

        public string Subject { get; set; }

        public string Location { get; set; }

        public string Body { get; set; }

        public void Display()
        {
            _application.Activate(new Inspector(this));
            Console.WriteLine("Subject: " + Subject);
            Console.WriteLine("Location: " + Location);
            Console.WriteLine(Body);
        }
    }
}
