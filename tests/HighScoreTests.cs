// High scores submitted through GameSettings to the score server stand-in.
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class HighScoreTests
{
    /// <summary>
    /// Binding to port 0 lets the OS choose a free loopback port, which is read back and released
    /// for the score server to use.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Holds the object and method name of the game's cookie request as "object/method", so the
    /// test decides when to answer it.
    /// </summary>
    static string cookieRequest;

    static void StartGame(int port)
    {
        // The query points the high-score database at the local server and sets the game id.
        Host.Reset("?highscoredb=127.0.0.1:" + port + "&gameID=testgame");
        Engine.cookies = "username=alice";
        cookieRequest = null;
        // Replaces the handler Host.Reset installs, which answers the cookie request at once, with
        // one that only records it.
        Engine.page = (function, args) => { if (function == "GetCookies") cookieRequest = (string)args[0] + "/" + (string)args[1]; };
        Engine.Compose(() => new GameObject("GameSettings").AddComponent<GameSettings>());
        Engine.Run(2);
    }

    static void AnswerCookies()
    {
        string[] call = cookieRequest.Split('/');
        // Answers the way the page does, by sending the cookie string to the named object and
        // method.
        GameObject.Find(call[0]).SendMessage(call[1], Engine.cookies);
    }

    [Fact]
    public void FinishingALevelSubmitsTheScoreUnderThePagesUserName()
    {
        ScoreServer server = new ScoreServer(FreePort());
        server.Start();
        try
        {
            StartGame(server.port);
            Assert.Equal("Cookies/SetCookies", cookieRequest);
            AnswerCookies();
            Assert.Equal("alice", Cookies.instance.GetCookie("username"));

            GameSettings.difficulty = GameSettings.Difficulty.Hard;
            GameSettings.FinishLevel("Planet_1", CampaignTests.Stats(120));
            Assert.True(Engine.RunUntil(() => BelmeRen.instance.submitCompleted, 50));
            Assert.True(BelmeRen.instance.submitSucceeded, BelmeRen.instance.debugReport);

            BelmeRen.instance.GetDump();
            Assert.True(Engine.RunUntil(() => BelmeRen.instance.debugReport.Contains("user="), 50));
            // The dump is expected to hold the game id, the cookie's user name, the score of 120,
            // level 1 for Planet_1 and the two option values.
            Assert.Contains("game=testgame&user=alice&score=120&level=1&opt1=2&opt2=120", BelmeRen.instance.debugReport);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void ASaveWithAKeyTheServerNeverGaveIsRefused()
    {
        int port = FreePort();
        ScoreServer server = new ScoreServer(port);
        server.Start();
        try
        {
            StartGame(port);
            GameSettings.CommitNull();
            Engine.Run(3);
            // The server restarts while the game waits for the page's cookies: the key it gave is gone.
            server.Stop();
            // The new server on the same port keeps nothing from the old one, so the submit after
            // the cookies arrive fails with result=failure.
            server = new ScoreServer(port);
            server.Start();
            AnswerCookies();
            Assert.True(Engine.RunUntil(() => BelmeRen.instance.submitCompleted, 50));
            Assert.False(BelmeRen.instance.submitSucceeded);
            Assert.Contains("result=failure", BelmeRen.instance.debugReport);
        }
        finally { server.Stop(); }
    }
}
