/*
 * Checks rules the round tests lean on without testing them. These are the ad waterfall giving up
 * when every network fails, starting the game with an unreachable server, and two Utils helpers.
 */
using System;
using System.Linq;
using com.renvirex.zenvoto.aphone;
using UnityEngine;
using Xunit;
using static Keno.Tests.Game;

namespace Keno.Tests
{
    /// <summary>Rules and error paths that the jobs rest on and no job test takes.</summary>
    public class RuleTests
    {
        [Fact]
        public void AdPanelMovesDownTheWaterfallAndClosesItselfWhenNoneIsLeft()
        {
            // Offline, every network fails: the panel closes by itself and the draw starts when it arrives.
            RoundTests.ReadyToLockIn();
            UnityPlayerActivity.Online = false;
            Assert.DoesNotContain("ad shown", Printed(() => Do("Main Camera Lock_In")));
            Assert.False(Shown("AdPanel"));
            Assert.True(Shown("DrawCountdown"));

            var ads = Camera.main.GetComponent<GameController>().adHandler;
            int closed = 0;
            // The stored Refill waterfall is emptied first, so this call does not reuse an order
            // saved by earlier steps.
            PlayerPrefs.SetString(GameConstants.kWaterfallRefillPref, string.Empty);
            ads.InitWaterfall(AdHandler.placementType.Refill, () => closed++);
            Assert.True(Shown("AdPanel"));
            Assert.False(Shown("AdPanel/Close"));
            // A tenth of a second of engine time is enough for the panel to run out of networks
            // and call the close callback exactly once.
            Engine.Run(0.1f);
            Assert.Equal(1, closed);
            Assert.False(Shown("AdPanel"));
        }

        [Fact]
        public void GameStartsWithoutTheServerAndShowsNoData()
        {
            // Nothing is expected to answer on loopback port 1, so the hot and cold numbers and
            // the winners marquee stay hidden.
            WithSetting("KENO_BASE_API", "http://127.0.0.1:1", () => Launch());
            Assert.False(Shown("HotCold/Hot"));
            Assert.False(Shown("WinnersMarquee"));
            Do("Login(Clone) skipLogin");
            Do("toggle NumberGrid/3");
            Assert.True(Shown("GameOddsEmpty"));
            Do("Main Camera OpenIngamHelpMenu");
            Assert.False(KenoHost.Host.Find("HelpMenu(Clone)/OddsPage/Content/Row1", true).activeSelf);
        }

        [Fact]
        public void ShuffleKeepsEveryNumberAndTimestampsEncodeSpaces()
        {
            // randomArray must return a permutation: sorting its 80 results gives back 1 to 80,
            // with no number lost or repeated.
            var shuffled = Utils.randomArray(Enumerable.Range(1, 80).ToArray());
            Assert.Equal(Enumerable.Range(1, 80), shuffled.OrderBy(n => n));

            var plain = Utils.GetTimeStamp("ddd, dd MMM yyyy", false);
            // When encoding is on, each comma becomes %2c and each space becomes %20, so ", "
            // turns into "%2c%20".
            Assert.Equal(plain.Replace(" ", "%20").Replace(",", "%2c"), Utils.GetTimeStamp("ddd, dd MMM yyyy", true));
        }
    }
}
