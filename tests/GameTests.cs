/*
 * Drives the game the way a player does, through Program.Run input lines, and checks both the
 * printed screens and the objects left in the scene. The constructor resets shared static state
 * before every test: it registers the scenes, restores the time scale, removes the saved
 * LastLevel, destroys the level reader that outlives scene loads and opens UiStage with one frame.
 * Play captures the printed screens by redirecting Console output, and PlayIn also switches the
 * working folder, where the level editor writes Level.xml. Several tests depend on the level data
 * in the build's Resources folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The game played through the scenes as the start builds them.</summary>
public class GameTests
{
    public GameTests()
    {
        Program.Register();
        // Time is static, so a test that ends paused would otherwise leave the next one at time
        // scale 0.
        Time.timeScale = 1;
        // Without a saved LastLevel each test starts from the first level unless it sets one
        // itself.
        PlayerPrefs.DeleteKey("LastLevel");
        // The reader kept from an earlier test is only queued for destruction here and is removed
        // by the frame that "wait 0" runs; clearing thisobj lets the UiStage load set up a fresh
        // reader.
        if (XMlReader.thisobj != null) Object.Destroy(XMlReader.thisobj.gameObject);
        XMlReader.thisobj = null;
        Application.LoadLevel("UiStage");
        Program.Run("wait 0");
    }

    /// <summary>
    /// Looked up on every use, because a scene reload replaces the controller object.
    /// </summary>
    static GameManager Game => GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
    static BubbleCtrl Bubble(string name) => GameObject.Find(name).GetComponent<BubbleCtrl>();
    static string Scene => SceneManager.Scenes[Application.loadedLevel].name;

    /// <summary>Plays the start's input lines and gives back what the screen showed.</summary>
    static string Play(params string[] lines)
    {
        var screen = new StringWriter();
        // Console output stays redirected after the call; each Play swaps in a new writer, so it
        // returns only its own lines.
        System.Console.SetOut(screen);
        foreach (var line in lines) Program.Run(line);
        return screen.ToString();
    }

    /// <summary>Plays the lines with the given working folder, where the level editor saves.</summary>
    static string PlayIn(string folder, params string[] lines)
    {
        var before = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        // The finally restores the previous folder, so later writes of PlayerPrefs.txt go back to
        // the usual place.
        try { return Play(lines); }
        finally { Directory.SetCurrentDirectory(before); }
    }

    [Fact]
    public void MainMenuKeepsOneReaderScrollsAndRunsItsButtons()
    {
        var reader = XMlReader.thisobj;
        Play("UiManager MainMenu");
        Assert.Single(Object.FindObjectsOfType<XMlReader>());
        Assert.Same(reader, XMlReader.thisobj);
        var tile = Object.FindObjectsOfType<BackGroundTile>()[0];
        // 640 and 360 are half the stub camera's 1280 by 720 pixels.
        Assert.Equal(new Vector3(640, 360, 1), tile.transform.localScale);
        var offset = tile.offset;
        PlayerLoop.Frame(0.5f);
        // One 0.5-second frame at time scale 1 moves the offset by speed times 0.5: (0.1, 0.05)
        // times 0.5 adds (0.05, 0.025).
        Assert.Equal(offset + tile.speed * 0.5f, tile.Mat.GetTextureOffset("_MainTex"));
        PlayerPrefs.SetInt("LastLevel", 2);
        Play("UiManager ClearSave");
        Assert.Equal(0, PlayerPrefs.GetInt("LastLevel"));
        bool quit = false;
        // Main's handler is not attached in tests, so this handler is the only sign that Quit ran.
        Application.quitting += () => quit = true;
        Play("UiManager Quit");
        Assert.True(quit);
        Play("UiManager StartGame");
        Assert.Equal("BubbletestGround", Scene);
    }

    [Fact]
    public void LevelDataGivesTheLevelOfAnIdOrTheEmptyLevel()
    {
        Assert.Equal(6, XMlReader.thisobj.GetLevel(2).Bubbles.Count);
        // An id missing from the data gives a level whose lvlId is 12345.
        Assert.Equal(12345, XMlReader.thisobj.GetLevel(99).lvlId);
    }

    [Fact]
    public void LevelStartBuildsTheLevelAfterTheSavedOne()
    {
        // With level 1 saved, starting plays "Level 2" from the shipped data.
        PlayerPrefs.SetInt("LastLevel", 1);
        Play("UiManager StartGame");
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("Bubble").Length);
        // The asserted position is 2.5 times the cell's numbers: 2 × 2.5 = 5 and 3 × 2.5 = 7.5.
        Assert.Equal(new Vector3(5, 7.5f, 0), GameObject.Find("2,3").transform.position);
        Assert.Equal(BubbleCtrl.BubbleType.Purple, Bubble("2,3").BblType);
        Assert.Equal("PurpleModel", Bubble("2,3").CurrentModel.name);
        Assert.Equal("Level 2", Game.LevelDesc.text);
        Assert.Equal("5", Game.Moves.text);
        Assert.Equal(new Vector3(5, 5, -10), Camera.main.transform.position);
    }

    [Fact]
    public void LevelStartWithoutAReaderThrows()
    {
        Object.Destroy(XMlReader.thisobj.gameObject);
        XMlReader.thisobj = null;
        var error = Assert.Throws<MissingComponentException>(() => Application.LoadLevel("BubbletestGround"));
        Assert.Equal("No Lvl Reader Found", error.Message);
    }

    [Fact]
    public void TapSpendsAMoveAndPopsTheBubbleAtZeroButNotWhilePaused()
    {
        // The tap made while paused leaves the bubble Black; only the tap after unpausing spends a
        // move, taking Moves from 5 to 4.
        Play("UiManager StartGame", "UiManager Pause", "1,1 OnMouseDown");
        Assert.Equal(BubbleCtrl.BubbleType.Black, Bubble("1,1").BblType);
        Play("UiManager Pause", "1,1 OnMouseDown");
        Assert.Equal("4", Game.Moves.text);
        Assert.Equal("RedModel", Bubble("1,1").CurrentModel.name);
        // Two more taps pop the bubble, which plays its sound and particles and hides its sprite
        // and collider before the object is removed about 3 seconds later.
        Assert.Contains("sound: Explosion", Play("1,1 OnMouseDown", "1,1 OnMouseDown"));
        var bubble = Bubble("1,1");
        Assert.False(bubble.GetComponent<SpriteRenderer>().enabled);
        Assert.False(bubble.GetComponent<Collider2D>().enabled);
        Assert.True(Object.FindObjectsOfType<ParticleSystem>()[0].isPlaying);
        Play("wait 3");
        Assert.Null(GameObject.Find("1,1"));
    }

    [Fact]
    public void PurpleBubbleFiresProjectilesThatHitItsNeighboursForFree()
    {
        Play("UiManager StartGame", "2,2 OnMouseDown");
        Assert.Equal(4, Object.FindObjectsOfType<Projectile>().Length);
        // One 0.3-second frame is a single Update and a single overlap check, so the asserts see
        // one step of projectile movement.
        PlayerLoop.Frame(0.3f);
        Assert.Equal(BubbleCtrl.BubbleType.Purple, Bubble("1,2").BblType);
        Assert.Equal(BubbleCtrl.BubbleType.Purple, Bubble("3,2").BblType);
        Assert.Equal(0, (int)Bubble("2,3").BblType);
        Assert.Equal(5, Object.FindObjectsOfType<Projectile>().Length);
        Assert.Equal("4", Game.Moves.text);
    }

    [Fact]
    public void ClearingTheLevelWinsAndSavesTheNextLevel()
    {
        var screen = Play("UiManager StartGame", "2,2 OnMouseDown", "wait 1", "1,2 OnMouseDown", "wait 1", "1,1 OnMouseDown", "1,1 OnMouseDown", "wait 3");
        // Run prints open panels before sounds, which is why the panel line comes straight before
        // the sound line.
        Assert.Contains("open: SuccesPanel\n  sound: Succes", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("LastLevel"));
        // LastLevel 1 is saved, so reloading plays Level 2.
        Play("UiManager ReloadLvl");
        Assert.Equal("Level 2", Game.LevelDesc.text);
    }

    [Fact]
    public void RunningOutOfMovesLoses()
    {
        Play("UiManager StartGame");
        // Five taps spend all five moves; the failure shows only on the next tap, not after
        // waiting.
        for (int i = 0; i < 5; i++) Play("1,2 OnMouseDown");
        Assert.DoesNotContain("FailPanel", Play("wait 1"));
        Assert.Contains("open: FailPanel\n  sound: Fail", Play("1,2 OnMouseDown"));
        // The Fail sound was cleared once printed, so the next screen shows no sound.
        Assert.DoesNotContain("sound", Play("wait 0"));
        Assert.Equal(0, PlayerPrefs.GetInt("LastLevel"));
    }

    [Fact]
    public void PauseToggles()
    {
        Play("UiManager StartGame", "UiManager Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("PausePnl"));
        Play("UiManager Pause");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("PausePnl"));
        // Reloading after a tap restores the full five moves.
        Play("1,1 OnMouseDown", "UiManager ReloadLvl");
        Assert.Equal("5", Game.Moves.text);
        // Going to the menu while paused also resets the time scale to 1.
        Play("UiManager Pause", "UiManager MainMenu");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("UiStage", Scene);
    }

    [Fact]
    public void TutorialOpensWhenItsFlagIsSetAndIsDismissed()
    {
        PlayerPrefs.SetInt("LastLevel", 1);
        Play("UiManager StartGame", "GameController ShowTutorial");
        Assert.False(Game.TutPanel.activeSelf);
        // The tutorial flag is a preference keyed by the level id, here "2"; it is deleted
        // straight after use so later tests and runs don't see it.
        PlayerPrefs.SetInt("2", 1);
        Play("GameController ShowTutorial", "UiManager Pause");
        PlayerPrefs.DeleteKey("2");
        var tutorial = Game.TutPanel.GetComponent<TutManager>();
        // The tutorial resource object "2Res" is put under the tutorial panel.
        Assert.Same(tutorial.transform, GameObject.Find("2Res").transform.parent);
        Assert.NotNull(tutorial.TutImage.GetComponent<Animator>());
        Play("TutPanel Dismiss");
        Assert.False(Game.TutPanel.activeSelf);
        // Dismiss hides the panel and undoes the pause started by the test's Pause line.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LevelEditorWritesTheAddedLevelsToANewFile()
    {
        // A fresh temporary folder means Level.xml doesn't exist yet, which the editor reports on
        // screen.
        var folder = Directory.CreateTempSubdirectory().FullName;
        Application.LoadLevel("LevelEditor");
        var screen = PlayIn(folder, "type X 2", "type Y 1", "LevelEditor GenerateGrid", "type 2,1 3", "type LvlId 7", "type LvlMove 4",
            "type LvlTut 7Res", "LevelEditor AddNext", "type X 1", "type Y 1", "LevelEditor GenerateGrid", "LevelEditor AddNext", "LevelEditor AddToXml", "LevelEditor AddToXml");
        Assert.Contains("File Is not There ...", screen);
        using var file = File.OpenRead(Path.Combine(folder, "Level.xml"));
        var levels = (List<Level>)new XmlSerializer(typeof(List<Level>)).Deserialize(file);
        Assert.Equal(new[] { 7, 8 }, levels.Select(level => level.lvlId));
        Assert.Equal("2,1", levels[0].Bubbles.Single().position);
        Assert.Equal(3, levels[0].Bubbles[0].power);
        Assert.Equal("7Res", levels[0].TutRes);
        Assert.Empty(levels[1].Bubbles);
        // The stream is closed before the same file is rewritten; the using declaration disposes
        // it again later, which FileStream allows.
        file.Dispose();
        // A file holding only "<Level>" is not valid level XML; AddToXml must leave it unchanged.
        File.WriteAllText(file.Name, "<Level>");
        PlayIn(folder, "LevelEditor AddToXml");
        Assert.Equal("<Level>", File.ReadAllText(file.Name));
    }

    [Fact]
    public void LevelEditorMergesWithTheGamesLevelDataWhichThenPlays()
    {
        var resources = Path.Combine(System.AppContext.BaseDirectory, "Resources");
        // The test writes into the shipped Level.xml, so the original text is kept and written
        // back in finally for the other tests.
        var shipped = File.ReadAllText(Path.Combine(resources, "Level.xml"));
        try
        {
            Application.LoadLevel("LevelEditor");
            PlayIn(resources, "type X 1", "type Y 1", "LevelEditor GenerateGrid", "type 1,1 2", "type LvlId 4", "type LvlMove 1", "LevelEditor AddNext", "LevelEditor AddToXml");
            // LastLevel 3 makes the game load level 4, the one just added.
            PlayerPrefs.SetInt("LastLevel", 3);
            Application.LoadLevel("BubbletestGround");
            Play("wait 0", "1,1 OnMouseDown");
            Assert.Equal("Level 4", Game.LevelDesc.text);
            Assert.Equal(BubbleCtrl.BubbleType.Purple, Bubble("1,1").BblType);
            // Level 1 can still be read, so the editor merged its level into the existing data
            // rather than replacing it.
            Assert.Equal(1, XMlReader.thisobj.GetLevel(1).lvlId);
        }
        finally
        {
            File.WriteAllText(Path.Combine(resources, "Level.xml"), shipped);
        }
    }
}
