using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is static, as Unity's is: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly string prefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

    public GameTests()
    {
        Program.Start(this.prefsPath);
    }

    public void Dispose()
    {
        File.Delete(this.prefsPath);
    }

    static GameState State
    {
        get { return GameObject.Find("GameState").GetComponent<GameState>(); }
    }

    static Transform Player
    {
        get { return GameObject.Find("Player").transform; }
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    static string TextOf(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    static int Count(string name)
    {
        return Host.scene.Count(go => go.name == name);
    }

    /// <summary>
    /// Starts a round and steers the craft into the updraft beside its start, where it stays up.
    /// </summary>
    static void FlyIntoUpdraft()
    {
        Run("click", "move 1 0", "wait 2", "move 0 0");
    }

    [Fact]
    public void TitleShowsTheSavedHiscore()
    {
        File.WriteAllText(this.prefsPath, "hiscoreIngameTime 3725");
        Program.Start(this.prefsPath);
        Assert.Equal("Hiscore Time Attack: 1:02:05", TextOf("HiscoreText"));
    }

    [Fact]
    public void NewGameLoadsLevel1()
    {
        Assert.Equal("Hiscore Time Attack: 0:00:00", TextOf("HiscoreText"));
        Run("click");
        Assert.Null(GameObject.Find("HiscoreText"));
        Assert.NotNull(GameObject.Find("Player"));
    }

    [Fact]
    public void RoundClockCounts()
    {
        FlyIntoUpdraft();
        Run("wait 3.5");
        Assert.Equal("0:00:05", TextOf("TimeText"));
    }

    [Fact]
    public void TaskTextHidesAfterTenSeconds()
    {
        FlyIntoUpdraft();
        Run("wait 7.9");
        Assert.NotNull(GameObject.Find("TaskText"));
        Run("wait 0.2");
        Assert.Null(GameObject.Find("TaskText"));
    }
}
