/*
 * Holds a user's call-me details: a status code, dial strings for several calling methods, the
 * primary and preferred inbound phone numbers, and display data, with each preferred number giving
 * an id, country code and number.
 */
using System.Collections.Generic;

namespace Peltano.Cloud.Outlook.AddIn.ValueTypes
{
    public class UserAccountCallMeDetails
    {
#pragma warning disable 0649
        /// <summary>
        /// Warning 0649, a field never assigned, is turned off because this code never writes these
        /// public fields itself.
        /// </summary>
        public string statusCode;
        public string connectionsID;
        public string cscDialString;
        public string lyncGWDialString;
        public string h323DialString;
        public string sipDialString;
        public string pstnPrimaryNumber;
        public string pstnAvailableInboundNumbersURL;
        public string userExtension;
        public string cssTargetIP;
        public string displayName;
        public string type;
        public List<InboundPreferredNumber> pstnInboundPreferredNumbers;
#pragma warning restore 0649
    }

    public class InboundPreferredNumber
    {
#pragma warning disable 0649
        public string id;
        public string countryCode;
        public string phoneNumber;
#pragma warning restore 0649
    }
}
