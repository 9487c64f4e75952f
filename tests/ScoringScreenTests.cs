/*
 * Each test turns result lines into SceneData with Program.ReadResults, opens the scoring screen
 * on it and runs it. It then checks the scene by GameObject name: the texts of TMP_Text
 * components, the fills of Images and the alpha of every CanvasGroup.
 */
using System.IO;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in engine's state is static, so every test stays in this one class and runs alone.
public class ScoringScreenTests
{
    /// <summary>
    /// Returns the very SceneData it opened, so a test can check that the menu receives that
    /// object. skipAt is passed on to Program.Run and is 60 unless given.
    /// </summary>
    private static SceneData Play(string[] lines, float skipAt = 60)
    {
        var results = Program.ReadResults(lines);
        Program.Open(results);
        Program.Run(skipAt);
        return results;
    }

    /// <summary>
    /// Only objects active in the hierarchy are found, so despawned pool rows drop out, and texts
    /// come in scene order.
    /// </summary>
    private static string[] Shown(string name) =>
        Object.FindObjectsOfType<TMP_Text>().Where(t => t.gameObject.name == name).Select(t => t.text).ToArray();

    /// <summary>
    /// SingleOrDefault gives 0 when no active Image has the name and throws when two do.
    /// </summary>
    private static float Fill(string name) => Object.FindObjectsOfType<Image>().Where(i => i.gameObject.name == name).Select(i => i.fillAmount).SingleOrDefault();

    // The sample's end: 10,000 + 1,500 renown, 5,000 carried; 11 motes make 1 spark and 3 of 8.
    private static void AssertSampleAtItsEnd()
    {
        Assert.Equal(new[] { "Boar vanquished!" }, Shown("title"));
        Assert.Equal(new[] { "Beast traits discovered - 3", "Motes collected - 11" }, Shown("stat"));
        Assert.Equal(new[] { "+15%", "+0%" }, Shown("share"));
        Assert.Equal(new[] { "11500" }, Shown("total"));
        Assert.Equal(16_500 / 20_000f, Fill("level bar"));
        Assert.Equal(new[] { "1" }, Shown("sparks"));
        Assert.Equal(3 / 8f, Fill("mote bar"));
        Assert.All(Object.FindObjectsOfType<CanvasGroup>(), group => Assert.Equal(1f, group.alpha));
    }

    [Fact]
    public void Results_play_the_whole_sequence_and_keep_the_totals_in_step()
    {
        Play(File.ReadAllLines("results.txt"));
        AssertSampleAtItsEnd();

        // The eighth mote fills the bar to the end before it empties.
        Program.Open(Program.ReadResults(File.ReadAllLines("results.txt")));
        var most = 0f;
        // Each pass reads the fill before the increment runs Host.Frame, so the first sample comes
        // before any frame, and 1,000 frames are about 20 s of stub time.
        for (var frame = 0; frame < 1000; frame++, Host.Frame())
            most = System.Math.Max(most, Fill("mote bar"));
        // The end value alone, 3/8, cannot show that the bar passed seven eighths on the way.
        Assert.True(most > 7 / 8f);

        // 15,000 carried and the 11,000 base pass a level before any stat row: 6,000 on the bar.
        Play(new[] { "beast Boar", "renown 11000", "avatar 1 15000" });
        // 26,000 less one 20,000 level leaves 6,000, a fill of 0.3.
        Assert.Equal(6_000 / 20_000f, Fill("level bar"));
    }

    [Fact]
    public void A_key_press_mid_sequence_skips_to_the_end_and_later_keys_do_nothing()
    {
        // Nine seconds in, the motes are being counted.
        Play(File.ReadAllLines("results.txt"), skipAt: 9f);
        AssertSampleAtItsEnd();

        // The stub clears anyKeyDown inside the first frame, so the second frame runs with no key
        // held.
        Input.anyKeyDown = true;
        Host.Frame();
        Host.Frame();
        AssertSampleAtItsEnd();
    }

    [Fact]
    public void A_key_press_with_no_sequence_plays_the_sample_data()
    {
        // With no results at all, the screen has only its sample data to show.
        Program.Open(null);
        Program.Run();
        Assert.Equal(new[] { "Boar vanquished!" }, Shown("title"));
        Assert.Equal(11, Shown("stat").Length);
        Assert.Equal(new[] { "10000" }, Shown("total"));
        Assert.Equal(0.5f, Fill("level bar"));
    }

    [Fact]
    public void Return_home_saves_level_and_exp_and_hands_the_data_to_the_menu()
    {
        // 5,000 carried and a 44,000 total wrap the bar twice: level 1 becomes 3, with 9,000 left.
        var results = Play(new[] { "beast Boar", "renown 11000", "avatar 1 5000", "tracking 0 3 1 Tracks" });
        Assert.Equal(0.45f, Fill("level bar"));

        // The menu scene builds one receiver, so the load has a target for the data.
        Host.RegisterScene((int)SceneTransitioner.SceneID.MENU, () => new GameObject().AddComponent<Menu>());
        // Clicks the first active Button in scene order.
        Object.FindObjectsOfType<Button>()[0].onClick.Invoke();
        Assert.Equal((3, 9_000), (GlobalGameData.I.avatarData.renownLevel, GlobalGameData.I.avatarData.renownExp));
        Assert.Equal((int)SceneTransitioner.SceneID.MENU, SceneManager.GetActiveScene().buildIndex);
        // Same, not Equal: the object itself reaches the menu.
        Assert.Same(results, Menu.received);
    }

    [Fact]
    public void A_stat_hidden_from_the_list_is_neither_shown_nor_counted()
    {
        var results = Program.ReadResults(File.ReadAllLines("results.txt"));
        // Hides the traits row, the +15% one in the sample, before the screen opens.
        results.GetData<TrackingData>().stats[0].showInList = false;
        Program.Open(results);
        Program.Run(skipAt: 2f);
        Assert.Equal(new[] { "Motes collected - 11" }, Shown("stat"));
        Assert.Equal(new[] { "10000" }, Shown("total"));
        // Plays the sequence again in full, so both the skip and the whole sequence are shown to
        // leave the total at 10,000.
        Program.Open(results);
        Program.Run();
        Assert.Equal(new[] { "10000" }, Shown("total"));
    }

    private class Menu : MonoBehaviour, ISceneDataReceiver
    {
        /// <summary>
        /// Static, so the test can read it after the load has run.
        /// </summary>
        public static SceneData received;
        public void OnReceivedData(SceneData data) => received = data;
    }
}
