/*
 * Shared id-and-title shape implemented by devices, meeting rooms and users.
 */
namespace Peltano.Cloud.Outlook.AddIn.ValueTypes
{
  public interface IMeetingLocation
  {
    string connectionsId { get; set; }

    string title { get; set; }
  }
}
