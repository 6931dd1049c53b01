/*
 * Both tests start the add-in on a new Application. The first parses the Explorer ribbon markup
 * and checks by reflection that each onAction name resolves to a callback method. The second
 * checks that the current appointment becomes valid once a new appointment is displayed.
 */
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Peltano.Cloud.Outlook.AddIn.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void EveryCallbackInTheRibbonsMarkupTakesTheClickedControl()
        {
            var addIn = new ThisAddIn();
            addIn.Startup(new Application());
            var ribbon = addIn.CreateRibbonExtensibilityObject();

            var callbacks = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer")).Descendants()
                                     .Select(element => (string)element.Attribute("onAction"))
                                     .Where(name => name != null).ToList();

            Assert.Equal(6, callbacks.Count);
            foreach (var name in callbacks)
            {
                // Passing the parameter-type array makes GetMethod match only an overload taking
                // exactly one IRibbonControl. A callback declared without it yields null and
                // fails, with its name as the message.
                var callback = ribbon.GetType().GetMethod(name, new[] { typeof(IRibbonControl) });
                Assert.True(callback != null && callback.IsPublic && callback.ReturnType == typeof(void), name);
            }
        }

        [Fact]
        public void TheCurrentAppointmentIsTheOneOpenInTheActiveWindow()
        {
            var addIn = new ThisAddIn();
            addIn.Startup(new Application());
            Assert.False(addIn.CurrentAppointmentIsValid);

            var appointment = addIn.NewAppointment;
            appointment.Display();

            Assert.True(addIn.CurrentAppointmentIsValid);
            Assert.Same(appointment, addIn.CurrentAppointment);
        }
    }
}
