/*
 * Drives a GamePlayScene through player scenarios and checks its visible state. Play stores the
 * settings in PlayerPrefs, builds the scene and runs one frame. Wait then advances game time in
 * fixed 0.02 s steps through Engine.Step, and Tap sends a named click followed by one frame. Every
 * helper runs frames, so each timing counts Play's first 0.02 s too: Wait(0.5f) after Play means
 * 0.52 s of game time. Wait and Tap return the first scene name Engine.Step reports loading, which
 * is how win, fail and navigation are checked. Tests run one at a time because PlayerPrefs,
 * Time.timeScale and tag lookups are shared static state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game offers a player, then the rules those rest on: the scene as
/// the example builds it, driven by the stand-in's frames and clicks.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The scene of the current test; each Play replaces it, so a test that calls Play twice drops
    /// its first scene.
    /// </summary>
    GamePlayScene scene;

    /// <summary>Stores what the menu and shop would, builds the scene, lets setup change its data, runs a frame.</summary>
    void Play(int level, int upgrade = 4, int fire = 0, int freeze = 0, int bomb = 0, int music = 0, Action<GamePlayScene> setup = null)
    {
        // Reset first because a paused earlier test can leave the scale at 0, which would freeze
        // every later Wait.
        Time.timeScale = 1;
        // "result" starts at -1 so a test can tell a stored win (1) or loss (0) from no result at
        // all.
        foreach ((string key, int value) in new[] { ("levelNo", level), ("trainUpgrade", upgrade), ("fire", fire), ("freeze", freeze), ("bomb", bomb), ("music", music), ("result", -1) })
        {
            PlayerPrefs.SetInt(key, value);
        }
        scene = new GamePlayScene();
        // Runs before the first frame, so changes to timers, health or pool prefabs are in place
        // when the scene's first update reads them.
        setup?.Invoke(scene);
        Wait(0.02f);
    }

    /// <summary>Runs that much game time; returns the scene loaded meanwhile, if any.</summary>
    static string Wait(float seconds)
    {
        string loaded = null;
        // Rounds to whole frames, so Wait(1.1f) runs 55 steps. The ??= keeps the first scene name
        // reported and ignores later ones, while the loop still runs every step.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) loaded ??= Engine.Step(0.02f);
        return loaded;
    }

    /// <summary>
    /// Clicks the named object, then runs one frame and returns any scene loaded during it.
    /// </summary>
    static string Tap(string name)
    {
        GamePlayScene.Tap(name);
        return Wait(0.02f);
    }

    /// <summary>A ball shown at that point, as MakeBall shows one; type 5, which MakeBall does not take on level 3.</summary>
    GameObject Ball(Vector3 position)
    {
        // A pool slot of type 5 is taken and placed before it is shown, so it appears at the
        // position rather than wherever it last was.
        GameObject ball = scene.pool.GetPooledObject(5);
        ball.transform.position = position;
        ball.SetActive(true);
        return ball;
    }

    /// <summary>
    /// The flame is the cart's child object named "Fire"; its AudioSource is checked separately
    /// from its visibility.
    /// </summary>
    static GameObject Fire(TrainMovement train) => train.transform.Find("Fire").gameObject;

    [Fact]
    public void TapOnAFullBarSendsTheCartAlongItsRoadAndTheBarRefills()
    {
        Play(3);
        // After Play's frame, 1.1 s gives 1.12 s of filling, which this test expects to fill the
        // bar at the default upgrade of 4.
        Wait(1.1f);
        Tap("RoadH1");
        TrainMovement cart = scene.trains[0];
        Assert.True(cart.checkTrainPos);
        Wait(1f);
        // After one second out, the cart is about halfway along RoadH1, within half a unit of x =
        // -5.
        Assert.Equal(-5, cart.transform.position.x, 0.5f);
        Wait(2.1f);
        Assert.False(cart.checkTrainPos);
        Assert.Equal(new Vector3(-15, 0, 5), cart.transform.position);
        // A small but non-zero fill shows the bar emptied on launch and has started filling again.
        Assert.InRange(scene.bars[0].fillAmount, 0.01f, 0.5f);
    }

    [Fact]
    public void CartsOutOnCrossingRoadsCrashAndACartOutIsNotLaunchedAgain()
    {
        Play(3);
        Wait(1.1f);
        Tap("RoadH1");
        // Tapping the crossing road right after puts train 2 on RoadV1 while train 0 is still out,
        // so their paths meet.
        Tap("RoadV1");
        Wait(1.2f);
        foreach (TrainMovement cart in new[] { scene.trains[0], scene.trains[2] })
        {
            Assert.True(cart.checkCrash);
            Assert.False(cart.checkTrainPos);
        }
        // The crashed cart stays where they met and does not return to its start.
        Assert.Equal(new Vector3(-5, 0, 15), scene.trains[2].transform.position);

        Tap("RoadH2");
        Wait(3.1f);
        Tap("RoadH1");
        Tap("RoadH2");
        // A tap that does not launch a cart shows the loader hint, so the hint is the sign no
        // launch happened.
        Assert.True(scene.spawner.loaderText.activeSelf);
        Tap("RoadH1");
        Assert.True(scene.spawner.loaderText.activeSelf);
    }

    [Fact]
    public void TapOnAFillingBarShowsTheHintFor5Seconds()
    {
        // Upgrade 0 fills at 0.2 per second, so the bar is still filling when RoadV2 is tapped and
        // the hint shows with its hand.
        Play(3, upgrade: 0);
        Tap("RoadV2");
        Assert.True(scene.spawner.loaderText.activeSelf && scene.spawner.loaderHand4.activeSelf);
        // The hint is still up at 4.92 s after the tap and gone by 5.12 s.
        Wait(4.9f);
        Assert.True(scene.spawner.loaderText.activeSelf);
        Wait(0.2f);
        Assert.False(scene.spawner.loaderText.activeSelf || scene.spawner.loaderHand4.activeSelf);
    }

    [Theory]
    [InlineData(0, 0.2f)]
    [InlineData(1, 0.4f)]
    [InlineData(2, 0.6f)]
    [InlineData(3, 0.8f)]
    [InlineData(5, 1f)]
    [InlineData(6, 0f)]
    public void BarsFillAtTheRateOfTheUpgrade(int upgrade, float rate)
    {
        Play(3, upgrade);
        Wait(0.5f);
        // Fill grows linearly over the 0.52 s played: upgrade 2 gives 0.6 × 0.52 = 0.312, and
        // upgrade 6 gives no fill at all.
        Assert.All(scene.bars, bar => Assert.Equal(rate * 0.52f, bar.fillAmount, 0.005f));
    }

    [Fact]
    public void BarScaleTweenRestartsUntilTheBarIsFull()
    {
        Play(3);
        Wait(0.5f);
        Transform frame = scene.bars[0].transform.parent;
        // The tween is still running at 0.52 s, so the frame has barely grown.
        Assert.InRange(frame.localScale.x, 1f, 1.01f);
        Wait(1.1f);
        // Once the bar is full the tween stops at a scale of 1.2.
        Assert.Equal(1.2f, frame.localScale.x, 0.001f);
    }

    [Fact]
    public void FireLightsEachTappedRoadAndFireFalseTurnsOffOnlyTheFirstLitOne()
    {
        Play(3, fire: 1);
        // Using fire takes one from stock, from 1 to 0, and arms fire for the roads tapped next.
        scene.spawner.Fire();
        Assert.True(scene.spawner.fireTrue);
        Assert.Equal("0", scene.spawner.fireCountText.text);
        Tap("RoadV1");
        // The 0.1 s gap makes RoadV1 light before RoadH1, so when fire ends the two roads can be
        // told apart by timing.
        Wait(0.1f);
        Tap("RoadH1");
        Assert.True(Fire(scene.trains[0]).activeSelf && Fire(scene.trains[2]).activeSelf);
        Assert.True(Fire(scene.trains[0]).GetComponent<AudioSource>().enabled);
        Wait(6.92f);
        // Fire mode has ended at this point. Train 2's flame, lit first, is already out, while
        // train 0's flame, lit later, stays on a little longer.
        Assert.False(scene.spawner.fireTrue);
        Assert.False(Fire(scene.trains[2]).activeSelf);
        Assert.True(Fire(scene.trains[0]).activeSelf);
        Wait(0.1f);
        Assert.False(Fire(scene.trains[0]).activeSelf);
        Assert.False(Fire(scene.trains[0]).GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void FreezeHalvesTheEnemySpeedFor5Seconds()
    {
        Play(3, freeze: 1);
        GameObject ball = Ball(new Vector3(-14, 0, -10));
        // Freeze is used after the ball is placed so the slowdown also applies to a ball already
        // on the field.
        scene.spawner.SlowMotionTrue();
        Assert.Equal("0", scene.spawner.freezeCountText.text);
        Vector3 start = ball.transform.position;
        Wait(1f);
        // Slowed, the ball covers 1 unit in a second; after 5 s it is back to 2 units a second.
        Assert.Equal(1f, Vector3.Distance(start, ball.transform.position), 0.05f);
        Wait(4.1f);
        Assert.False(scene.spawner.checkSlow);
        start = ball.transform.position;
        Wait(1f);
        Assert.Equal(2f, Vector3.Distance(start, ball.transform.position), 0.05f);
    }

    [Fact]
    public void BombKillsEveryEnemyOnTheField()
    {
        Play(3, bomb: 1);
        Ball(new Vector3(-14, 0, -10));
        Ball(new Vector3(14, 0, 10));
        // Counted before the bomb so the kill total can be compared with however many enemies
        // happened to be present.
        int enemies = GameObject.FindGameObjectsWithTag("enemy").Length;
        scene.spawner.Bomb();
        Assert.Empty(GameObject.FindGameObjectsWithTag("enemy"));
        Assert.Equal(enemies, scene.manager.killedEnemies);
        Assert.Equal(1, scene.manager.bomb.plays);
        Assert.True(scene.help.checkPowerUp);
        // The bomb overlay shows because the single bomb in stock was used up.
        Assert.True(scene.spawner.bomb_trans.activeSelf);
    }

    [Theory]
    [InlineData("fire")]
    [InlineData("freeze")]
    [InlineData("bomb")]
    public void APowerUpAtZeroStockChangesNothing(string powerUp)
    {
        Play(3);
        GameObject ball = Ball(new Vector3(-14, 0, -10));
        // All three power-ups are tried with no stock given: stock stays 0, no mode flag is set
        // and the placed ball survives.
        Action use = powerUp == "fire" ? scene.spawner.Fire : powerUp == "freeze" ? scene.spawner.SlowMotionTrue : scene.spawner.Bomb;
        use();
        Wait(0.02f);
        Assert.Equal(0, PlayerPrefs.GetInt(powerUp));
        Assert.False(scene.spawner.fireTrue || scene.spawner.checkSlow || scene.help.checkPowerUp);
        Assert.True(ball.activeSelf);
        Assert.Equal(0, scene.manager.killedEnemies);
    }

    [Fact]
    public void OverlaysShowOnlyAtZeroStockBesideTheCounts()
    {
        Play(3, fire: 2, freeze: 0, bomb: 1);
        Assert.False(scene.spawner.fire_trans.activeSelf);
        Assert.True(scene.spawner.freeze_trans.activeSelf);
        Assert.False(scene.spawner.bomb_trans.activeSelf);
        // Only the freeze overlay shows, because freeze is the only power-up at 0; the counts show
        // the stored stock.
        Assert.Equal(new[] { "2", "0", "1" }, new[] { scene.spawner.fireCountText.text, scene.spawner.freezeCountText.text, scene.spawner.bombCountText.text });
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(3, 3)]
    [InlineData(4, 4)]
    [InlineData(5, 5)]
    public void MakeBallSpawnsTheBallTypesOfTheLevel(int level, int highestType)
    {
        Play(level);
        var seen = new System.Collections.Generic.HashSet<string>();
        for (int second = 0; second < 10; second++)
        {
            Wait(1f);
            // Ten samples over ten seconds gather the names of enemies present at each sample.
            seen.UnionWith(GameObject.FindGameObjectsWithTag("enemy").Select(ball => ball.name));
        }
        Assert.NotEmpty(seen);
        // The last character of each name is its type digit, such as '3' giving 3. It must not
        // exceed the highest type the level allows.
        Assert.All(seen, name => Assert.InRange(name[^1] - '0', 0, highestType));
    }

    [Fact]
    public void APooledBallHidesLifeTimeAfterEachShow()
    {
        // Shortens the lifetime before the first frame so the test fits in a few seconds.
        Play(3, setup: s => s.pool.balls[5].GetComponent<DisableAfterTime>().lifeTime = 2);
        GameObject ball = Ball(new Vector3(-14, 0, -10));
        Wait(1.5f);
        ball.SetActive(false);
        // Hiding and showing again at 1.5 s restarts the 2 s count, so the ball is still shown at
        // 2.5 s and hidden by about 3.6 s.
        ball.SetActive(true);
        Wait(1f);
        Assert.True(ball.activeSelf);
        Wait(1.1f);
        Assert.False(ball.activeSelf);
    }

    [Fact]
    public void ACartOutKillsAnEnemyAndAnEnemyAtTheTargetHurtsIt()
    {
        Play(3);
        Wait(1.1f);
        GameObject onRoad = Ball(new Vector3(-8, 0, 5.5f));
        // Stopped on RoadH1 so the cart launched next is certain to meet it.
        onRoad.GetComponent<NavMeshAgent>().isStopped = true;
        Tap("RoadH1");
        Wait(1f);
        Assert.False(onRoad.activeSelf);
        Assert.Equal(1, scene.manager.killedEnemies);
        Assert.Equal("1", scene.manager.killed.text);
        Assert.Equal(1, scene.manager.death.plays);

        // Placed near the target, so the walker reaches it within a second and is removed on
        // arrival.
        GameObject walker = Ball(new Vector3(0, 0, 3));
        Wait(1f);
        Assert.False(walker.activeSelf);
        Assert.Equal(90, scene.manager.target.GetComponent<Health>().health);
        // One hit takes health from 100 to 90, and the tower bar shows the same ratio, 0.9.
        Assert.Equal(0.9f, scene.manager.towerHealth.GetComponent<UnityEngine.UI.Image>().fillAmount, 0.0001f);
        Assert.Equal(1, scene.manager.tower.plays);
    }

    [Fact]
    public void TheTimerShowsMinutesAndSeconds()
    {
        Play(3, setup: s => s.manager.timeTarget[3] = 126);
        // After 0.6 s, 126 s has become 125.4 s, shown as 02:05 with the fraction dropped.
        Wait(0.58f);
        Assert.Equal("02:05", scene.manager.timer.text);
    }

    [Fact]
    public void TimeRunningOutWithTheTargetAliveWins()
    {
        Play(3, setup: s => s.manager.timeTarget[3] = 2);
        // With 2 s set, the result scene loads within 2.12 s, recorded as a win.
        Assert.Equal("ResultScene", Wait(2.1f));
        Assert.Equal(1, PlayerPrefs.GetInt("result"));
    }

    [Theory]
    [InlineData(0, 1, 2, 5.5f)]
    [InlineData(100, 0, 60, 3.5f)]
    public void ADeadTargetAtTimeUpOrAnEmptyTowerBarFails(float health, float towerBar, int timeTarget, float failsAt)
    {
        Play(3, setup: s =>
        {
            s.manager.timeTarget[3] = timeTarget;
            s.manager.towerHealth.GetComponent<UnityEngine.UI.Image>().fillAmount = towerBar;
            GameObject.FindWithTag("goodman").GetComponent<Health>().health = health;
        });
        // Loads neither early nor late. An empty tower bar fails after about 3.5 s, and a dead
        // target fails at the 2 s time-up plus that 3.5 s, about 5.5 s.
        Assert.Null(Wait(failsAt - 0.1f));
        Assert.Equal("ResultScene", Wait(0.2f));
        Assert.Equal(0, PlayerPrefs.GetInt("result"));
    }

    [Theory]
    [InlineData(5, 0)]
    [InlineData(6, 1)]
    [InlineData(7, 2)]
    [InlineData(8, -1)]
    public void TheFirstThemeListHoldingTheLevelPicksTheTheme(int level, int theme)
    {
        Play(level, setup: s =>
        {
            s.manager.first = new[] { 5 };
            s.manager.second = new[] { 5, 6 };
            s.manager.third = new[] { 6, 7 };
        });
        // Level 5 sits in both first and second but takes theme 0. Level 8 is in no list, so all
        // three themes stay off.
        Assert.Equal(Enumerable.Range(0, 3).Select(i => i == theme), scene.manager.themes.Select(t => t.activeSelf));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void MusicSettingSwitchesTheSound(int music, bool on)
    {
        Play(3, music: music);
        Assert.Equal(on, scene.manager.sound_obj.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void Level0HandsOutTheTrainsOneAtATime()
    {
        Play(0);
        // Level 0 starts with every train off and no enemy spawning; only the tutorial's helpEnemy
        // is present.
        Assert.All(scene.trains, train => Assert.False(train.enabled));
        Assert.False(scene.pool.gameObject.activeSelf || scene.spawner.GetComponent<MakeBall>().enabled);
        Assert.True(scene.help.hint_text.activeSelf);
        Wait(5f);
        Assert.False(scene.help.hint_text.activeSelf);
        GameObject enemy = GameObject.Find("helpEnemy");
        Assert.True(enemy.GetComponent<NavMeshAgent>().isStopped);
        Assert.Equal("idle", enemy.GetComponent<Animator>().state);
        GameObject[] hands = { scene.help.hand1, scene.help.hand2, scene.help.hand3, scene.help.hand4 };
        string loaded = null;
        for (int i = 0; i < 4; i++)
        {
            // Each round shows hand i and enables train i, then tapping that road and waiting 3.1
            // s hands over the next one.
            Assert.True(hands[i].activeSelf && scene.trains[i].enabled);
            Tap(GamePlayScene.roads[i]);
            loaded = Wait(3.1f);
        }
        // The fourth round loads the result scene as a win with the single tutorial kill stored.
        Assert.Equal("ResultScene", loaded);
        Assert.Equal(1, PlayerPrefs.GetInt("result"));
        Assert.Equal(1, PlayerPrefs.GetInt("killedEnemies"));
    }

    [Fact]
    public void Level1ShowsTwoTextsThenNeedsFourKillsWithTheTargetAlive()
    {
        Play(1, bomb: 1);
        Assert.True(scene.help.firstText.activeSelf);
        Wait(5.1f);
        // The first text shows for five seconds, then is replaced by the second.
        Assert.True(scene.help.secondText.activeSelf && !scene.help.firstText.activeSelf);
        Wait(5f);
        Assert.True(scene.help.help2Obj.activeSelf && scene.trains.All(train => train.enabled));
        // A bomb after help2Obj appears is enough to load the result scene within 1.1 s as a win.
        scene.spawner.Bomb();
        Assert.Equal("ResultScene", Wait(1.1f));
        Assert.Equal(1, PlayerPrefs.GetInt("result"));
    }

    [Fact]
    public void Level2GoesThroughFreezeFireAndBomb()
    {
        Play(2);
        scene.spawner.SlowMotionTrue();
        // Using freeze on level 2 brings up BombHElpText, and 6.1 s later the fire help.
        Assert.True(scene.help.BombHElpText.activeSelf);
        Wait(6.1f);
        Assert.True(scene.help.fireHelp.activeSelf);
        scene.spawner.Fire();
        Tap("RoadH1");
        scene.spawner.Bomb();
        Assert.Equal("ResultScene", Wait(4.1f));
        Assert.Equal(1, PlayerPrefs.GetInt("result"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void ADeadTargetFailsATutorial(int level)
    {
        // A target at 0 health before the first frame ends either tutorial as a loss within 4.1 s.
        Play(level, setup: s => GameObject.FindWithTag("goodman").GetComponent<Health>().health = 0);
        Assert.Equal("ResultScene", Wait(4.1f));
        Assert.Equal(0, PlayerPrefs.GetInt("result"));
    }

    [Fact]
    public void PauseHoldsTimeAndHomeAndRetryLeaveWithTimeRunning()
    {
        Play(3, upgrade: 0);
        // Upgrade 0 keeps the bar filling, so the tap shows the hint, which must then outlast the
        // pause.
        Tap("RoadH1");
        scene.ui.Paused();
        float fill = scene.bars[0].fillAmount;
        string timer = scene.manager.timer.text;
        Wait(6f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(scene.ui.pause_Obj.activeSelf && !scene.ui.ingameUi.activeSelf);
        // With time held at 0, neither the bar, the timer nor the hint's 5 s count moves during
        // the 6 s wait.
        Assert.Equal(fill, scene.bars[0].fillAmount);
        Assert.Equal(timer, scene.manager.timer.text);
        Assert.True(scene.spawner.loaderText.activeSelf);
        scene.ui.Resume();
        Wait(5.1f);
        Assert.True(!scene.ui.pause_Obj.activeSelf && scene.ui.ingameUi.activeSelf);
        Assert.False(scene.spawner.loaderText.activeSelf);
        Assert.True(scene.bars[0].fillAmount > fill);

        scene.ui.Paused();
        scene.ui.Home();
        Assert.Equal("MenuScene", Wait(0.02f));
        // Home and Retry each restore a time scale of 1 after the pause set it to 0, so the next
        // scene runs.
        Assert.Equal(1, Time.timeScale);
        Play(3);
        scene.ui.Paused();
        scene.ui.Retry();
        Assert.Equal("GamePlay", Wait(0.02f));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AClickOnFireScriptLogs()
    {
        Play(3);
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Tap("fireScript");
        // Restored before the assert so a failing assert does not leave console output captured.
        Console.SetOut(console);
        Assert.Contains("test.......", output.ToString());
    }
}
