using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.ValueTypes;
using Peltano.Cloud.Outlook.AddIn.WebServiceData;
using Xunit;

namespace Peltano.Cloud.Outlook.AddIn.Tests
{
    /// <summary>
    /// Runs against the cloud service's stand-in (stubs/CloudService), which test.sh starts.
    /// </summary>
    public class CloudApiTests
    {
        /// <summary>
        /// The helpers at the end send their calls here themselves, bypassing PeltanoCloudApi.
        /// </summary>
        private const string Api = "https://manage.conference.example/api/";

        public CloudApiTests()
        {
            // Sign-out saves the settings: to a file of the test's own
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "peltano-settings-" + Guid.NewGuid().ToString("N")));
            // The sign-in kind check passes through WPF message boxes, which Mono cannot load
            SettingsManager.Current.ForceNonSso = true;
            SettingsManager.Current.UserId = "ann@conference.example";
            SettingsManager.Current.Password = "ann-secret";
            // With no saved cookies, the sign-in rests on the password alone.
            SettingsManager.Current.Cookies = null;
        }

        [Fact]
        public async Task PasswordSignIn()
        {
            Assert.True(await PeltanoCloudApi.Login("conference.example", "ann@conference.example", "ann-secret", true));
        }

        [Fact]
        public async Task MeetingLocationsAreTheRoomsNonPersonalUsersAndSharedDevicesEachOnce()
        {
            var locations = (await PeltanoCloudApi.GetMeetingLocations(true)).ToList();
            var titles = locations.Select(location => location.title).ToList();

            Assert.Subset(new HashSet<string>(titles), new HashSet<string> { "Board Room", "Sales Room", "Open Room", "Reception", "Lobby Screen" });
            Assert.DoesNotContain("Ann Archer", titles);
            Assert.DoesNotContain("Ann's Desk Phone", titles);
            Assert.DoesNotContain("Other Room", titles);
            // The distinct count equals the full count only when no connectionsId appears twice.
            Assert.Equal(locations.Count, locations.Select(location => location.connectionsId).Distinct().Count());
        }

        [Fact]
        public async Task ACreatedRoomIsListedAndOwned()
        {
            var title = "Room " + Guid.NewGuid().ToString("N").Substring(0, 8);

            var room = await PeltanoCloudApi.CreateMeeting(title, "Weekly review", "2468");

            Assert.False(string.IsNullOrEmpty(room.connectionsId));
            Assert.Equal("2468", room.pin);
            var listed = (await PeltanoCloudApi.GetMeetingLocations(true)).OfType<MeetingRoom>().Single(r => r.title == title);
            Assert.Equal(room.connectionsId, listed.connectionsId);
            Assert.True(await PeltanoCloudApi.MeetingRoomIsOwnedByCurrentUser(room.connectionsId));
        }

        [Fact]
        public async Task PasscodeAndOwnerOfOnesOwnRoomAndAnothers()
        {
            // Board Room, Sales Room and Open Room; GetPhoneExtension names a WPF message box
            const string own = "2001", others = "2002", open = "2003";
            await PeltanoCloudApi.GetMeetingLocations(true);

            Assert.True(await PeltanoCloudApi.MeetingRoomHasPin(own));
            Assert.True(await PeltanoCloudApi.MeetingRoomIsOwnedByCurrentUser(own));
            Assert.Equal("4321", await PeltanoCloudApi.GetMeetingRoomPin(own));
            Assert.True(await PeltanoCloudApi.MeetingRoomHasPin(others));
            Assert.False(await PeltanoCloudApi.MeetingRoomIsOwnedByCurrentUser(others));
            Assert.False(await PeltanoCloudApi.MeetingRoomHasPin(open));
        }

        [Fact]
        public async Task CallMeIsTheUsersOwnNameAndExtension()
        {
            await PeltanoCloudApi.Login("conference.example", "ann@conference.example", "ann-secret", true);

            Assert.Equal("Ann Archer", await PeltanoCloudApi.GetMyName());
            Assert.Equal("1001", await PeltanoCloudApi.GetMyPhoneExtension());

            // Another account signs in, as the sign-in dialog does it: its own name and extension
            SettingsManager.Current.UserId = "olga@other.example";
            Assert.True(await PeltanoCloudApi.Login("conference.example", "olga@other.example", "olga-secret", true));
            Assert.Equal("Olga Ott", await PeltanoCloudApi.GetMyName());
            Assert.Equal("1101", await PeltanoCloudApi.GetMyPhoneExtension());
            // Ends Olga's session before the next test, whose constructor sets only Ann's settings
            // back.
            PeltanoCloudApi.Logout();
        }

        [Fact]
        public async Task PreferredDialInNumbers()
        {
            var numbers = await PeltanoCloudApi.InboundPreferredNumbers();

            // Assert.Equal compares the sequences in order, so the numbers must come in the order
            // the service lists them.
            Assert.Equal(new[] { "US +1 555 0100", "DE +49 30 5550100" }, numbers.Select(n => n.countryCode + " " + n.phoneNumber));
        }

        [Fact]
        public async Task SignOutEndsTheSessionAndTheNextCallSignsInAgain()
        {
            // A saved session, as a single sign-on leaves it
            var session = SignIn("ann@conference.example", "ann-secret");
            SettingsManager.Current.Password = null;
            // With no password, Login with null can only sign in through this saved cookie, as
            // CredentialsPresent still holds through the cookie.
            SettingsManager.Current.Cookies = new List<Cookie> { session };
            Assert.True(await PeltanoCloudApi.Login("conference.example", "ann@conference.example", null, true));

            PeltanoCloudApi.Logout();

            // ET003 for the old cookie shows that the service itself dropped the session, not just
            // the add-in's settings.
            Assert.Contains("\"COD\":\"ET003\"", Get("getLoggedInUserAccount", session));
            Assert.Null(SettingsManager.Current.Cookies);
            SettingsManager.Current.Password = "ann-secret";
            // With the password back, this call succeeding shows that the first call after a
            // sign-out signs in again by itself.
            Assert.NotEmpty(await PeltanoCloudApi.InboundPreferredNumbers());
        }

        [Fact]
        public void SignOutRightAfterAStartEndsTheSavedSession()
        {
            var session = SignIn("ann@conference.example", "ann-secret");
            SettingsManager.Current.Cookies = new List<Cookie> { session };
            // Writes the cookie to the settings file under this test's own XDG_CONFIG_HOME folder.
            SettingsManager.Save();

            // A fresh start: the add-in's static state anew, its settings read from the file
            var start = AppDomain.CreateDomain("Fresh start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                start.DoCallBack(PeltanoCloudApi.Logout);
            }
            finally
            {
                // Unloaded in finally so the domain goes even when Logout throws.
                AppDomain.Unload(start);
            }

            Assert.Contains("\"COD\":\"ET003\"", Get("getLoggedInUserAccount", session));
        }

        private static Cookie SignIn(string login, string password)
        {
            var cookies = new CookieContainer();
            Get("login?login=" + Uri.EscapeDataString(login) + "&password=" + Uri.EscapeDataString(password), cookies);
            // The indexer gives null when the response set no CLIENT cookie.
            return cookies.GetCookies(new Uri(Api))["CLIENT"];
        }

        private static string Get(string command, Cookie session)
        {
            // A fresh container holding only the given cookie, so no other session of this process
            // is sent.
            var cookies = new CookieContainer();
            cookies.Add(session);
            return Get(command, cookies);
        }

        private static string Get(string command, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(Api + command);
            request.CookieContainer = cookies;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
