using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using Xunit;

// Each feature of the game, played through the example's scenes and typed commands.
public class GameTests
{
    /// <summary>
    /// Everything the example prints to the console lands here, and the tests read it back.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Output is redirected before Player.Start, so the start's own lines are captured. Seed 7
    /// makes every board repeat from run to run.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        MobileAds.noFill = false;
        UnityEngine.AudioListener.pause = false;
        Player.Start();
    }

    static string Label(string name) { return Player.labels[name].text; }

    static string Screen(params string[] commands)
    {
        foreach (string command in commands) Player.Command(command);
        return Player.ScreenText();
    }

    // A control that is not on the screen: the example says so and nothing changes.
    void AssertRefused(string command)
    {
        string before = Player.ScreenText();
        Player.Command(command);
        Assert.Equal(before, Player.ScreenText());
        // The refusal must be the last thing written, so nothing else ran after the command.
        Assert.EndsWith("\"" + command + "\" is not on the screen or cannot be pressed.\n", output.ToString());
    }

    static bool Shows(string button) { return Player.buttons[button].gameObject.activeInHierarchy; }

    // A swap of neighbours that is possible, or not.
    static Swap FindSwap(bool possible)
    {
        Level level = Player.boardController.level;
        // Gives null when no swap of the wanted kind exists.
        return LevelTests.NeighbourSwaps(level).FirstOrDefault(swap => level.IsPossibleSwap(swap) == possible);
    }

    static void Swipe(Swap swap)
    {
        Screen("press " + swap.firstAnimal.column + " " + swap.firstAnimal.row, "release " + swap.secondAnimal.column + " " + swap.secondAnimal.row);
    }

    static void Win()
    {
        // Retry must never show while winning. When no swap makes a chain, a shuffle gives a new
        // board.
        while (!Shows("next"))
        {
            Assert.False(Shows("retry"));
            Swap swap = FindSwap(true);
            if (swap == null) Screen("shuffle");
            else Swipe(swap);
        }
    }

    // With no video to be had, each shuffle is free and uses a move.
    static void Lose(int level)
    {
        Screen("ads off", "level " + level);
        // Each shuffle costs one move, so shuffling once per move leaves zero.
        for (int moves = int.Parse(Label("moves")); moves > 0; moves--) Screen("shuffle");
        Assert.True(Shows("retry"));
    }

    static void AssertBoardFull()
    {
        string[] rows = Player.BoardRows();
        for (int column = 0; column < 9; column++)
        {
            for (int row = 0; row < 9; row++)
            {
                // The first printed row is board row 8. Each cell takes two characters, so column
                // 3 sits at index 6. A space means no tile.
                char cell = rows[8 - row][2 * column];
                Assert.Equal(Player.boardController.level.TileForCell(column, row) == null, cell == ' ');
                Assert.NotEqual('.', cell);
            }
        }
    }

    [Fact]
    public void TheMenuStartsWithTheSplashAdAndWorksWithNoAdToBeHad()
    {
        // Clearing the flag makes Start initialise again and show the splash ad. The output is
        // cleared so only this start is counted.
        AdsConfig.m_isInitialize = false;
        output.GetStringBuilder().Clear();
        Player.Start();
        Assert.Contains("Showing ad " + AdsConfig.m_admobInterstitialSplash, output.ToString());
        Screen("ads off", "level 1", "menu");
        // Going back to the menu must not initialise the ads a second time.
        Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("MobileAds initialised"));
        Assert.Contains("HandleFailedToReceiveAd event received with message: No fill", output.ToString());
        Assert.Contains("Level 2", Screen("level 2"));
    }

    [Fact]
    public void TheRewardVideoSettingHidesOrShowsTheShuffleButton()
    {
        Assert.Contains("shuffle: hidden", Screen("video off", "level 1"));
        AssertRefused("shuffle");
        Assert.Contains("shuffle: shown", Screen("menu", "video on", "level 1"));
        Screen("menu", "video off", "level 1");
        Win();
        Assert.Contains("shuffle: hidden", Screen("next"));
    }

    [Fact]
    public void SoundOffPausesAllAudioAndTheNextSceneShowsItOff()
    {
        Screen("sound off");
        Assert.True(UnityEngine.AudioListener.pause);
        Assert.Contains("sound: off", Screen("level 1"));
        Screen("sound on");
        Assert.False(UnityEngine.AudioListener.pause);
    }

    [Fact]
    public void ChoosingALevelShowsItsDataAndAFullBoard()
    {
        AssertRefused("level 31");
        Assert.Contains("Level 7 | target: 510 | moves: 28 | score: 0", Screen("level 7"));
        AssertRefused("level 8");
        AssertBoardFull();
    }

    [Fact]
    public void AValidSwipeScoresAndUsesAMoveAndAnInvalidOneDoesNot()
    {
        Screen("level 1");
        string[] before = Player.BoardRows();
        Swap invalid = FindSwap(false);
        // Pressing marks the top-left cell with '*' right after its animal.
        Assert.Contains("|" + before[0].Substring(0, 1) + "*", Screen("press 0 8"));
        // Releasing on the pressed cell, or off the board, swaps nothing.
        foreach (string release in new[] { "release 0 8", "release 9 9" }) Screen(release);
        // A press off the board starts no swipe, so this release does nothing.
        Screen("press 9 0", "release 8 0");
        Swipe(invalid);
        Assert.Equal(before, Player.BoardRows());
        // Level 1 starts with 30 moves, and none have been used.
        Assert.Equal("30", Label("moves"));

        Swap valid = FindSwap(true);
        int column = valid.firstAnimal.column;
        Swipe(valid);
        // After the swap the second animal holds the first one's old column, so the animals'
        // coordinates really were exchanged.
        Assert.Equal(valid.secondAnimal.column, column);
        Assert.Equal("29", Label("moves"));
        // One chain of three is worth 60.
        Assert.True(int.Parse(Label("score")) >= 60);
        AssertBoardFull();

        // A fall of three tiles takes 0.1 s a tile after its 0.05 s delay, and its completion waits for it.
        Animal animal = LevelTests.NeighbourSwaps(Player.boardController.level)[0].firstAnimal;
        UnityEngine.Transform view = animal.view.transform;
        float cellY = view.localPosition.y;
        // Three tiles up: 0.05 + 3 × 0.1 = 0.35 s of fall, which ten frames do not reach.
        view.localPosition = view.localPosition + new UnityEngine.Vector3(0, 3 * Player.boardController.TileHeight, 0);
        bool fallen = false;
        Player.boardController.AnimateFallingAnimals(new List<List<Animal>> { new List<Animal> { animal } }, () => fallen = true);
        for (int frame = 0; frame < 10; frame++) UnityEngine.Application.RunFrame();
        Assert.False(fallen);
        Assert.True(view.localPosition.y > cellY);
        Player.Settle();
        Assert.True(fallen);
        // Compared to three decimal places.
        Assert.Equal(cellY, view.localPosition.y, 3);
    }

    [Fact]
    public void TheEndOfALevelShowsItsPanelAndHidesTheShuffleButton()
    {
        Screen("level 1");
        Win();
        Assert.Contains("Level complete: next\nshuffle: hidden", Player.ScreenText());
        AssertRefused("retry");
        Screen("menu");
        Lose(1);
        Assert.Contains("moves: 0", Player.ScreenText());
        Assert.Contains("Try again: retry\nshuffle: hidden", Player.ScreenText());
    }

    [Fact]
    public void RetryStartsTheLevelAgain()
    {
        Lose(5);
        // Retry gives the full 29 moves back and resets the score to 0.
        Assert.Contains("Level 5 | target: 450 | moves: 29 | score: 0\nshuffle: shown", Screen("retry"));
        AssertBoardFull();
    }

    [Fact]
    public void NextGoesOnWithThePassLevelAdOnEvenLevelsFromFourAndTheMenuAfterTheLast()
    {
        Screen("level 1");
        AssertRefused("next");
        Win();
        Assert.Contains("Level 2 | target: 360 | moves: 30 | score: 0", Screen("next"));
        AssertBoardFull();
        // Going on from level 1 shows no pass-level ad.
        Assert.DoesNotContain("Showing ad " + AdsConfig.m_admobInterstitialPassLevel, output.ToString());
        Screen("menu", "level 3");
        Win();
        Assert.Contains("Level 4 | target: 420 | moves: 29", Screen("next"));
        Assert.Contains("Showing ad " + AdsConfig.m_admobInterstitialPassLevel, output.ToString());
        Screen("menu", "level 30");
        Win();
        // Level 30 is the last, so next leads to the menu.
        Assert.Contains("== Menu ==", Screen("next"));
    }

    [Fact]
    public void ShuffleShowsTheVideoOrIsFreeWithoutOne()
    {
        foreach (string ads in new[] { "ads on", "ads off" })
        {
            Screen(ads, "menu", "level 1");
            string[] before = Player.BoardRows();
            Screen("shuffle");
            Assert.NotEqual(before, Player.BoardRows());
            Assert.Equal("29", Label("moves"));
            AssertBoardFull();
        }
        // Over both rounds, only the shuffle made with ads on shows a video.
        Assert.Single(output.ToString().Split('\n'), line => line == "Showing ad " + AdsConfig.m_admobVideoFlushCell);
        Assert.Contains("HandleRewardBasedVideoFailedToLoad event received with message: No fill", output.ToString());
        // A free shuffle asks for a video again: once ads are back, the first shuffle is still free and loads one,
        // and the next shows it.
        Screen("ads on", "shuffle", "shuffle");
        // 29 − 2 = 27: the free shuffle and the video shuffle each take a move.
        Assert.Equal("27", Label("moves"));
        Assert.Equal(2, output.ToString().Split('\n').Count(line => line == "Showing ad " + AdsConfig.m_admobVideoFlushCell));
    }

    [Fact]
    public void TheMenuButtonLoadsTheMenu()
    {
        Assert.Contains("== Menu ==", Screen("level 4", "menu"));
    }
}
