/*
 * Runs the game's online session and cloud save against a local game server that each test starts
 * on a free port. The constructor points Scenes at that port and hooks handlers that count cloud
 * replies, and Dispose quits the game, stops the server and undoes both. Until sleeps a
 * millisecond each frame so that real time passes while the server answers, and it measures game
 * time in frames. NewSession and SyncPeriod each wait for the running reply count to reach an
 * exact total, so every test tracks, in order, how many downloads, uploads and syncs it expects.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Dravetix.ColorRoad;
using GameServer;
using Host;
using JsonDiffPatchDotNet;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Session = SessionController.SessionState;

namespace Tests
{
    /// <summary>
    /// The online session (job 15) and the cloud save (job 16) against the game-server stand-in,
    /// which each test starts on a free port at Scenes.ServerAddress.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        readonly Server server;
        /// <summary>
        /// This is the port before the test, which Dispose puts back.
        /// </summary>
        readonly int defaultPort = Scenes.ServerPort;
        /// <summary>
        /// The running total of download, upload and sync replies since the constructor; the waits
        /// compare it with exact numbers.
        /// </summary>
        int cloudReplies;

        public OnlineTests()
        {
            // Port 0 asks for any free port, and the chosen one is read back from server.Port.
            server = new Server(Scenes.ServerAddress, 0);
            server.Start();
            Scenes.ServerPort = server.Port;
            var cns = ClientNetworkService.Instance;
            cns.ReplyDownloadCloudDocumentEvent += CountDownload;
            cns.ReplyUploadCloudDocumentEvent += Count;
            cns.ReplySyncCloudDocumentEvent += Count;
        }

        public void Dispose()
        {
            EngineHost.Quit();
            server.Stop();
            Scenes.ServerMode = ServerMode.LocalServer;
            Scenes.ServerPort = defaultPort;
            var cns = ClientNetworkService.Instance;
            cns.ReplyDownloadCloudDocumentEvent -= CountDownload;
            cns.ReplyUploadCloudDocumentEvent -= Count;
            cns.ReplySyncCloudDocumentEvent -= Count;
        }

        void Count(CloudStorageResult result) { cloudReplies++; }

        CloudDocumentPackage downloaded;

        void CountDownload(CloudStorageResult result, CloudDocumentPackage package) { cloudReplies++; downloaded = package; }

        /// <summary>Runs frames no faster than the stand-in answers, until done; false if the game time ran out.</summary>
        static bool Until(Func<bool> done, float seconds = 8f)
        {
            // The frame limit is the seconds divided by the frame time; for example, 8 seconds at
            // a frame time of 0.02 allows 400 frames.
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return done(); }, (int)(seconds / EngineHost.FrameTime));
        }

        static SessionController BootConnected(ServerMode mode)
        {
            Scenes.ServerMode = mode;
            GameRun.Boot(GameRun.NewSaveFolder());
            var session = ConnectionController.Instance.SessionController;
            // A session that is connected but not logged in reads as Logout.
            Assert.True(Until(() => session.CurrentState == Session.Logout), "not connected");
            return session;
        }

        /// <summary>Logs out and in again, until the cloud package is downloaded.</summary>
        void NewSession(SessionController session)
        {
            session.Logout();
            Assert.True(Until(() => session.CurrentState == Session.Logout));
            // Exactly one more reply is expected: the cloud download after logging in.
            int replies = cloudReplies + 1;
            session.Login();
            Assert.True(Until(() => cloudReplies == replies), "no cloud package downloaded");
        }

        /// <summary>One syncPeriod of game time, then the reply to what it sent.</summary>
        void SyncPeriod(int replies)
        {
            // One syncPeriod gives the cloud save its turn to send, and the wait then runs until
            // the total reaches replies.
            EngineHost.RunFor(CloudStorageService.Instance.syncPeriod);
            Assert.True(Until(() => cloudReplies == replies), "no cloud reply");
        }

        [Fact]
        public void RemoteServerSessionLogsInOutAndBackInAndRepliesReachTheirHandlers()
        {
            var session = BootConnected(ServerMode.RemoteServer);
            var game = ClientService.Instance;
            // In RemoteServer mode, the game's requests go through a proxy to the server.
            Assert.IsType<ServerServiceProxy>(game.ServerService);

            session.Login();
            // Login is answered later, so the state reads LoggingIn right after the call.
            Assert.Equal(Session.LoggingIn, session.CurrentState);
            Assert.True(Until(() => session.CurrentState == Session.Login));
            // The login request carries the device's unique identifier.
            Assert.Contains(SystemInfo.deviceUniqueIdentifier, server.Received("Login").Single());

            // The game's requests go to the server as well, and each reply is read by its own handler.
            uint? tutorialFlag = null;
            string playerFlag = null;
            Action<MissionResult, uint> onTutorialFlag = (result, flag) => tutorialFlag = flag;
            Action<SelectionResult, string> onPlayerFlag = (result, flag) => playerFlag = flag;
            game.ReplySetTutorialFlagEvent += onTutorialFlag;
            game.ReplyChangePlayerFlagEvent += onPlayerFlag;
            game.ServerService.SetTutorialFlag(5u);
            game.ServerService.ChangePlayerFlag("ICON_qizi_3");
            // The handlers are removed before any assert, so a failure does not leave them hooked
            // on the shared ClientService.
            bool answered = Until(() => playerFlag != null);
            game.ReplySetTutorialFlagEvent -= onTutorialFlag;
            game.ReplyChangePlayerFlagEvent -= onPlayerFlag;
            Assert.True(answered);
            Assert.Equal(5u, tutorialFlag);
            Assert.Equal("ICON_qizi_3", playerFlag);

            // The connection drops; once connected again the session logs back in with its token.
            server.DropClients();
            // The drop moves the session to Invalid, and the reconnect is given up to 20 seconds
            // to log in again.
            Assert.True(Until(() => session.CurrentState == Session.Invalid));
            Assert.True(Until(() => session.CurrentState == Session.Login, 20f));
            Assert.Contains("token1", server.Received("Reconnect").Single());

            session.Logout();
            Assert.True(Until(() => session.CurrentState == Session.Logout));
        }

        [Fact]
        public void CloudSaveUploadsTheSaveThenDiffsThatTheServerKeepsAndTheGameGoesOnOfflineWithoutIt()
        {
            var session = BootConnected(ServerMode.LocalServer);
            session.Login();
            Assert.True(Until(() => LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Online));
            // The first cloud reply is the download that follows the login.
            Assert.True(Until(() => cloudReplies == 1), "no cloud package downloaded");

            // The first period uploads the whole save, which is the second reply, and the player
            // document in it holds the UserID.
            SyncPeriod(2);
            var full = JObject.Parse(server.Received("UploadCloudDocument").Single());
            Assert.Contains(PlayerCharacter.Instance.PlayerMsg.UserID, (string)full["player"]["data"]);

            NewSession(session);
            // After a rename in a new session, the period sends a sync with a diff instead of a
            // full upload, making the fourth reply.
            ClientService.Instance.ServerService.SetUsername("阿强");
            SyncPeriod(4);
            var patch = JObject.Parse(server.Received("SyncCloudDocument").Single());
            var player = patch["player"];
            // The version moves forward with each diff.
            Assert.True((int)player["targetDocVersion"] > (int)player["sourceDocVersion"]);
            // The inventory did not change, so its diff is null.
            Assert.Null((string)patch["inventory"]["diff"]);
            // The hash is the MD5 of the server's document with the diff applied, lines ending in "\n".
            string patched = new JsonDiffPatch().Patch((string)full["player"]["data"], (string)player["diff"]).Replace("\r\n", "\n");
            Assert.Contains("阿强", patched);
            Assert.Equal(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(patched))), (string)player["hash"]);

            // The server keeps each diff: the next session diffs from there, and the one after gets the save back.
            NewSession(session);
            ClientService.Instance.ServerService.ChangePlayerFlag("ICON_qizi_4");
            SyncPeriod(6);
            // The second sync starts from the version the first one ended at, so the server kept
            // the first diff.
            Assert.Equal((int)player["targetDocVersion"], (int)JObject.Parse(server.Received("SyncCloudDocument")[1])["player"]["sourceDocVersion"]);
            NewSession(session);
            // The downloaded package must match the local save document for document: the same
            // version and the same JSON, compared as parsed tokens rather than as text.
            var local = DatabaseService.Instance.CreateDocumentPackage();
            foreach (var (saved, held) in new[] { (local.player, downloaded.player), (local.inventory, downloaded.inventory), (local.state, downloaded.state), (local.version, downloaded.version) })
            {
                Assert.Equal(saved.docVersion, held.docVersion);
                Assert.True(JToken.DeepEquals(JToken.Parse(saved.data), JToken.Parse(held.data)), held.data);
            }
            Assert.Contains("ICON_qizi_4", downloaded.player.data);

            // With the server gone, the game falls back to Offline and the session to Invalid. A
            // rename still works locally, and no errors are logged.
            server.Stop();
            Assert.True(Until(() => LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline));
            Assert.Equal(Session.Invalid, session.CurrentState);
            ClientService.Instance.ServerService.SetUsername("小明");
            GameRun.Frames();
            Assert.Equal("小明", PlayerCharacter.Instance.PlayerName);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SessionRefusesRequestsOutOfStateAndItsTimeoutsRestoreTheStateBefore()
        {
            var session = BootConnected(ServerMode.LocalServer);
            // Login is held unanswered. The second call is refused while the first is pending, so
            // only one request reaches the server.
            server.Unanswered.Add("Login");
            session.Login();
            session.Login();
            Assert.True(Until(() => server.Received("Login").Length == 1));
            // When the timeout runs out, the state goes back to Logout and no new request is sent.
            EngineHost.RunFor(session.timeout + 1f);
            Assert.Equal(Session.Logout, session.CurrentState);
            Assert.Single(server.Received("Login"));

            server.Unanswered.Clear();
            session.Login();
            Assert.True(Until(() => session.CurrentState == Session.Login));
            // An unanswered Logout likewise times out back to Login.
            server.Unanswered.Add("Logout");
            session.Logout();
            Assert.Equal(Session.LoggingOut, session.CurrentState);
            EngineHost.RunFor(session.timeout + 1f);
            Assert.Equal(Session.Login, session.CurrentState);

            server.Stop();
            Assert.True(Until(() => session.CurrentState == Session.Invalid));
            // Once the session is Invalid, both Login and Logout are refused and the state stays
            // Invalid.
            session.Login();
            session.Logout();
            Assert.Equal(Session.Invalid, session.CurrentState);
        }

        [Fact]
        public void OnlyTheNewestRequestsTimeoutFiresAndNoneOnceTheConnectionDrops()
        {
            var session = BootConnected(ServerMode.LocalServer);
            session.Login();
            Assert.True(Until(() => session.CurrentState == Session.Login));
            server.Unanswered.Add("Logout");
            server.Unanswered.Add("Login");
            // The Logout's timeout falls inside the second wait and the Login's does not; with a
            // timeout of 10, Logout runs at 0 and Login at 5, and the state is read at 11. It
            // stays LoggingIn, so the older timeout did nothing.
            session.Logout();
            EngineHost.RunFor(session.timeout / 2);
            session.Login();
            EngineHost.RunFor(session.timeout / 2 + 1f);
            Assert.Equal(Session.LoggingIn, session.CurrentState);

            // After the drop, no pending timeout changes the Invalid state.
            session.Logout();
            server.Stop();
            Assert.True(Until(() => session.CurrentState == Session.Invalid));
            EngineHost.RunFor(session.timeout + 1f);
            Assert.Equal(Session.Invalid, session.CurrentState);
        }

        [Fact]
        public void AFailedSyncFallsBackToAFullUploadAndUploadsStopAfterTheRetries()
        {
            var session = BootConnected(ServerMode.LocalServer);
            var cloud = CloudStorageService.Instance;
            session.Login();
            Assert.True(Until(() => cloudReplies == 1));
            // The replies so far are the download (1) and the first full upload (2).
            SyncPeriod(2);

            ClientService.Instance.ServerService.SetUsername("阿强");
            // The failing sync is the third reply, and later periods fall back to full uploads.
            server.Failing.Add("SyncCloudDocument");
            SyncPeriod(3);
            Assert.Single(server.Received("SyncCloudDocument"));

            server.Failing.Add("UploadCloudDocument");
            // uploadRetry + 1 periods each upload once and fail. With the first upload that makes
            // uploadRetry + 2 uploads, so with uploadRetry 3 there are 5, after which sync is
            // switched off.
            for (int i = 0; i <= cloud.uploadRetry; i++)
            {
                SyncPeriod(4 + i);
            }
            Assert.Single(server.Received("SyncCloudDocument"));
            Assert.Equal(cloud.uploadRetry + 2, server.Received("UploadCloudDocument").Length);
            Assert.False(cloud.EnableSync);
            // Two more periods with sync off send no upload, so Until returns false once its one
            // second runs out.
            EngineHost.RunFor(2 * cloud.syncPeriod);
            Assert.False(Until(() => server.Received("UploadCloudDocument").Length > cloud.uploadRetry + 2, 1f));
        }
    }
}
