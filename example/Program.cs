// Does the engine's part for the scoring screen: builds its scene as the scene file would hold it,
// hands it a hunt's results, runs frames, presses keys and clicks Return home.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Scoring;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static BeastBreaker.Shared.SceneTransitioner;
using Object = UnityEngine.Object;

public static class Program
{
    // Usage: [FILE] [--skip SECONDS]
    public static void Main(string[] args)
    {
        var skip = Array.IndexOf(args, "--skip");
        // The skip index is -1 when "--skip" is absent. When "--skip" is the first argument there
        // is no results file, so Open gets null and debug play starts.
        Open(args.Length > 0 && skip != 0 ? ReadResults(File.ReadAllLines(args[0])) : null);
        // Without "--skip", skipAt is 60, which Run's 60-second limit never reaches, so no key is
        // pressed. "--skip 2.5" parses "2.5" the same way under any culture.
        Run(skip < 0 ? 60 : float.Parse(args[skip + 1], CultureInfo.InvariantCulture));
        // Images print their fill to at most three decimals, so 0.4567 prints as "0.457".
        foreach (var shown in Object.FindObjectsOfType<Component>())
            if (shown is TMP_Text or Image)
                Console.WriteLine($"{shown.gameObject.name}: {(shown as TMP_Text)?.text ?? $"{((Image)shown).fillAmount:0.###}"}");
        // The built scene holds a single Button, Return home, so index 0 is that button.
        Object.FindObjectsOfType<Button>()[0].onClick.Invoke();
        var avatar = GlobalGameData.I.avatarData;
        Console.WriteLine($"saved level {avatar.renownLevel}, exp {avatar.renownExp}; scene {(SceneID)SceneManager.GetActiveScene().buildIndex}");
    }

    // One item a line: beast NAME, renown N, avatar LEVEL EXP (carried in), tracking|battle ID AMOUNT MULTIPLIER NAME.
    public static SceneData ReadResults(string[] lines)
    {
        // The split stops at five parts so a stat's name keeps its spaces. "tracking 3 4 0.05
        // Tracks found" gives id 3, amount 4, multiplier 0.05 and name "Tracks found".
        var items = lines.Select(line => line.Split(' ', 5)).ToLookup(item => item[0]);
        // First throws when the file has no avatar line, and the same holds for the beast and
        // renown lines below.
        var avatar = items["avatar"].First();
        GlobalGameData.I.avatarData = new AvatarData { renownLevel = int.Parse(avatar[1]), renownExp = int.Parse(avatar[2]) };
        var beast = ScriptableObject.CreateInstance<BeastIdentity>();
        // The parts after "beast" are joined with single spaces, so "beast Great Horned Boar"
        // gives "Great Horned Boar".
        beast.displayName = string.Join(' ', items["beast"].First()[1..]);
        // Arguments go to StatData as amount, name, multiplier. The example row scores 4 × 0.05 =
        // 0.2, which is 20 of a base renown of 100.
        StatData[] Stats(string kind) => items[kind].Select(item => new StatData(int.Parse(item[2]), item[4],
            float.Parse(item[3], CultureInfo.InvariantCulture)) { id = int.Parse(item[1]) }).ToArray();
        // GetData picks each object out by its type, so the order of these arguments does not
        // matter.
        return new SceneData(new ExpeditionData { renownReward = int.Parse(items["renown"].First()[1]) },
            new TrackingData { beastIdentity = beast, stats = Stats("tracking") }, new BattleData { stats = Stats("battle") });
    }

    // With results, as a hunt hands them on; with none, a key press on the first frame starts debug play.
    public static void Open(SceneData results)
    {
        // The builder is registered under the scoring index before either branch loads that scene.
        Host.RegisterScene((int)SceneID.SCORING, BuildScoringScene);
        // TransitionToScene hands the results to every ISceneDataReceiver once the scene has
        // loaded.
        if (results != null)
            I.TransitionToScene(SceneID.SCORING, results);
        else
        {
            // Loading directly passes no data, so no receiver gets OnReceivedData. The key press
            // set on the next line is there for the screen's first frame.
            SceneManager.LoadScene((int)SceneID.SCORING);
            Input.anyKeyDown = true;
        }
    }

    // Runs frames until the screen turns itself off, for a minute at most, pressing a key skipAt seconds in.
    public static void Run(float skipAt = 60)
    {
        var screen = Object.FindObjectsOfType<ScoringScreenViewController>()[0];
        // Each pass of the loop advances one frame. With skipAt 2.5, frames before 2.5 seconds
        // leave the key flag unchanged, and from then on it is set true every frame.
        for (var start = Time.time; screen.enabled && Time.time - start < 60; Host.Frame())
            Input.anyKeyDown |= Time.time - start >= skipAt;
    }

    private static void BuildScoringScene()
    {
        var root = new GameObject();
        root.SetActive(false);
        var title = Child(root, "title");
        var renown = Child(root, "renown");
        var renownView = Set(renown.AddComponent<TotalRenownView>(), "fader", Fader(renown),
            "totalRenownLabel", Label(renown, "total"), "levelFill", Child(renown, "level bar").AddComponent<Image>());
        var motes = Child(root, "motes");
        var motePool = Pool(motes, out var mote);
        // The pings pool and its template sit under the mote template, so each mote spawned from
        // it is instantiated with them.
        var pings = Pool(mote, out var ping);
        Set(ping.AddComponent<PingView>(), "parentPool", pings);
        Set(mote.AddComponent<MoteView>(), "fader", Fader(mote), "sparkCount", Label(mote, "sparks"),
            "moteCountFill", Child(mote, "mote bar").AddComponent<Image>(), "pingsPool", pings);
        var companion = Child(root, "companion");
        var home = Child(root, "return home");
        // The two StatsList calls build separate "stats" children, one for tracking rows and one
        // for battle rows.
        Set(root.AddComponent<ScoringScreenViewController>(), "titleText", title.AddComponent<TMP_Text>(), "titleFader", Fader(title),
            "totalRenownView", renownView, "trackingStats", StatsList(root), "battleStats", StatsList(root),
            "collectedMotesView", Set(motes.AddComponent<CollectedMotesView>(), "moteViewPool", motePool, "fader", Fader(motes)),
            "companionFader", Fader(companion), "returnHomeButton", home.AddComponent<Button>(), "returnHomeFader", Fader(home));
        root.SetActive(true);
    }

    private static StatsListView StatsList(GameObject parent)
    {
        var list = Child(parent, "stats");
        var pool = Pool(list, out var row);
        Set(row.AddComponent<StatView>(), "fader", Fader(row), "nameText", Child(row, "stat").AddComponent<TMP_Text>(),
            "renownText", Child(row, "share").AddComponent<TMP_Text>());
        return Set(list.AddComponent<StatsListView>(), "fader", Fader(list), "statViewPool", pool);
    }

    // The pool's prefab is an inactive template under it; rows spawn beside it.
    private static PrefabPool Pool(GameObject target, out GameObject template)
    {
        template = Child(target, null);
        template.SetActive(false);
        return Set(target.AddComponent<PrefabPool>(), "prefab", template);
    }

    private static ResourceLabelView Label(GameObject parent, string name)
    {
        var label = Child(parent, name);
        return Set(label.AddComponent<ResourceLabelView>(), "text", label.AddComponent<TMP_Text>());
    }

    private static CanvasGroupFader Fader(GameObject target)
    {
        // Each fader gets its own CanvasGroup on the same object.
        target.AddComponent<CanvasGroup>();
        return target.AddComponent<CanvasGroupFader>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // Sets private [SerializeField] fields by name, as the scene file would.
    private static T Set<T>(T target, params object[] fields)
    {
        // Fields alternate name and value. GetField finds only non-public instance fields declared
        // on T itself, so a wrong name yields null and SetValue throws.
        for (var i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        return target;
    }
}
