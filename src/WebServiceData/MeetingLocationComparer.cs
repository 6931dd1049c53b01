/*
 * Treats two meeting locations as equal when their connectionsId values match, so hash-based
 * collections can deduplicate locations by that field.
 */
using System.Collections.Generic;
using Peltano.Cloud.Outlook.AddIn.ValueTypes;

namespace Peltano.Cloud.Outlook.AddIn.WebServiceData
{
    class MeetingLocationComparer : EqualityComparer<IMeetingLocation>
    {
        public override bool Equals(IMeetingLocation x, IMeetingLocation y)
        {
            return x.connectionsId == y.connectionsId;
        }

        public override int GetHashCode(IMeetingLocation obj)
        {
            if (obj == null)
            {
                // A null location hashes to zero instead of throwing.
                return 0;
            }

            return obj.connectionsId.GetHashCode();
        }
    }
}
