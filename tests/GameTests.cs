/*
 * Drives the game through Program.Start and Program.Run as the console does, then checks the stub
 * scene through GameObject.Find, which sees only active objects. xUnit makes a new instance per
 * test, so each test starts on the title with its own temp prefs file, which Dispose deletes.
 * State and Player look their objects up on every use, since loading a level replaces every scene
 * object. Each wait runs whole frames of 1/60 s.
 */
using System;
using System.IO;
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

    /// <summary>
    /// Starts a round and steers the craft into the updraft beside its start, where it stays up.
    /// </summary>
    static void FlyIntoUpdraft()
    {
        // With half width 0.5 the craft touches the updraft, whose left face is at x 0.6, once its
        // centre passes x 0.1; the axes are released after 2 s.
        Run("click", "move 1 0", "wait 2", "move 0 0");
    }

    [Fact]
    public void TitleShowsTheSavedHiscore()
    {
        // 3725 s is 1 h, 2 min and 5 s.
        File.WriteAllText(this.prefsPath, "hiscoreIngameTime 3725");
        // Started again because the constructor's start read the prefs before this file existed.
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
        // 2 s of flying plus 3.5 s makes 5.5 s, shown as whole seconds.
        Assert.Equal("0:00:05", TextOf("TimeText"));
    }

    [Fact]
    public void TaskTextHidesAfterTenSeconds()
    {
        FlyIntoUpdraft();
        // The hint is still there 2 + 7.9 = 9.9 s into the round and gone by 10.1 s.
        Run("wait 7.9");
        Assert.NotNull(GameObject.Find("TaskText"));
        Run("wait 0.2");
        Assert.Null(GameObject.Find("TaskText"));
    }

    [Fact]
    public void AxesPushTheCraftAlongXAndZAndTheShellFacesTheMove()
    {
        Run("click", "move 1 0", "wait 1");
        Assert.Equal(5.0f, State.currPlayerSpeed, 3);
        Assert.True(Player.position.x > 0.0f);
        Assert.Equal(0.0f, Player.position.z);
        // Yaw 90 faces +x and yaw 180 faces -z in the stub's eulerAngles.
        Assert.Equal(90.0f, State.playerShell.rotation.eulerAngles.y, 1);
        Run("move 0 -1", "wait 0.5");
        Assert.True(Player.position.z < 0.0f);
        Assert.Equal(180.0f, State.playerShell.rotation.eulerAngles.y, 1);
        Run("move 0 0", "wait 0.5");
        Assert.True(State.currPlayerSpeed < 5.0f);
    }

    [Fact]
    public void InputInsideTheDeadZoneDoesNotPush()
    {
        Run("click", "move 0.1 -0.1", "wait 1");
        Assert.Equal(0.0f, State.currPlayerSpeed);
        Assert.Equal(0.0f, Player.position.x);
    }

    [Fact]
    public void InTheUpdraftTheCraftClimbsAndTheFanSpeedsUpAndOutOfItTheySlow()
    {
        FlyIntoUpdraft();
        // The second pass through the updraft, once the fan has reached 180 outside it.
        Run("wait 19.75");
        Assert.True(State.playerInUpdraft);
        Assert.True(State.playerRigidBody.velocity.y > 0.0f);
        Assert.True(State.playerRotateYAxisComponent.yRatePerSec > 180.0f);
        Run("wait 1.5");
        Assert.False(State.playerInUpdraft);
        float climb = State.playerRigidBody.velocity.y;
        float rate = State.playerRotateYAxisComponent.yRatePerSec;
        Run("wait 1");
        Assert.True(State.playerRigidBody.velocity.y < climb);
        Assert.True(State.playerRotateYAxisComponent.yRatePerSec < rate);
    }

    [Fact]
    public void HeightBarBugFollowsTheHeightWithinTheBar()
    {
        FlyIntoUpdraft();
        // The formula maps height 0..25 onto y 85..200: at height 10 it gives 200 - 0.6 * 115 =
        // 131; above 25 the bug stays at 200.
        float expected = 200.0f - (1.0f - Player.position.y / 25.0f) * 115.0f;
        Assert.InRange(State.healthBarBug.position.y, expected - 0.2f, expected + 0.2f);
        Run("wait 4.5");
        Assert.True(Player.position.y > 25.0f);
        Assert.Equal(200.0f, State.healthBarBug.position.y);
    }

    [Fact]
    public void SinkingOntoTheTerrainEndsTheRoundAndTheTitleReturns()
    {
        Run("click", "wait 5");
        // The craft lands on the terrain, whose top is y 0, and the contact point is clamped onto
        // that face.
        Assert.Equal(0.0f, GameObject.Find("LargeExplosion(Clone)").transform.position.y);
        Assert.NotNull(GameObject.Find("GameOverText"));
        // The clock stays at the round's length, and the title is back 10 s after the click.
        Run("wait 4.5");
        Assert.Equal("0:00:04", TextOf("TimeText"));
        Run("wait 0.5");
        Assert.Equal("Hiscore Time Attack: 0:00:04", TextOf("HiscoreText"));
    }

    [Fact]
    public void FlyingIntoTheJetEndsTheRound()
    {
        Run("click", "move -1 0", "wait 4");
        Assert.NotNull(GameObject.Find("GameOverText"));
        // The jet's right face is at -1.7 + 1 = -0.7, where ClosestPoint clamps the craft's x.
        Assert.Equal(-0.7f, GameObject.Find("LargeExplosion(Clone)").transform.position.x, 3);
    }

    [Fact]
    public void HiscoreIsKeptAcrossRunsAndAShorterRoundLeavesIt()
    {
        Run("click", "wait 10");
        float hiscore = PlayerPrefs.GetFloat("hiscoreIngameTime");
        Program.Start(this.prefsPath);
        Assert.Equal("Hiscore Time Attack: 0:00:04", TextOf("HiscoreText"));
        Run("click", "move -1 0", "wait 8");
        Assert.NotNull(GameObject.Find("HiscoreText"));
        Assert.Equal(hiscore, PlayerPrefs.GetFloat("hiscoreIngameTime"));
    }

    [Fact]
    public void EnemiesSpawnEveryFiveSecondsEachWithANewIdAndFaster()
    {
        FlyIntoUpdraft();
        // The first enemy spawns about 5.1 s into the round (2 s of FlyIntoUpdraft plus 3.1 s) and
        // the second 5 s later.
        Run("wait 3.1", "wait 5");
        Assert.Equal(2, State.listOfSpawnedEnemies.Count);
        GameObject second = (GameObject)State.listOfSpawnedEnemies[1];
        Assert.Equal(1, second.GetComponent<HandleEnemy>().enemyID);
        // Spawn points sit at x 20 and -20, so the range allows for a short walk toward the nav
        // point since spawning.
        Assert.InRange(Math.Abs(second.transform.position.x), 19.8f, 20.0f);
        Assert.Equal(10.0f, second.GetComponent<NavMeshAgent>().destination.z);
        Assert.Equal(1.6f, second.GetComponent<NavMeshAgent>().speed, 3);
    }

    [Fact]
    public void NoEnemySpawnsWhileSixteenAreAlive()
    {
        FlyIntoUpdraft();
        // Zero speed keeps every enemy at its spawn point, so none reaches the crystals and the
        // round runs on.
        State.enemyMovementSpeed = 0.0f;
        State.enemyMovementSpeedIncrement = 0.0f;
        Run("wait 80");
        Assert.Equal(16, State.listOfSpawnedEnemies.Count);
        Run("wait 10");
        Assert.Equal(16, State.listOfSpawnedEnemies.Count);
    }

    [Fact]
    public void EnemiesTurnForTheCrystalsAtTheirNavPointAndOneArrivingEndsTheRound()
    {
        FlyIntoUpdraft();
        Run("wait 13");
        GameObject first = (GameObject)State.listOfSpawnedEnemies[0];
        Assert.False(first.GetComponent<HandleEnemy>().movingToNavPoint);
        Assert.Equal(GameObject.Find("CrystalsBunch").transform.position, first.GetComponent<NavMeshAgent>().destination);
        Run("wait 11");
        Assert.NotNull(GameObject.Find("GameOverText"));
        Vector3 stopped = first.transform.position;
        Run("wait 1");
        // Once the round ends the agents stop, so the enemy's position no longer changes.
        Assert.Equal(stopped, first.transform.position);
        Run("wait 4");
        Assert.NotNull(GameObject.Find("HiscoreText"));
    }

    [Fact]
    public void FiringOverAnEnemyDestroysItWithTheLargeExplosion()
    {
        FlyIntoUpdraft();
        // The ray drops from (19.9, 100, 19.9); the enemy near (20, 0, 20) has a 1-wide box
        // covering it, with its top about y 0.5, above the terrain's y 0, so the enemy is the
        // nearest hit.
        Run("wait 3.1", "fire 19.9 19.9");
        Assert.Empty(State.listOfSpawnedEnemies);
        Assert.Null(GameObject.Find("Enemy(Clone)"));
        Assert.NotNull(GameObject.Find("LargeExplosion(Clone)"));
    }

    [Fact]
    public void AShotThatMissesLeavesTheSmallExplosionAndAShotWithinASecondDoesNothing()
    {
        FlyIntoUpdraft();
        // fire 0 -10 hits only the terrain at (0, 0, -10); the next fire comes one frame later,
        // within a second of the first.
        Run("wait 3.1", "fire 0 -10", "fire 19.9 19.9");
        Assert.Equal(0.0f, GameObject.Find("Explosion(Clone)").transform.position.y);
        Assert.Single(State.listOfSpawnedEnemies);
        Assert.Null(GameObject.Find("LargeExplosion(Clone)"));
    }

    [Fact]
    public void ExplosionsRemoveThemselvesAfterTheirLifetime()
    {
        FlyIntoUpdraft();
        Run("fire 0 -10", "wait 4.9");
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Run("wait 0.2");
        Assert.Null(GameObject.Find("Explosion(Clone)"));
    }
}
