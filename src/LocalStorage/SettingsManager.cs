using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Peltano.Cloud.Outlook.AddIn.Properties;

namespace Peltano.Cloud.Outlook.AddIn.LocalStorage
{
    /// <summary>
    /// Keeps the user's settings in one file under the user's application data folder.
    /// </summary>
    public static class SettingsManager
    {
        /// <summary>
        /// Cookies are written field by field, since a cookie whose Port property is set back, even
        /// to an empty string, is no longer sent to other ports.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
            Formatting = Formatting.Indented
        };

        private static UserSettings _current;

        /// <summary>
        /// The settings, read from the user's settings file on first use.
        /// </summary>
        public static UserSettings Current
        {
            get { return _current ?? (_current = Load()); }
        }

        /// <summary>
        /// True when a sign-in has been saved: a password, or for a single sign-on user, who has
        /// no password, the saved session cookies.
        /// </summary>
        public static bool CredentialsPresent
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Current.UserId)
                       && (!string.IsNullOrEmpty(Current.Password) || (Current.Cookies != null && Current.Cookies.Count > 0));
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Current, JsonSettings));
        }

        /// <summary>
        /// Resets the default meeting room to the user's own room, the first entry of every room
        /// list, and returns that entry.
        /// </summary>
        public static string ResetDefaultMeetingRoom()
        {
            return Current.DefaultMeetingRoom = Resources.MeetingTypeCallMe;
        }

        internal static UserSettings Load()
        {
            return File.Exists(FilePath)
                       ? JsonConvert.DeserializeObject<UserSettings>(File.ReadAllText(FilePath), JsonSettings)
                       : new UserSettings();
        }

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    "Peltano", "Outlook AddIn", "settings.json");
            }
        }
    }

    public class UserSettings
    {
        public string Domain { get; set; } = "conference.example";
        public string UserId { get; set; }
        public string Password { get; set; }
        public string DefaultMeetingRoom { get; set; }
        public string CustomInvitePrefix { get; set; }
        public bool ForceNonSso { get; set; }
        /// <summary>
        /// The session cookies of a single sign-on, or null.
        /// </summary>
        public List<Cookie> Cookies { get; set; }
    }
}
