/*
 * Holds a meeting room's settings, activity counts and dates, and its owner's and lecturer's
 * details, and acts as a meeting location whose title is stored directly.
 */
namespace Peltano.Cloud.Outlook.AddIn.ValueTypes
{
  public class MeetingRoom : IMeetingLocation {

    public string connectionsId { get; set; }

    public string pin { get; set; }

    /// <summary>
    /// Unlike Device and User, title here is a plain stored property, so a written value is kept
    /// and read back.
    /// </summary>
    public string title { get; set; }

    /// <summary>
    /// The nullable counts and flags stay null until a value is assigned.
    /// </summary>
    public int? maxParticipants { get; set; }

    public string extension { get; set; }

    public bool? enabled { get; set; }

    public string lastCallDate { get; set; }

    public int? maxInactiveMeetingDays { get; set; }

    public string description { get; set; }

    public string creationDate { get; set; }

    public string startTimeMillis { get; set; }

    public int? numParticipants { get; set; }

    public string ownerConnectionsId { get; set; }

    public string ownerEmail { get; set; }

    public string ownerUserName { get; set; }

    public string ownerAccountType { get; set; }

    public string lecturerConnectionsId { get; set; }

    public string lecturerEmail { get; set; }

    public string lecturerUserName { get; set; }

    public string lecturerAccountType { get; set; }
  }
}
