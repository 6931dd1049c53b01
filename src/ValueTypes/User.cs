/*
 * Holds a user account's identity, contact, location, status and permission fields, and lets the
 * user act as a meeting location titled by the user name.
 */
namespace Peltano.Cloud.Outlook.AddIn.ValueTypes
{
    public class User : IMeetingLocation
    {
        #region Data member
        public string connectionsId { get; set; }
        public string email { get; set; }
        public string userName { get; set; }
        public string extension { get; set; }
        /// <summary>
        /// These nullable flags keep an unset value (null) apart from false.
        /// </summary>
        public bool? enabled { get; set; }
        public string lastCallDate { get; set; }
        public string creationDate { get; set; }
        public bool? isApproved { get; set; }
        public bool? isConfirmed { get; set; }
        public string cancellationDate { get; set; }
        public string usageType { get; set; }
        public bool? isAdmin { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string language { get; set; }
        public string mobilePhoneNumber { get; set; }
        public string officePhoneNumber { get; set; }
        public bool? vcRecordingEnabled { get; set; }
        public string accountType { get; set; }
        /// <summary>
        /// Reads return userName and the setter discards its value, so assigning title changes
        /// nothing; the listed title follows userName only.
        /// </summary>
        public string title
        {
            get
            {
                return userName;
            }

            set
            {
            }
        }
        #endregion



    }
}
