// Plays Outlook's part and no more: it makes the stand-in Application, starts the add-in, reads the
// ribbon's markup, and clicks the button named on the command line (in an open appointment's window
// with --open).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Peltano.Cloud.Outlook.AddIn;

namespace Peltano.Cloud.Outlook.Example
{
    internal static class Program
    {
        /// <summary>
        /// Returns 0 after listing the buttons, or once the clicked callback and all it started are
        /// done. Returns 2 when no button has the id and 1 when the callback throws. The id is the
        /// first argument not starting with --, so "--open X" and "X --open" both click X.
        /// </summary>
        private static int Main(string[] args)
        {
            var application = new Application();
            var addIn = new ThisAddIn();
            // Startup comes first: it keeps the Application that ThisAddIn's NewAppointment and
            // CurrentAppointment read, and sets Instance.
            addIn.Startup(application);
            var ribbon = addIn.CreateRibbonExtensibilityObject();

            var open = args.Contains("--open");
            if (open)
            {
                // An appointment that the user opened and wrote in
                var appointment = (AppointmentItem)application.CreateItem(OlItemType.olAppointmentItem);
                appointment.Body = "Agenda: next quarter's budget";
                appointment.Display();
            }

            var markup = XDocument.Parse(ribbon.GetCustomUI(open ? "Microsoft.Outlook.Appointment" : "Microsoft.Outlook.Explorer"));
            // Matched by local name so the buttons are found whatever XML namespace the markup
            // declares.
            var buttons = markup.Descendants().Where(element => element.Name.LocalName == "button").ToList();

            var id = args.FirstOrDefault(arg => !arg.StartsWith("--"));
            if (id == null)
            {
                buttons.ForEach(b => Console.WriteLine("{0}: {1}", b.Attribute("id").Value, b.Attribute("label").Value));
                return 0;
            }

            var button = buttons.FirstOrDefault(b => b.Attribute("id").Value == id);
            if (button == null)
            {
                Console.Error.WriteLine("The ribbon has no button " + id);
                return 2;
            }

            var control = new RibbonControl { Context = application.ActiveWindow() };
            // The onAction attribute names the callback, found by name among the ribbon object's
            // public methods.
            var callback = ribbon.GetType().GetMethod(button.Attribute("onAction").Value);
            try
            {
                // Most callbacks are async void. Under this context each counts itself in with
                // OperationStarted and out with OperationCompleted, and its awaits resume through
                // Post. An exception it throws is posted here too, so it surfaces from Run and is
                // caught below.
                MessageLoop.Run(() => callback.Invoke(ribbon, new object[] { control }));
            }
            catch (System.Exception e)
            {
                // GetBaseException unwraps the TargetInvocationException in which Invoke wraps a
                // synchronous throw.
                Console.Error.WriteLine(e.GetBaseException().Message);
                return 1;
            }
            return 0;
        }

        private class RibbonControl : IRibbonControl
        {
            public object Context { get; set; }
        }

        /// <summary>
        /// Outlook's UI thread: it runs what is posted to it until the callbacks it started are done.
        /// </summary>
        private class MessageLoop : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private int _operations;

            public static void Run(Action action)
            {
                var loop = new MessageLoop();
                SetSynchronizationContext(loop);
                // Holds the count at 1 until the action has run. For a synchronous callback, 1
                // drops to 0 at the posted OperationCompleted and the loop ends. For an async one
                // the count goes 1, then 2 as it starts, 1 after the post and 0 when it finishes.
                // Without this line a synchronous callback would never end the loop.
                loop.OperationStarted();
                loop.Post(_ => action(), null);
                loop.Post(_ => loop.OperationCompleted(), null);
                // Blocks while the queue is empty and ends once CompleteAdding has been called and
                // the queue has drained.
                foreach (var next in loop._queue.GetConsumingEnumerable())
                {
                    next();
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Add(() => d(state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref _operations);
            }

            public override void OperationCompleted()
            {
                if (Interlocked.Decrement(ref _operations) == 0)
                {
                    _queue.CompleteAdding();
                }
            }
        }
    }
}
