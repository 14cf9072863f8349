/*
 * Constructing it clears the engine and rebuilds the scene: four roads, each with a cart and an
 * end point, the tagged target, the ball pool with its inactive prefabs, and then the manager,
 * help, spawner and UI behaviours with their fields filled. Each AddComponent already runs Awake,
 * and OnEnable on active objects, but Start waits for the first Engine.Step, so fields set after
 * AddComponent are in place by then. Screen reports the carts, bars, counters and health, along
 * with the objects made through Show and UnderAnimator. Tap turns an object's position into a
 * click.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the GamePlay scene in code, as the Unity scene would: the game's own classes with every
/// field that they use set. Objects update in the order they are made: the carts come before
/// HelpScript and HelpScript before EnemySpawnScript, so that HelpScript sees checkTargetReached
/// before it is cleared; the pool comes before MakeBall, which takes from it in its Start.
/// </summary>
public class GamePlayScene
{
    /// <summary>
    /// Road i goes with trains[i], bars[i] and the names train, end, bar and fillBar numbered i +
    /// 1; Screen labels carts and bars in this order.
    /// </summary>
    public static readonly string[] roads = { "RoadH1", "RoadH2", "RoadV1", "RoadV2" };
    public readonly TrainMovement[] trains = new TrainMovement[4];
    public readonly Image[] bars = new Image[4];
    public readonly GameManager manager;
    public readonly HelpScript help;
    public readonly EnemySpawnScript spawner;
    public readonly InGameUIScript ui;
    public readonly ObjectPooler pool;
    /// <summary>
    /// Holds only objects added through Show or UnderAnimator; Screen names those that are active
    /// in the hierarchy at the time.
    /// </summary>
    readonly List<GameObject> shown = new();

    public GamePlayScene()
    {
        // Clears objects, components, pending Invokes and coroutines left from any earlier scene,
        // so a scene built again after a reload starts empty.
        Engine.Unload();
        // The Camera constructor sets Camera.main, which Engine.Step uses to turn a click into a
        // downward ray.
        Make("Main Camera").AddComponent<Camera>();
        // The roads run 15 units each side of the centre. A cart on RoadH1 and one on RoadV1 (or on
        // RoadH2 and RoadV2) launched together meet at their crossing.
        Vector3[] starts = { new(-15, 0, 5), new(-15, 0, -5), new(-5, 0, 15), new(5, 0, 15) };
        for (int i = 0; i < 4; i++)
        {
            // A horizontal road (i < 2) is centred at x 0 on its start's z, and a vertical one at
            // z 0 on its start's x; for start (-15, 0, 5) the middle is (0, 0, 5).
            Vector3 middle = i < 2 ? new(0, 0, starts[i].z) : new(starts[i].x, 0, 0);
            Make(roads[i], null, middle, i < 2 ? new(30, 0.2f, 2) : new(2, 0.2f, 30));
            GameObject cart = Make("train" + (i + 1), null, starts[i], new(2, 1, 2));
            trains[i] = cart.AddComponent<TrainMovement>();
            // The end mirrors the start through the middle: (0, 0, 5) * 2 - (-15, 0, 5) = (15, 0,
            // 5), so each cart runs the full 30 units of its road.
            trains[i].target = Make("end" + (i + 1), null, middle * 2 - starts[i]).transform;
            // Screen finds this child by the name Fire and lists the cart as on fire while the
            // child is active.
            Make("Fire", cart.transform).AddComponent<AudioSource>().enabled = false;
        }
        // Made before any enemy, because EnemyMovementScript looks up the goodman tag in its
        // Awake, which AddComponent runs at once.
        GameObject target = Make("target", null, default, new(2, 1, 2));
        target.tag = "goodman";
        target.AddComponent<Health>().health = 100;

        // Prefabs are assets, never in play: they wait under an inactive object.
        GameObject prefabs = Make("prefabs");
        prefabs.SetActive(false);
        pool = Make("pool").AddComponent<ObjectPooler>();
        pool.amountToPool = 5;
        // Makes six ball types, ball0 to ball5, at the origin under the inactive prefabs object;
        // with amountToPool 5, the pool's Start makes 30 copies in all.
        pool.balls = Enumerable.Range(0, 6).Select(type => Enemy("ball" + type, prefabs.transform, default)).ToArray();
        // Set on each prefab so that every copy has it, since Instantiate copies component fields.
        foreach (GameObject ball in pool.balls) ball.AddComponent<DisableAfterTime>().lifeTime = 20;

        manager = Make("GameManager").AddComponent<GameManager>();
        manager.themes = new[] { Show("theme1"), Show("theme2"), Show("theme3") };
        // Fifty entries of 60; first, second and third together hold each index from 0 to 49 once,
        // as 17 + 17 + 16.
        manager.timeTarget = Enumerable.Repeat(60, 50).ToArray();
        manager.first = Enumerable.Range(0, 17).ToArray();
        manager.second = Enumerable.Range(17, 17).ToArray();
        manager.third = Enumerable.Range(34, 16).ToArray();
        manager.timer = Make("timer").AddComponent<Text>();
        manager.killed = Make("killed").AddComponent<Text>();
        // The bar's fill starts at 1 and falls as enemies reach the target.
        manager.towerHealth = Make("towerHealth").AddComponent<Image>().gameObject;
        manager.dust = Show("dust");
        manager.sound_obj = Make("sound_obj").AddComponent<AudioSource>().gameObject;
        manager.bomb = Make("bombSound").AddComponent<AudioSource>();
        manager.death = Make("deathSound").AddComponent<AudioSource>();
        manager.tower = Make("towerSound").AddComponent<AudioSource>();

        help = Make("HelpScript").AddComponent<HelpScript>();
        help.help = Show("help");
        help.helpCanvas = Show("helpCanvas");
        help.hand1 = Show("hand1");
        help.hand2 = Show("hand2");
        help.hand3 = Show("hand3");
        help.hand4 = Show("hand4");
        help.pool = pool.gameObject;
        help.hint_text = Show("hint_text");
        help.towerHelp = Show("towerHelp");
        help.BombHElpText = Show("BombHElpText");
        help.chariot1 = trains[0].gameObject;
        help.chariot2 = trains[1].gameObject;
        help.chariot3 = trains[2].gameObject;
        help.chariot4 = trains[3].gameObject;
        help.freezeHelp = UnderAnimator("freezeHelp");
        help.fireHelp = UnderAnimator("fireHelp");
        help.BombHelp = UnderAnimator("BombHelp");
        help.showPowerup = Show("showPowerup");
        help.fireText = Show("fireText");
        help.help2 = Show("help2");
        help.firstText = Show("firstText", help.help2.transform);
        help.secondText = Show("secondText", help.help2.transform);
        help.help2Obj = Show("help2Obj");
        // Level 0: an enemy walks into the help trigger on RoadH1. Level 1: enemies to run over.
        Enemy("helpEnemy", help.help.transform, new(3, 0, 15));
        Make("helpTrigger", help.help.transform, new(1, 0, 5), new(1, 1, 1)).AddComponent<HelpTriggerScript>();
        // The first four also become MakeBall's spawn points below.
        Vector3[] spawns = { new(-10, 0, 14), new(14, 0, 10), new(10, 0, -14), new(-14, 0, -10), new(-14, 0, 10), new(14, 0, -10) };
        for (int i = 0; i < spawns.Length; i++) Enemy("enemy" + (i + 1), help.help2Obj.transform, spawns[i]);

        GameObject spawnerObj = Make("EnemySpawnScript");
        help.enemySpawnScript_obj = spawnerObj;
        spawnerObj.AddComponent<AudioSource>();
        spawner = spawnerObj.AddComponent<EnemySpawnScript>();
        MakeBall makeBall = spawnerObj.AddComponent<MakeBall>();
        // AddComponent has already run its Awake; disabling it keeps its Start and Update from
        // running until it is enabled, and enabling it then sends OnEnable.
        makeBall.enabled = false;
        makeBall.spawnPos = spawns.Take(4).Select((position, i) => Make("spawn" + (i + 1), null, position)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            GameObject bar = Make("bar" + (i + 1));
            DOTweenAnimation tween = bar.AddComponent<DOTweenAnimation>();
            // DORestartById("scale") restarts this tween, which grows the bar from its starting
            // scale to 1.2 times over 0.5 seconds.
            tween.id = "scale";
            tween.endValue = new(1.2f, 1.2f, 1.2f);
            tween.duration = 0.5f;
            bars[i] = Make("fillBar" + (i + 1), bar.transform).AddComponent<Image>();
            // Fill bars start empty, unlike an Image's default of 1.
            bars[i].fillAmount = 0;
        }
        spawner.train1 = trains[0].gameObject;
        spawner.train2 = trains[1].gameObject;
        spawner.train3 = trains[2].gameObject;
        spawner.train4 = trains[3].gameObject;
        spawner.fillBar1 = bars[0].gameObject;
        spawner.fillBar2 = bars[1].gameObject;
        spawner.fillBar3 = bars[2].gameObject;
        spawner.fillBar4 = bars[3].gameObject;
        spawner.bomb_trans = Show("bomb_trans");
        spawner.fire_trans = Show("fire_trans");
        spawner.freeze_trans = Show("freeze_trans");
        spawner.loaderText = Show("loaderText");
        spawner.loaderHand1 = Show("loaderHand1");
        spawner.loaderHand2 = Show("loaderHand2");
        spawner.loaderHand3 = Show("loaderHand3");
        spawner.loaderHand4 = Show("loaderHand4");
        spawner.bombCountText = Make("bombCount").AddComponent<Text>();
        spawner.freezeCountText = Make("freezeCount").AddComponent<Text>();
        spawner.fireCountText = Make("fireCount").AddComponent<Text>();
        spawner.tapSound = new AudioClip();

        ui = Make("InGameUIScript").AddComponent<InGameUIScript>();
        ui.pause_Obj = Show("pausePanel");
        ui.ingameUi = Show("ingamePanel");
        Make("fireScript", null, new(0, 0, -12), new(1, 1, 1)).AddComponent<FireScript>();
    }

    /// <summary>A click on the screen point over the named object.</summary>
    public static void Tap(string name)
    {
        // Find sees only active objects and gives null otherwise, which Program checks before it
        // calls Tap.
        Vector3 position = GameObject.Find(name).transform.position;
        // Screen x, y stand for world x, z under the top-down camera. Tap("train1") clicks (-15,
        // 5): the cart's box holds that point, but RoadH1's does not, since |-15 - 0| is not below
        // 30 / 2.
        Engine.Click(new Vector3(position.x, position.z, 0));
    }

    /// <summary>The screen as text.</summary>
    public string Screen()
    {
        float health = manager.target.GetComponent<Health>().health;
        float tower = manager.towerHealth.GetComponent<Image>().fillAmount;
        // Gives one line each for the timer and kills, the bar fills, carts out and carts on fire,
        // the power-up counts, health with the tower bar, and the shown objects.
        return $"timer {manager.timer.text}  killed {manager.killed.text}\n"
            + "bars " + string.Join("  ", roads.Select((road, i) => $"{road} {bars[i].fillAmount:0.00}")) + "\n"
            + "carts out: " + string.Join(" ", roads.Where((road, i) => trains[i].checkTrainPos))
            + "  on fire: " + string.Join(" ", roads.Where((road, i) => trains[i].transform.Find("Fire").gameObject.activeSelf)) + "\n"
            + $"fire {spawner.fireCountText.text}  freeze {spawner.freezeCountText.text}  bomb {spawner.bombCountText.text}\n"
            + $"target health {health}  tower bar {tower:0.00}\n"
            + "shown: " + string.Join(" ", shown.Where(o => o.activeInHierarchy).Select(o => o.name));
    }

    /// <summary>
    /// The position is in world space; a box adds a Collider of that size, which is what clicks and
    /// triggers test against.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, Vector3? box = null)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.transform.position = position;
        if (box != null) obj.AddComponent<Collider>().size = box.Value;
        return obj;
    }

    /// <summary>An object whose name the screen lists while it is shown.</summary>
    GameObject Show(string name, Transform parent = null)
    {
        GameObject obj = Make(name, parent);
        shown.Add(obj);
        return obj;
    }

    /// <summary>Two levels below an Animator, as HelpScript expects.</summary>
    GameObject UnderAnimator(string name)
    {
        GameObject panel = Make(name + "Panel");
        panel.AddComponent<Animator>();
        // The object sits under a Frame child of the Animator's panel; only the object itself goes
        // into shown.
        GameObject obj = Make(name, Make(name + "Frame", panel.transform).transform);
        shown.Add(obj);
        return obj;
    }

    static GameObject Enemy(string name, Transform parent, Vector3 position)
    {
        GameObject enemy = Make(name, parent, position, new(1, 1, 1));
        enemy.tag = "enemy";
        // Added before the script because EnemyMovementScript's Awake fetches the NavMeshAgent.
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Animator>();
        EnemyMovementScript movement = enemy.AddComponent<EnemyMovementScript>();
        movement.speed = 2;
        // With damage 10 against the target's health of 100, ten hits take the health to 0 and the
        // tower bar from 1 to 0 in steps of 0.1.
        movement.damage = 10;
        return enemy;
    }
}
