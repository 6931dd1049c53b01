/*
 * These tests exercise SettingsManager.Current: saving and loading settings and cookies, deciding
 * whether credentials are present, and resetting the default room. One test also checks that
 * cookies can be listed from a container. Parallel runs are turned off for the assembly, so tests
 * that touch the shared settings run one at a time. xUnit runs the constructor before each test;
 * it points the settings folder at a fresh temporary directory and clears the user, password and
 * cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Properties;
using Peltano.Cloud.Outlook.AddIn.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peltano.Cloud.Outlook.AddIn.Tests
{
    public class SettingsManagerTests
    {
        public SettingsManagerTests()
        {
            // Mono puts the application data folder under XDG_CONFIG_HOME
            var folder = Path.Combine(Path.GetTempPath(), "peltano-settings-" + Guid.NewGuid().ToString("N"));
            // Each test instance gets its own GUID-named folder, so a file saved by one test is
            // not present for the next.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            // Only these three are cleared here; DefaultMeetingRoom and ForceNonSso keep whatever
            // an earlier test set.
            SettingsManager.Current.UserId = null;
            SettingsManager.Current.Password = null;
            SettingsManager.Current.Cookies = null;
        }

        [Fact]
        public void SavedSettingsAreReadBackFromTheFile()
        {
            SettingsManager.Current.UserId = "ann@conference.example";
            SettingsManager.Current.DefaultMeetingRoom = "Board Room";
            SettingsManager.Current.ForceNonSso = true;
            SettingsManager.Current.Cookies = new List<Cookie> { new Cookie("CLIENT", "abc", "/api", "manage.conference.example") };
            SettingsManager.Save();

            var loaded = SettingsManager.Load();

            Assert.Equal("ann@conference.example", loaded.UserId);
            Assert.Equal("Board Room", loaded.DefaultMeetingRoom);
            // Domain is never set by the test; it is expected to come from UserId after the @,
            // giving conference.example.
            Assert.Equal("conference.example", loaded.Domain);
            Assert.True(loaded.ForceNonSso);
            var cookie = Assert.Single(loaded.Cookies);
            Assert.Equal("CLIENT", cookie.Name);
            Assert.Equal("abc", cookie.Value);
            Assert.Equal("manage.conference.example", cookie.Domain);
            var container = new CookieContainer();
            container.Add(cookie);
            // Looking the loaded cookie up by a URL under its domain and the /api path checks that
            // Domain and Path survived the round trip, not just Name and Value.
            Assert.Equal("abc", container.GetCookies(new Uri("https://manage.conference.example/api/logout"))["CLIENT"].Value);
        }

        [Fact]
        public void CredentialsArePresentWithAPasswordOrSingleSignOnCookies()
        {
            // This is false at the start because the constructor cleared user, password and
            // cookies.
            Assert.False(SettingsManager.CredentialsPresent);

            SettingsManager.Current.UserId = "ann@conference.example";
            Assert.False(SettingsManager.CredentialsPresent);

            SettingsManager.Current.Password = "secret";
            Assert.True(SettingsManager.CredentialsPresent);

            SettingsManager.Current.Password = "";
            SettingsManager.Current.Cookies = new List<Cookie> { new Cookie("CLIENT", "abc", "/", "manage.conference.example") };
            Assert.True(SettingsManager.CredentialsPresent);
        }

        [Fact]
        public void ResettingTheDefaultRoomSelectsTheUsersOwnRoom()
        {
            SettingsManager.Current.DefaultMeetingRoom = "Gone Room";

            // The reset both returns and stores the call-me meeting type resource, replacing
            // whatever room name was set.
            Assert.Equal(Resources.MeetingTypeCallMe, SettingsManager.ResetDefaultMeetingRoom());
            Assert.Equal(Resources.MeetingTypeCallMe, SettingsManager.Current.DefaultMeetingRoom);
        }

        [Fact]
        public void CookiesThatAServerSetsAreListed()
        {
            var container = new CookieContainer();
            container.SetCookies(new Uri("https://manage.conference.example/api/login"), "CLIENT=abc; path=/");
            container.SetCookies(new Uri("https://manage.conference.example/api/login"), "KEY=def; path=/; secure");
            // This cookie comes from a different host with an explicit .conference.example domain.
            // The expected count of three shows that List gathers cookies across domains, not just
            // for one URL.
            container.SetCookies(new Uri("https://login.conference.example/ls/getcookie"), "SSO=xyz; domain=.conference.example; path=/");

            var cookies = CookieContainerHelper.List(container);

            Assert.Equal(3, cookies.Count);
            Assert.Contains(cookies, c => c.Name == "CLIENT" && c.Value == "abc");
            Assert.Contains(cookies, c => c.Name == "KEY" && c.Value == "def");
            Assert.Contains(cookies, c => c.Name == "SSO" && c.Value == "xyz");
        }
    }
}
