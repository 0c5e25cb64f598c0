using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using SimpleJSON;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using com.renvirex.zenvoto.aphone;
using Facebook.Unity;
using KenoHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Keno.Tests
{
    /// <summary>The game as the host runs it, against the server stand-in on a free loopback port.</summary>
    public static class Game
    {
        public static readonly KenoServer.Server Server;
        public static readonly string Key = KenoServer.Server.DefaultKey;

        static Game()
        {
            int port = FreePort();
            Server = new KenoServer.Server(port, Key);
            Server.Start();
            Environment.SetEnvironmentVariable("KENO_BASE_API", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("KENO_API_KEY", Key);
            Scenes.Register();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Everything back to a phone that has just been switched on, signed out.</summary>
        public static void Fresh()
        {
            Engine.Reset();
            UnityPlayerActivity.Online = true;
            typeof(UnityPlayerActivity).GetField("accessToken", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (FB.IsLoggedIn) FB.LogOut();
            foreach (var f in typeof(GlobalStatics).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (!f.IsInitOnly && f.Name != "pointsNeedForRank" && f.Name != "bonusRankResetTime") f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            NativePlugin.InitNativePlugin();
            APIHandler.InitAPIParams();
        }

        public static string NewEmail() => Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";

        /// <summary>Registers an account on the Java side, as a sign-up on an earlier run would have.</summary>
        public static void SignUp(string email = null)
        {
            UnityPlayerActivity.SigninWithEmailPass("nobody", "false", email ?? NewEmail(), "secret");
            Assert.True(NativePlugin.IsLogged());
        }

        /// <summary>Launches from LoadingScene; signed in, the help menu of the first launch is already behind.</summary>
        public static void Launch(bool signedIn = false, int tickets = 0)
        {
            Fresh();
            if (signedIn)
            {
                SignUp();
                for (int i = 0; i < tickets; i += KenoServer.Server.TicketsPerAd) Refill();
                PlayerPrefs.SetInt(GameConstants.kIsFirstLaunchPref, 1);
            }
            Host.Launch();
            Assert.Equal("GameScene", Engine.CurrentScene);
        }

        /// <summary>Just the game scene, for the screens that need neither the Java side nor the server.</summary>
        public static GameController Scene()
        {
            Fresh();
            Engine.LoadScene("GameScene");
            Engine.Run(1f);
            return Camera.main.GetComponent<GameController>();
        }

        /// <summary>Runs the action with a setting changed, then puts the setting back.</summary>
        public static void WithSetting(string name, string value, Action action)
        {
            var original = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            try { action(); }
            finally { Environment.SetEnvironmentVariable(name, original); }
        }

        /// <summary>Locks in the picks on the board, closes the ad and waits for the result screen.</summary>
        public static void PlayRound()
        {
            Do("Main Camera Lock_In");
            Do("AdPanel CloseAd");
            Assert.True(Engine.RunUntil(() => Shown("ResultScreen"), 60f));
        }

        /// <summary>Runs one of APIHandler's requests to its end, outside the player loop.</summary>
        public static void Run(IEnumerator request)
        {
            while (request.MoveNext())
                if (request.Current is WWW www) SpinWait.SpinUntil(() => www.isDone, 20000);
        }

        public static void Refill()
        {
            bool? failed = null;
            Run(APIHandler.GetTicketForWatchingAds(e => failed = e, "test"));
            Assert.False(failed);
        }

        /// <summary>The balance the server holds for the signed-in player.</summary>
        public static (int points, int tickets) ServerBalance()
        {
            var reply = JSON.Parse(new HttpClient().GetStringAsync(NativePlugin.getBaseAPI() + "/v1/users/me?access_token=" + NativePlugin.getUserAccessToken()).Result)["data"];
            return (reply["points"].AsInt, reply["tickets"].AsInt);
        }

        /// <summary>Draws for the signed-in player until one wins, so the server has a recent winner.</summary>
        public static void PlayUntilWin()
        {
            bool won = false;
            for (int round = 0; round < 200 && !won; round++)
            {
                if (ServerBalance().tickets == 0) Refill();
                Run(APIHandler.SendUserSelection((id, u, d, m, points, tickets) => won = tickets > 0, 1, new List<int> { 1 + round % 80 }));
            }
            Assert.True(won);
        }

        public static IEnumerable<GameObject> PickedNumbers() =>
            Find("NumberGrid").transform.Cast<Transform>().Where(t => t.GetComponent<Toggle>().isOn).Select(t => t.gameObject);

        /// <summary>The 20 numbers the result screen shows as drawn.</summary>
        public static List<int> DrawnNumbers() =>
            Enumerable.Range(1, 20).Select(i => int.Parse(Text("DrawNumbers/Ball" + i + "/Number"))).ToList();

        public static string Do(string command) => Host.Execute(command);
        public static GameObject Find(string path) => Host.Find(path);
        public static string Text(string path) => Find(path)?.GetComponent<Text>()?.text;
        public static bool Shown(string path) => Find(path) != null;
        public static string OddsJson => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "odds.json"));

        /// <summary>What the game and the Java side print while the action runs.</summary>
        public static string Printed(Action action)
        {
            var before = Console.Out;
            var capture = new StringWriter();
            Console.SetOut(capture);
            try { action(); }
            finally { Console.SetOut(before); }
            return capture.ToString();
        }
    }
}
