/*
 * Holds a meeting's title, description, PIN and the connections ids of its lecturer, moderator and
 * owner.
 */
namespace Peltano.Cloud.Outlook.AddIn.ValueTypes
{
  class Meeting
  {
    public string title { get; set; }
    public string description { get; set; }
    public string lecturerConnectionsId { get; set; }
    public string moderatorConnectionsId { get; set; }
    public string ownerConnectionsId { get; set; }
    public string pin { get; set; }
  }
}
