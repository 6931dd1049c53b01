/*
 * Holds a device's identity, pairing, firmware, network and registration fields, and lets the
 * device act as a meeting location titled by its system name.
 */
namespace Peltano.Cloud.Outlook.AddIn.ValueTypes {
  public class Device : IMeetingLocation {

    public string connectionsId { get; set; }

    public string usageType { get; set; }

    public string serialNumber { get; set; }

    public bool? enabled { get; set; }

    public string platform { get; set; }

    public string pairingToken { get; set; }

    public string pairingTimeMillis { get; set; }

    public string amsStatus { get; set; }

    public string currentFirmwareVersion { get; set; }

    public string targetFirmwareVersion { get; set; }

    public string systemName { get; set; }

    public string userExtension { get; set; }

    public string remoteIP { get; set; }

    public string localIP { get; set; }

    public string regStatus { get; set; }

    #region Reusable part
    /// <summary>
    /// Reads return systemName and writes are discarded, so assigning title changes nothing; set
    /// systemName to change the listed title.
    /// </summary>
    public string title
    {
      get
      {
        return systemName;
      }
      set
      {
      }
    }
    #endregion

  }
}
