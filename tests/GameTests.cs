/*
 * Drives a game scene through text commands handed to Host.Run, such as click, wait, tap, swipe,
 * call, key, axis and hold, then checks the scene's objects, saved PlayerPrefs, recorded analytics
 * events, posted best scores and console output. Each test starts from the constructor, which
 * clears saved state and loads a fresh scene with the random seed fixed, so path layouts repeat
 * between runs. Tests that need saved values at launch set them and call Load again. Straight
 * makes the path predictable before Play, and the lookup helpers read positions and UI text
 * directly from Engine.objects.
 */
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/JOBS.md, through the host's scene and commands, then the rules they rest on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects everything the scene writes to the console; tests search it for effect, sound and
    /// collision lines.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so these resets run before every test and each
    /// one starts with empty prefs, no analytics events, no best scores and its own log.
    /// </summary>
    public GameTests()
    {
        // Saved prefs go to a file under the temp folder, and DeleteAll wipes whatever an earlier
        // test left there.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "hopper-tests", "prefs.txt");
        PlayerPrefs.DeleteAll();
        GameAnalytics.events.Clear();
        Social.bestScores.Clear();
        System.Console.SetOut(log);
        Load();
    }

    /// <summary>
    /// The old scene is unloaded first, and the seed is set before the scene is built and loaded so
    /// any random choices made there repeat. The short wait lets start-up run before a test looks
    /// at anything. Prefs set before a call are what the new scene sees at launch.
    /// </summary>
    static void Load()
    {
        Engine.Unload();
        UnityEngine.Random.InitState(1);
        Scene.Build();
        Engine.Load();
        Do("wait 0.1");
    }

    /// <summary>
    /// Each command runs to completion before the next, in the order given, so wait lines separate
    /// steps in time.
    /// </summary>
    static void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Host.Run(line);
        }
    }

    /// <summary>
    /// First throws if no object has that name, which fails the test; with duplicates the first one
    /// in Engine.objects wins.
    /// </summary>
    static GameObject Find(string name) { return Engine.objects.First(o => o.name == name); }
    /// <summary>
    /// activeInHierarchy is false when the object or any parent is inactive, so a hidden menu also
    /// hides its children.
    /// </summary>
    static bool Active(string name) { return Find(name).activeInHierarchy; }
    static string Text(string name) { return Find(name).GetComponent<Text>().text; }
    static Button Button(string name) { return Find(name).GetComponent<Button>(); }
    /// <summary>
    /// Looked up anew on each use rather than cached, since tests reload the scene.
    /// </summary>
    static Player Player { get { return Object.FindObjectOfType<Player>(); } }
    static Vector3 At { get { return Player.transform.position; } }
    static Tile[] Tiles() { return TileManager.instance.GetComponentsInChildren<Tile>(); }
    /// <summary>
    /// Picks the tile on the centre line (x near 0) whose z is within 0.1 of the value; on a
    /// straight path laid in 2-unit steps, TileAt(6) is the third tile ahead of the origin. Throws
    /// if none matches.
    /// </summary>
    static Tile TileAt(float z) { return Tiles().First(t => Mathf.Abs(t.transform.position.z - z) < 0.1f && Mathf.Abs(t.transform.position.x) < 0.1f); }
    /// <summary>
    /// Unity objects convert to bool, so GetComponent&lt;Coin&gt;() counts as true only when a Coin
    /// is attached.
    /// </summary>
    static int ActiveCoins() { return Engine.objects.Count(o => o.activeInHierarchy && o.GetComponent<Coin>()); }

    // A straight path forward, with the given chances of hurdles and coins.
    static void Straight(float hurdles = 0, float coins = 0)
    {
        // Zero difficulty together with the constraint switched off gives a path without turns;
        // the last test shows that with the constraint left on, the path still turns at zero
        // difficulty.
        GameManager.Instance.DifficultyFactor = 0;
        GameManager.Instance.hurdleChance = hurdles;
        GameManager.Instance.rewardChance = coins;
        TileManager.instance.viewPortConstraint = false;
    }

    // Runs forward for the given time, then turns off the path.
    static void RunOffThePath(string seconds)
    {
        // The first tap starts the run down the straight path and the second turns the player
        // left, off the only line of tiles, so they fall.
        Do("click Play", "wait 1", "tap", "wait " + seconds, "tap");
    }

    /// <summary>
    /// Load runs again after the prefs are set, because the constructor's scene read them while
    /// they were empty.
    /// </summary>
    [Fact]
    public void LaunchShowsWhatIsSaved()
    {
        PlayerPrefs.SetInt("HS", 7);
        PlayerPrefs.SetInt("GP", 3);
        PlayerPrefs.SetInt("Coins", 12);
        PlayerPrefs.SetInt("Mute", 1);
        Load();
        Assert.Equal("Best: 7", Text("Best"));
        Assert.Equal("Games Played: 3", Text("Games Played"));
        Assert.Equal("12", Text("Coins"));
        Assert.Equal("Sound Off", Find("Sound").GetComponent<Image>().sprite.name);
        Assert.Equal("Hopper", Text("Item Name"));
    }

    [Fact]
    public void PlayLaysThePathAndCountsTheGame()
    {
        Do("click Play", "wait 0.1");
        Assert.False(Active("Main Menu"));
        Assert.True(Active("Score"));
        Assert.True(Active("Help"));
        Assert.Equal(1, PlayerPrefs.GetInt("GP"));
        // Just after Play some tiles are still between y -0.1 and -4.9, so tiles rise into place
        // rather than appearing at height 0.
        Assert.Contains(Tiles(), t => t.transform.position.y < -0.1f && t.transform.position.y > -4.9f);
        Do("wait 3");
        Assert.False(Active("Help"));
        // Each step of the path goes 2 units forward (+z) or left (-x), so z - x grows by 2 per
        // tile and sorting on it puts tiles in path order; the origin is prepended as the start.
        var path = Tiles().Select(t => t.transform.position).OrderBy(p => p.z - p.x).Prepend(Vector3.zero).ToArray();
        Assert.All(path, p => Assert.Equal(0, p.y, 2));
        // Consecutive points are 2 apart; at a turn, (0,0,2) to (-2,0,2) still has magnitude 2.
        Assert.All(path.Skip(1).Select((p, i) => (p - path[i]).magnitude), step => Assert.Equal(2, step, 2));
    }

    /// <summary>
    /// Five seconds after the first tap the score reads 5 and the player is past z 19; tiles behind
    /// have dropped away while new ones are laid beyond z 24.
    /// </summary>
    [Fact]
    public void TapsRunAndTurnOnAPathThatNeverRunsOut()
    {
        Straight();
        Do("click Play", "wait 1", "tap", "wait 5");
        Assert.Equal("5", Text("Score"));
        Assert.True(At.z > 19);
        Assert.Contains(Tiles(), t => t.transform.position.y < -1);
        Assert.Contains(Tiles(), t => t.transform.position.z > 24 && Mathf.Abs(t.transform.position.y) < 0.1f);
        Do("tap", "wait 0.2");
        Assert.True(At.x < -0.5f);
    }

    [Fact]
    public void SwipeUpJumpsOnceAndCrossesAGap()
    {
        Straight();
        Do("click Play", "wait 1");
        var gap = TileAt(6);
        // The hurdle from pool 1 knocks its tile down (checked below as y < -1), turning the tile
        // at z 6 into a gap.
        Pooler.Instance.GetPooledItem(1).ActivateHurdle(gap);
        Do("tap");
        // Time steps in 0.02 s slices until the player reaches z 3.6, so the jump starts about 2.4
        // units before the gap.
        while (At.z < 3.6f)
        {
            Do("wait 0.02");
        }
        // Two swipes in a row check that a jump already under way ignores the second one.
        Do("swipe up", "swipe up");
        var highest = At.y;
        // Sixty 0.02 s steps cover 1.2 s, enough to rise, peak between 3 and 4 units, finish a 360
        // degree roll and land past z 8 on the far side.
        for (var i = 0; i < 60; i++)
        {
            Do("wait 0.02");
            highest = System.Math.Max(highest, At.y);
        }
        Assert.True(gap.transform.position.y < -1);
        Assert.InRange(highest, 3, 4);
        Assert.Equal(360, Player.rollAngle, 1);
        Assert.False(Player.jumping);
        Assert.False(Player.dead);
        Assert.True(At.z > 8);
    }

    [Fact]
    public void RunningThroughCoinsCollectsThem()
    {
        Straight(coins: 1);
        Do("click Play", "wait 1");
        // Counted before running; each coin collected is switched off, so the active count drops
        // by exactly the coins gained, and the saved total and label match it.
        var laid = ActiveCoins();
        Do("tap", "wait 3");
        var coins = Stats.Instance.Coins;
        Assert.True(coins > 0);
        Assert.Equal(laid - coins, ActiveCoins());
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(coins.ToString(), Text("Coins"));
        Assert.Contains("Effect: Pickup Effect", log.ToString());
        Assert.Contains("Sound: Coin", log.ToString());
    }

    [Fact]
    public void ZappersKillAndHurdlesKnockTilesDown()
    {
        Straight();
        // Without a rewarded ad there is no revive offer, so death goes straight to Game Over.
        AdManager.Instance.rewardedReady = false;
        Do("click Play", "wait 1");
        // Pool 0 gives a zapper that kills on contact at z 4; pool 1 gives a hurdle that knocks
        // the tile at z 10 down and then switches off.
        var zapper = Pooler.Instance.GetPooledItem(0);
        zapper.ActivateHurdle(TileAt(4));
        var knocker = Pooler.Instance.GetPooledItem(1);
        var knocked = TileAt(10);
        knocker.ActivateHurdle(knocked);
        Do("tap", "wait 1.5");
        Assert.False(Player.model.activeSelf);
        Assert.Contains("Effect: Hit Effect", log.ToString());
        Assert.True(Active("Game Over"));
        Assert.False(knocker.gameObject.activeSelf);
        Assert.True(knocked.transform.position.y < -1);
        // Two seconds later the knocked tile is back at height 0 but laid again beyond z 24, while
        // the zapper stays until five more seconds have passed.
        Do("wait 2");
        Assert.Equal(0, knocked.transform.position.y, 1);
        Assert.True(knocked.transform.position.z > 24);
        Assert.True(zapper.gameObject.activeSelf);
        Do("wait 5");
        Assert.False(zapper.gameObject.activeSelf);
    }

    [Fact]
    public void DeathEndsTheRunAndPostsTheBest()
    {
        Straight(coins: 1);
        AdManager.Instance.rewardedReady = false;
        RunOffThePath("1.2");
        // After about 1.2 s of running the turn takes the player off the path; 0.6 s later they
        // have dropped below 0.5, and 0.4 s after that Game Over is up.
        Do("wait 0.6");
        Assert.True(At.y < 0.5f);
        Do("wait 0.4");
        Assert.True(Active("Game Over"));
        // A first score of 1 becomes the best, is saved under HS and posted to the leaderboard,
        // and leftover coins are cleared from the path.
        Assert.Equal("Best: 1", Text("High Score"));
        Assert.Equal(1, PlayerPrefs.GetInt("HS"));
        Assert.Equal(1, Social.bestScores[GPGSIds.leaderboard_high_scores]);
        Assert.Equal(0, ActiveCoins());
        // No interstitial after the first game; the second death, after Retry, shows one.
        Assert.Equal(0, AdManager.Instance.interstitialsShown);
        Do("click Retry");
        RunOffThePath("0");
        Do("wait 1");
        Assert.Equal(1, AdManager.Instance.interstitialsShown);
    }

    [Fact]
    public void ReviveRewindsTimeOncePerRun()
    {
        Straight();
        RunOffThePath("2");
        Do("wait 0.5");
        // The revive offer freezes time at scale 0 until a choice is made.
        Assert.True(Active("Revive Menu"));
        Assert.Equal(0, Time.timeScale);
        // After reviving, the player stands back on the centre line near the start with every tile
        // raised, and a tap runs them forward again.
        Do("click Revive", "wait 3");
        Assert.False(Player.locked);
        Assert.Equal(0, At.x, 1);
        Assert.True(At.z < 4);
        Assert.All(Tiles(), t => Assert.True(t.transform.position.y > -0.1f));
        var revived = At;
        Do("tap", "wait 0.5");
        Assert.True(At.z > revived.z + 1.5f);
        // Falling a second time in the same run skips the offer and ends the game.
        Do("tap", "wait 1");
        Assert.False(Active("Revive Menu"));
        Assert.True(Active("Game Over"));
    }

    [Fact]
    public void NoThanksEndsTheRun()
    {
        Straight();
        RunOffThePath("2");
        Do("wait 0.5", "click No Thanks", "wait 1");
        Assert.False(Active("Revive Menu"));
        Assert.True(Active("Game Over"));
        // Declining restores normal time before Game Over.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ReviveNeedsTwoRecordedTiles()
    {
        Straight();
        // Only 1.3 s of running, against 2 s in the revive test, and the offer is skipped although
        // rewardedReady is left as it is in that test.
        RunOffThePath("1.3");
        Do("wait 1");
        Assert.False(Active("Revive Menu"));
        Assert.True(Active("Game Over"));
    }

    [Fact]
    public void RetryBringsBackTheMenuForAFreshRun()
    {
        Straight();
        AdManager.Instance.rewardedReady = false;
        RunOffThePath("1.2");
        // Retry resets to the menu: best and games played carry over, score returns to 0, the
        // player waits at (0,1,0) and tiles are parked above y 200 until Play lays them at height
        // 0.
        Do("wait 1", "click Retry");
        Assert.True(Active("Main Menu"));
        Assert.False(Active("Game Over"));
        Assert.Equal("Best: 1", Text("Best"));
        Assert.Equal("Games Played: 1", Text("Games Played"));
        Assert.Equal("0", Text("Score"));
        Assert.Equal(Vector3.up, At);
        Assert.All(Tiles(), t => Assert.True(t.transform.position.y > 200));
        Do("click Play", "wait 1");
        Assert.All(Tiles(), t => Assert.Equal(0, t.transform.position.y, 2));
    }

    [Fact]
    public void ShopBrowsesTheCarousel()
    {
        PlayerPrefs.SetInt("Coins", 15);
        Do("click Shop", "wait 0.5");
        Assert.True(Active("Shop Menu"));
        Assert.False(Active("Main Menu"));
        Assert.Equal("15", Text("Coins"));
        // Opening the shop moves the camera past x 50.
        Assert.True(Camera.main.transform.position.x > 50);
        // A left swipe moves to item 1 and saves it as LastSelected. Robot costs 10, so with 15
        // coins Unlock is enabled while Select stays off until it is owned; the shown item is
        // scaled to 2.5.
        Do("swipe left", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("LastSelected"));
        Assert.Equal("Robot", Text("Item Name"));
        Assert.Equal("10", Text("Price"));
        Assert.True(Active("Lock"));
        Assert.Equal(2.5f, Find("Robot").transform.localScale.x, 2);
        Assert.False(Button("Select").interactable);
        Assert.True(Button("Unlock").interactable);
        Assert.True(Active("Try"));
        Do("click Back");
        Assert.True(Active("Main Menu"));
        Assert.False(Active("Shop Menu"));
    }

    [Fact]
    public void UnlockNeedsTheCoinsForTheSelectedItem()
    {
        // Exactly 10 coins is enough for the 10-coin Robot, so the check allows coins equal to the
        // price; the next item, Ninja, is out of reach.
        PlayerPrefs.SetInt("Coins", 10);
        Do("click Shop", "swipe left", "wait 1");
        Assert.True(Button("Unlock").interactable);
        Do("swipe left", "wait 1");
        Assert.Equal("Ninja", Text("Item Name"));
        Assert.False(Button("Unlock").interactable);
        // Reopening the shop returns to the last item viewed, and Unlock is still disabled for it.
        Do("click Back", "click Shop");
        Assert.False(Button("Unlock").interactable);
    }

    [Fact]
    public void UnlockSpendsTheCoins()
    {
        PlayerPrefs.SetInt("Coins", 15);
        Do("click Shop", "swipe left", "wait 1", "click Unlock");
        // 15 - 10 leaves 5, both shown and saved; Ship1 marks item 1 as owned, and the spend is
        // sent as a Sink event with amount and item id.
        Assert.Equal("5", Text("Coins"));
        Assert.Equal(5, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("Ship1"));
        Assert.False(Active("Lock"));
        Assert.Equal("Unlocked", Find("Robot").GetComponent<Renderer>().material.name);
        Assert.Equal("Sink:Coins:10:Character:CH-1", GameAnalytics.events.Last());
    }

    [Fact]
    public void SelectMakesTheCharacterThePlayers()
    {
        // Ownership is read at launch, hence the reload before opening the shop.
        PlayerPrefs.SetInt("Ship1", 1);
        Load();
        Do("click Shop", "swipe left", "wait 1", "click Select", "wait 0.1");
        // Select swaps the player's model for the chosen one and moves the camera back from the
        // shop.
        Assert.Same(Find("Robot Model"), Player.model);
        Assert.True(Active("Robot Model"));
        Assert.False(Active("Hopper Model"));
        Assert.False(Active("Shop Menu"));
        Assert.True(Camera.main.transform.position.x < 50);
    }

    [Fact]
    public void TryLendsALockedCharacterForOneRunOnce()
    {
        // Try lends the locked Robot for this run and sets Try1, which later hides the offer for
        // that item.
        Do("click Shop", "swipe left", "wait 1", "click Try");
        Assert.True(Active("Robot Model"));
        Assert.True(GameManager.Instance.testDriving);
        Assert.Equal(1, PlayerPrefs.GetInt("Try1"));
        Assert.False(Active("Shop Menu"));
        // Retry ends the loan and restores the default Hopper model.
        Do("call UIManager.Retry");
        Assert.True(Active("Hopper Model"));
        Assert.False(Active("Robot Model"));
        // Swiping away and back lands the shop on Robot again, whose Try button is now hidden.
        Do("click Shop", "swipe right", "wait 1", "swipe left", "wait 1");
        Assert.Equal("Robot", Text("Item Name"));
        Assert.False(Active("Try"));
        AdManager.Instance.rewardedReady = false;
        // With no rewarded ad ready, trying Ninja records a failed event and lends nothing.
        Do("swipe left", "wait 1", "click Try");
        Assert.Equal("TryCharacterForAd:Failed:NoAdAvailable", GameAnalytics.events.Last());
        Assert.False(Active("Ninja Model"));
    }

    [Fact]
    public void UnlockAllAndRandomUnlock()
    {
        // One random unlock sets exactly one of Ship1 to Ship3.
        Do("call Shop.RandomlyUnlockCharacter");
        Assert.Equal(1, new[] { 1, 2, 3 }.Count(i => PlayerPrefs.GetInt("Ship" + i) == 1));
        // Once everything is owned, a further random unlock leaves every flag, Ship0 included, at
        // 1.
        Do("call Shop.UnlockAll", "call Shop.RandomlyUnlockCharacter");
        Assert.All(new[] { 0, 1, 2, 3 }, i => Assert.Equal(1, PlayerPrefs.GetInt("Ship" + i)));
    }

    [Fact]
    public void SoundButtonMutesEffects()
    {
        Straight();
        // The click mutes, saving Mute = 1 and showing the off sprite; while muted no line
        // starting with Sound: is logged, and toggling back makes the jump sound appear.
        Do("click Sound");
        Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
        Assert.Equal("Sound Off", Find("Sound").GetComponent<Image>().sprite.name);
        Do("click Play", "wait 1", "tap", "wait 0.2");
        Assert.DoesNotContain("Sound:", log.ToString());
        Do("call UIManager.OnSoundButtonClick", "swipe up");
        Assert.Contains("Sound: Jump", log.ToString());
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        Straight();
        // Pause stops time: after a second the scale is 0 and the player has not moved, and half a
        // second after Resume they are more than 1.5 units further on.
        Do("click Play", "wait 1", "tap", "wait 0.5", "click Pause");
        var paused = At;
        Do("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(paused, At);
        Do("click Resume", "wait 0.5");
        Assert.True(At.z > paused.z + 1.5f);
    }

    [Fact]
    public void EscapeAsksToQuit()
    {
        // Escape opens the quit prompt and shows an interstitial; Stay closes it without quitting,
        // and Quit requests that the application exit.
        Do("key Escape");
        Assert.True(Active("Quit Menu"));
        Assert.Equal(1, AdManager.Instance.interstitialsShown);
        Do("click Stay");
        Assert.False(Active("Quit Menu"));
        Assert.False(Application.quitRequested);
        Do("key Escape", "click Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RemoveAdsIsRecorded()
    {
        Do("click Remove Ads");
        Assert.Equal("UI-Tap:RemoveAdsButton", GameAnalytics.events.Last());
    }

    [Fact]
    public void AdEffectedUIMovesUp()
    {
        Do("call UIManager.MoveAdEffectedUI");
        // Compared as strings, so both coordinates must match to two decimals: Play at (0, 260)
        // and Shop at (150, 260).
        Assert.Equal("(0.00, 260.00)", Find("Play").GetComponent<RectTransform>().anchoredPosition.ToString());
        Assert.Equal("(150.00, 260.00)", Find("Shop").GetComponent<RectTransform>().anchoredPosition.ToString());
    }

    [Fact]
    public void PlanetsSwayAndSwitchOffOutOfView()
    {
        // Over 5 s the planet stays on while its position and rotation change.
        var planet = Find("Planet");
        var start = planet.transform.position;
        var turn = planet.transform.rotation;
        Do("wait 5");
        Assert.True(planet.activeSelf);
        Assert.NotEqual(start, planet.transform.position);
        Assert.NotEqual(turn.y, planet.transform.rotation.y);
        var far = new GameObject("Far").transform;
        far.position = new Vector3(0, 0, -100);
        // SetPosition moves the planet to the target's z. It is still on 3.5 s later but off by
        // 4.5 s, and once re-enabled far away it switches itself off again within 4.2 s.
        planet.GetComponent<Planet>().SetPosition(far);
        Do("wait 3.5");
        Assert.True(planet.activeSelf);
        Assert.Equal(-100, planet.transform.position.z, 2);
        Do("wait 1");
        Assert.False(planet.activeSelf);
        planet.SetActive(true);
        Do("wait 4.2");
        Assert.False(planet.activeSelf);
    }

    [Fact]
    public void PlaneSmoothsSpeedAndSteersWhileSpaceIsHeld()
    {
        var plane = Object.FindObjectOfType<PlaneController>();
        // Full throttle for 0.5 s leaves actualSpeed between 1 and 9, so speed eases toward its
        // target rather than jumping.
        Do("axis Vertical 1", "wait 0.5");
        Assert.InRange(plane.actualSpeed, 1, 9);
        // Holding Space while grounded pitches the plane up with roll 0; lifted 10 units off the
        // ground, the same hold rolls it to -45.
        Do("axis Horizontal 1", "hold Space 0.5");
        Assert.True(plane.grounded);
        Assert.True(plane.pitch > 0);
        Assert.Equal(0, plane.roll);
        Assert.NotEqual(Quaternion.identity.w, plane.transform.rotation.w);
        plane.transform.position += Vector3.up * 10;
        Do("hold Space 0.1");
        Assert.Equal(-45, plane.roll);
    }

    [Fact]
    public void NormalsDoublesTheMeshFacingBothWays()
    {
        var mesh = Find("Double Sided").GetComponent<MeshFilter>().mesh;
        // The quad's 4 vertices are copied to make 8: vertex 5 sits where vertex 1 does but faces
        // down.
        Assert.Equal(8, mesh.vertices.Length);
        Assert.Equal(8, mesh.uv.Length);
        Assert.Equal(mesh.vertices[1], mesh.vertices[5]);
        Assert.Equal(Vector3.up, mesh.normals[1]);
        Assert.Equal(Vector3.down, mesh.normals[5]);
        // The second triangle pair repeats the first with winding reversed and indices shifted by
        // 4: (0,2,1) becomes (4,5,6) and (2,3,1) becomes (6,5,7), so the copy faces the other way.
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 4, 5, 6, 6, 5, 7 }, mesh.triangles);
    }

    [Fact]
    public void SwipesHaveADirectionBeyondTheDeadZone()
    {
        var swipes = SwipeManager.instance;
        Input.mouseUp = true;
        Input.mousePosition = new Vector3(100, 0, 0);
        // A release at (100,0) from (0,0) moves 100 to the right; from (60,0) it moves only 40,
        // inside the dead zone, so the result is None.
        Assert.Equal(Swipe.Right, swipes.GetSwipeDirection(new Vector2(0, 0)));
        Assert.Equal(Swipe.None, swipes.GetSwipeDirection(new Vector2(60, 0)));
        Input.mouseUp = false;
        // A press with no start argument records the current mouse position (100,0) as the start;
        // the release at (100,-100) then reads as Down.
        Input.mouseDown = true;
        swipes.GetSwipeDirection();
        Input.mouseDown = false;
        Input.mouseUp = true;
        Input.mousePosition = new Vector3(100, -100, 0);
        Assert.Equal(Swipe.Down, swipes.GetSwipeDirection());
    }

    [Fact]
    public void CollisionsAreLogged()
    {
        Do("wait 1");
        // A second of play is enough for a collision with the object named Crate to be logged.
        Assert.Contains("Entered: Crate", log.ToString());
    }

    [Fact]
    public void CoinPoolRecallsEveryCoinWhenAllAreInUse()
    {
        // Fifteen requests take every coin in the pool; the sixteenth returns null and switches
        // all of them off.
        var coins = Enumerable.Range(0, 15).Select(i => Pooler.Instance.GetPooledCoin()).ToArray();
        Assert.All(coins, coin => Assert.True(coin.gameObject.activeSelf));
        Assert.Null(Pooler.Instance.GetPooledCoin());
        Assert.Equal(0, ActiveCoins());
    }

    [Fact]
    public void HurdlePoolsKeepTheirIds()
    {
        // Pool 0 holds three zappers, each with id 0, and a fourth request returns null; pool 1
        // hands out id 1. A returned item is switched off, parked at y 50, and is the next one
        // given out.
        var zappers = Enumerable.Range(0, 3).Select(i => Pooler.Instance.GetPooledItem(0)).ToArray();
        Assert.All(zappers, zapper => Assert.Equal(0, zapper.id));
        Assert.Null(Pooler.Instance.GetPooledItem(0));
        Assert.Equal(1, Pooler.Instance.GetPooledItem(1).id);
        Pooler.Instance.ReturnTheUsedItem(0, zappers[0]);
        Assert.False(zappers[0].gameObject.activeSelf);
        Assert.Equal(50, zappers[0].transform.position.y);
        Assert.Same(zappers[0], Pooler.Instance.GetPooledItem(0));
    }

    [Fact]
    public void RewindHistoryKeepsFiveAndRelaysTheOldest()
    {
        Straight();
        Do("click Play", "wait 1");
        // Tiles at z 8, 10, ..., 18 on the straight path; the first five are recorded, with up as
        // the stored direction.
        var path = Enumerable.Range(4, 6).Select(i => TileAt(2 * i)).ToArray();
        foreach (var tile in path.Take(5))
        {
            TimeReversal.Instance.Record(new CustomFrameData(tile, tile.transform.localPosition, Vector3.up));
        }
        Do("wait 1");
        // Five records leave the oldest in place; a sixth pushes it out and lays it again at z 26,
        // while the second stays at z 10.
        Assert.Equal(8, path[0].transform.position.z, 2);
        TimeReversal.Instance.Record(new CustomFrameData(path[5], path[5].transform.localPosition, Vector3.up));
        Do("wait 1");
        Assert.Equal(26, path[0].transform.position.z, 2);
        Assert.Equal(10, path[1].transform.position.z, 2);
    }

    [Fact]
    public void PathTurnsWithDifficultyStaysOnScreenAndPutsHurdlesOnStraightRuns()
    {
        foreach (var difficulty in new[] { 0, 1 })
        {
            // Each pass reloads so the seed and path start over; with the constraint off,
            // difficulty 0 yields no turns and difficulty 1 yields 11.
            Load();
            Straight();
            GameManager.Instance.DifficultyFactor = difficulty;
            Do("click Play", "wait 1");
            Assert.Equal(difficulty * 11, Turns());
        }
        // Without Straight the constraint keeps its scene value, so even at difficulty 0 the path
        // turns, keeping every tile's viewport x within 0.09 to 0.86.
        Load();
        GameManager.Instance.DifficultyFactor = 0;
        GameManager.Instance.hurdleChance = 1;
        Do("click Play", "wait 1");
        Assert.True(Turns() > 0);
        Assert.All(Tiles(), t => Assert.InRange(t.viewPortPoint.x, 0.09f, 0.86f));
        // A hurdle stands on, or has knocked down, the middle tile of three in a line.
        var spots = Tiles().Select(t => Flat(t.transform.position)).Append(Vector3.zero).ToArray();
        var hurdles = Engine.objects.Where(o => o.activeInHierarchy && o.GetComponent<Hurdle>()).Select(o => o.transform.position)
            .Concat(Tiles().Where(t => t.transform.position.y < -0.5f).Select(t => t.transform.position)).Select(Flat).ToArray();
        Assert.NotEmpty(hurdles);
        // Each hurdle or sunk tile, flattened, must have tiles 2 units away on both sides along z,
        // or on both sides along x; the origin counts as a tile.
        Assert.All(hurdles, h => Assert.Contains(new[] { Vector3.forward, Vector3.left }, d => spots.Contains(h + d * 2) && spots.Contains(h - d * 2)));
    }

    /// <summary>
    /// Dropping the height lets sunk tiles and raised hurdles compare with path spots at y 0.
    /// </summary>
    static Vector3 Flat(Vector3 position)
    {
        return new Vector3(position.x, 0, position.z);
    }

    /// <summary>
    /// Counts direction changes along the path, ordered as in the Play test. For (0,0,0), (0,0,2),
    /// (-2,0,2) the steps (0,0,2) and (-2,0,0) differ, giving 1; i runs from 2 to Length - 1.
    /// </summary>
    static int Turns()
    {
        var path = Tiles().Select(t => Flat(t.transform.position)).OrderBy(p => p.z - p.x).Prepend(Vector3.zero).ToArray();
        return Enumerable.Range(2, path.Length - 2).Count(i => path[i] - path[i - 1] != path[i - 1] - path[i - 2]);
    }
}
