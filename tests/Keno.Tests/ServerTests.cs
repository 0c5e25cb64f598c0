/*
 * Runs APIHandler coroutines and the sign-in screen against a local Keno server, through
 * NativePlugin and the Facebook SDK. Most tests call Fresh, create an account with SignUp and add
 * tickets with Refill before the call under test. Run drives a coroutine to its end, and results
 * come back through callbacks or GlobalStatics. Balances are checked both locally and on the
 * server with ServerBalance, and winnings are checked against OddsJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Keno.Tests.Game;

namespace Keno.Tests
{
    /// <summary>APIHandler and the sign-in screen against the server stand-in, through the Java side stand-in.</summary>
    public class ServerTests
    {
        [Fact]
        public void BoardRoundTripDrawsMatchesAndMovesTheBalance()
        {
            Fresh();
            SignUp();
            Refill();
            var picks = new List<int> { 3, 14, 15, 26, 35, 44, 58, 62, 71, 80 };
            string drawId = null;
            List<int> users = null, drawn = null, matched = null;
            int pointsWon = -1, ticketsWon = -1;
            // The 2 is the ticket stake, and winnings are the ten-pick odds at the matched count
            // times 2. For example, 5 matches pay odds["tickets"]["10"][5] × 2 tickets.
            Run(APIHandler.SendUserSelection((id, u, d, m, p, t) => (drawId, users, drawn, matched, pointsWon, ticketsWon) = (id, u, d, m, p, t), 2, picks));

            Assert.StartsWith("D", drawId);
            Assert.Equal(picks, users);
            // The draw must be 20 distinct numbers from 1 to 80, and matched must keep the order
            // of the picks.
            Assert.Equal(20, drawn.Distinct().Count(n => n >= 1 && n <= 80));
            Assert.Equal(picks.Where(drawn.Contains), matched);
            var odds = JSON.Parse(OddsJson);
            Assert.Equal(odds["tickets"]["10"][matched.Count].AsInt * 2, ticketsWon);
            Assert.Equal(odds["points"]["10"][matched.Count].AsInt * 2, pointsWon);
            // Points end at 50 plus the win, and tickets end at 10 minus the stake of 2 plus the
            // win.
            Assert.Equal((50 + pointsWon, 10 - 2 + ticketsWon), ServerBalance());
        }

        [Fact]
        public void BoardErrorsReportErrorOrReloadOnUnknownToken()
        {
            Fresh();
            SignUp();
            Refill();
            string drawId = null;
            // Sending under a different API key makes the callback receive "ERROR" as the draw id.
            WithSetting("KENO_API_KEY", "another-key-of-more-than-32-characters",
                () => Run(APIHandler.SendUserSelection((id, u, d, m, p, t) => drawId = id, 1, new List<int> { 5 })));
            Assert.Equal("ERROR", drawId);

            // A draw that doesn't decrypt with the game's key is reported as an error as well.
            drawId = null;
            // The coroutine is stepped by hand. The first MoveNext sends the request under the
            // game's key, and the wait polls the WWW for up to 20 seconds. Only the second
            // MoveNext, which reads the answer, runs under the other key.
            var request = APIHandler.SendUserSelection((id, u, d, m, p, t) => drawId = id, 1, new List<int> { 5 });
            request.MoveNext();
            SpinWait.SpinUntil(() => ((WWW)request.Current).isDone, 20000);
            WithSetting("KENO_API_KEY", "another-key-of-more-than-32-characters", () => request.MoveNext());
            Assert.Equal("ERROR", drawId);

            // A token the server doesn't know: no answer, the game goes back to LoadingScene.
            Fresh();
            drawId = null;
            Run(APIHandler.SendUserSelection((id, u, d, m, p, t) => drawId = id, 1, new List<int> { 5 }));
            Engine.Frame();
            Assert.Null(drawId);
            Assert.Equal("LoadingScene", Engine.CurrentScene);
        }

        [Fact]
        public void OddsAndResourcesComeFromThePastDraws()
        {
            // This server runs on its own free port, and the assertions below expect its hot, cold
            // and winner data to come only from the six rounds played here.
            var server = new KenoServer.Server(FreePort(), Key);
            server.Start();
            try
            {
                WithSetting("KENO_BASE_API", "http://127.0.0.1:" + server.Port, () =>
                {
                    Fresh();
                    bool ok = false;
                    Run(APIHandler.GetKenoOddsData(done => ok = done));
                    Assert.True(ok);
                    // Ten picks have 11 point values, one for each match count from 0 to 10.
                    Assert.Equal(11, JSON.Parse(GlobalStatics.gameOddsArrayString)["points"]["10"].Count);

                    SignUp();
                    Refill();
                    var counts = new int[81];
                    var winners = new List<string>();
                    for (int round = 0; round < 6; round++)
                        Run(APIHandler.SendUserSelection((id, u, d, m, p, t) =>
                        {
                            // Each draw adds to the per-number counts, and each round with any win
                            // records its ticket count in the order played.
                            d.ForEach(n => counts[n]++);
                            if (p > 0 || t > 0) winners.Add(t.ToString());
                        }, 1, new List<int> { 7, 8 }));
                    Run(APIHandler.GetGameResources(done => ok = done));

                    // Hot numbers are the five drawn most often, with ties going to the lower
                    // number. Cold numbers are the first five from the end of that same order, so
                    // ties among the least drawn go to the higher number.
                    var byCount = Enumerable.Range(1, 80).OrderByDescending(n => counts[n]).ThenBy(n => n).ToList();
                    Assert.Equal(byCount.Take(5), GlobalStatics.hotNumbers);
                    Assert.Equal(Enumerable.Reverse(byCount).Take(5), GlobalStatics.coldNumbers);
                    // Recent winners come newest first, so they match the recorded ticket counts
                    // reversed.
                    Assert.Equal(winners.AsEnumerable().Reverse(), GlobalStatics.recentWinnersArray.Cast<JSONNode>().Select(w => (string)w["tickets"]));
                });
            }
            finally
            {
                // Stopping the server in finally frees the port even when an assertion fails.
                server.Stop();
            }
        }

        [Fact]
        public void RefillCreditsTicketsForTheSignedInPlayer()
        {
            Fresh();
            SignUp();
            Refill();
            Refill();
            // Each Refill credits TicketsPerAd, so two give twice that, and the local count must
            // equal the server's.
            Assert.Equal(2 * KenoServer.Server.TicketsPerAd, GlobalStatics.userTickets);
            Assert.Equal(GlobalStatics.userTickets, ServerBalance().tickets);
        }

        [Fact]
        public void WaterfallIsCachedAndTheAnnouncementImageLoads()
        {
            Fresh();
            bool ok = false;
            Run(APIHandler.DownloadWaterfall((done, placement) => ok = done, "Refill", GameConstants.kWaterfallRefillPref));
            Assert.True(ok);
            // The Refill network order is stored under its preference as a JSON array whose first
            // entry is unityads.
            Assert.Equal("unityads", (string)JSON.Parse(PlayerPrefs.GetString(GameConstants.kWaterfallRefillPref))[0]);

            // The announcement must load first because its default_image URL feeds the image
            // download. Success sets readyToShowAnnouncement to 1 and gives a texture 64 pixels
            // wide.
            Run(APIHandler.GetAnnouncement());
            Run(APIHandler.DownloadAnnouncementImage(GlobalStatics.announcementJson["default_image"]));
            Assert.Equal(1, GlobalStatics.readyToShowAnnouncement);
            Assert.Equal(64, GlobalStatics.announcementImage.texture.width);

            // When the server has no image at the URL, readyToShowAnnouncement becomes 2 instead.
            Run(APIHandler.DownloadAnnouncementImage(NativePlugin.getBaseAPI() + "/v1/announcements/missing.png"));
            Assert.Equal(2, GlobalStatics.readyToShowAnnouncement);
        }

        /// <summary>
        /// Types into both input fields and then sends updateEmailPassText for each, so
        /// Login(Clone) picks up both values.
        /// </summary>
        static void TypeCredentials(string email, string password)
        {
            Do("type emailinput " + email);
            Do("type passinput " + password);
            Do("Login(Clone) updateEmailPassText emailinput");
            Do("Login(Clone) updateEmailPassText passinput");
        }

        [Fact]
        public void EmailSignInKeepsTheScreenOnFailureAndOpensHelpOnce()
        {
            var email = NewEmail();
            Fresh();
            SignUp(email);
            Launch();
            Do("Login(Clone) changeLoginPage changeloginwithemail");
            // A wrong password and then an empty one both leave the login screen up.
            TypeCredentials(email, "wrong");
            Do("Login(Clone) EmailPassLogin");
            Assert.True(Shown("Login(Clone)"));
            TypeCredentials(email, string.Empty);
            Do("Login(Clone) EmailPassLogin");
            Assert.True(Shown("Login(Clone)"));

            TypeCredentials(email, "secret");
            Do("Login(Clone) EmailPassLogin");
            // The first successful sign-in closes login, sets isLoggedIn and opens the help menu.
            Assert.False(Shown("Login(Clone)"));
            Assert.True(GlobalStatics.isLoggedIn);
            Assert.True(Shown("HelpMenu(Clone)"));

            // Signed in again after the session ended: the game starts, no help menu.
            Do("HelpMenu(Clone) resumeGame");
            // NeedLoginWindowUnity sent to the camera brings login back, and one second of engine
            // time lets it appear.
            Engine.UnitySendMessage("Main Camera", "NeedLoginWindowUnity", "expired");
            Engine.Run(1f);
            Do("Login(Clone) changeLoginPage changeloginwithemail");
            TypeCredentials(email, "secret");
            Do("Login(Clone) EmailPassLogin");
            Assert.False(Shown("Login(Clone)"));
            Assert.False(Shown("HelpMenu(Clone)"));
            Assert.True(Shown("StartOverlay"));
        }

        [Fact]
        public void RegisterByEmailGivesFiftyPoints()
        {
            Launch();
            Do("Login(Clone) changeLoginPage changeloginwithemail");
            Do("Login(Clone) ToggleLoginRegister signuptab");
            // The sign-up tab shows the 50-point offer in its subtitle.
            Assert.Equal("Register with Email and get 50 Points!", Text("EmailPage/Subtitle"));
            TypeCredentials(NewEmail(), "secret");
            Do("Login(Clone) EmailPassRegister");
            Assert.False(Shown("Login(Clone)"));
            Assert.True(NativePlugin.IsLogged());
            // Registering by email closes login, marks NativePlugin as logged in and credits 50
            // points.
            Assert.Equal(50, GlobalStatics.userPoints);
        }

        [Fact]
        public void FacebookSignInStartsTheGame()
        {
            Launch();
            // kIsFirstLaunchPref is set to 1 before FBLogin. After sign-in, StartOverlay is shown
            // rather than the login screen.
            PlayerPrefs.SetInt(GameConstants.kIsFirstLaunchPref, 1);
            Do("Login(Clone) FBLogin");
            Assert.True(FB.IsLoggedIn);
            Assert.False(Shown("Login(Clone)"));
            Assert.True(GlobalStatics.isLoggedIn);
            Assert.True(NativePlugin.IsLogged());
            Assert.True(Shown("StartOverlay"));
        }
    }
}
