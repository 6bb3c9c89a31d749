/*
 * Drives the example host with the same text commands a player would type, then checks the printed
 * screen, music, sounds and the live Manager. It covers menus, options, credits, pausing and
 * quitting, ship control, shots, splitting rocks, lives and the saved high-score table. The
 * constructor points PlayerPrefs at a new empty temporary file and builds a fresh scene, so no
 * test sees another's saves; Restart appends saved lines and rebuilds, as a relaunch would.
 * Assertions read the last command's output, kept in _shown, and Place reaches into the Manager's
 * rock list to set up hits.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Counts the explosions made from it, one for each life lost.
class CountedExplosion : Detonator
{
    /// <summary>
    /// Static, so it counts across the whole run. Awake comes only from Instantiate copies, not
    /// from AddComponent on a prefab outside the scene, so the prefab itself adds nothing.
    /// </summary>
    public static int made;
    void Awake() => made++;
}

public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance per test, and GetTempFileName creates a new empty file each time.
    /// </summary>
    readonly string _prefs = Path.GetTempFileName();
    string _shown;

    public GameTests()
    {
        // PlayerPrefs reads the variable on every call, so setting it before Build is enough for
        // the scripts to save into this test's file.
        Environment.SetEnvironmentVariable( "PLAYERPREFS_FILE", _prefs );
        _shown = Game.Build();
    }

    /// <summary>
    /// Looked up on every use because Restart builds a new Manager; a stored reference would stay
    /// on the previous scene's one.
    /// </summary>
    static Manager Mgr => GameObject.Find( "_Manager" ).GetComponent<Manager>();

    string Run( params string[] commands )
    {
        foreach ( string command in commands ) _shown = Game.Run( command );
        return _shown;
    }

    // Restarts the program on saved PlayerPrefs lines.
    string Restart( params string[] prefs )
    {
        // Lines are key, tab, value, as PlayerPrefs reads them. They are appended, so a key
        // already in the file would appear twice and the load's ToDictionary would throw.
        File.AppendAllLines( _prefs, prefs );
        return _shown = Game.Build();
    }

    // Holds one rock still at (x, z) and parks the others, still, far from the ship's line of fire.
    static void Place( float x, float z )
    {
        for ( int i = 0; i < Mgr.asteroidz.Count; i++ )
        {
            Mgr.asteroidz[i].transform.position = i == 0 ? new Vector3( x, 0, z ) : new Vector3( 40, 0, 30 );
            Mgr.asteroidz[i].rigidbody.velocity = Vector3.zero;
        }
    }

    string ShootRock()
    {
        // Puts a rock 12 ahead of a ship at the origin with heading 0; two frames of fire and 25
        // frames of flight bring the shot to it.
        Place( 0, 12 );
        return Run( "hold Jump 1 0.04", "wait 0.5" );
    }

    string PlayToGameOver()
    {
        Run( "click New Game", "wait 3" );
        ShootRock();
        // The still rock sits at the origin, where the ship comes back, so each returning ship is
        // hit until the lives run out within the 11 seconds.
        Place( 0, 0 );
        return Run( "wait 11" );
    }

    [Fact]
    public void StartShowsTitleMenuMusicAndDriftingRocksThatWrap()
    {
        Restart( "topScore0\t42" );
        Assert.Contains( "Score: 0 | Top: 42 | Lives: 0 | Asteroid Destroyer", _shown );
        Assert.Contains( "screen: [New Game] [High Scores] [Options] [Credits] [Quit]", _shown );
        Assert.Contains( "music: game music at 100%", _shown );
        Assert.Equal( 4, Mgr.asteroidz.Count( a => a.name == "AsteroidLarge" && a.transform.parent.name == "_Asteroids" ) );

        Asteroid rock = Mgr.asteroidz[0];
        Vector3 start = rock.transform.position;
        Run( "wait 0.5" );
        Assert.NotEqual( start.x + start.z, rock.transform.position.x + rock.transform.position.z );
        // After one frame from (46.5, -35.5), the test expects exactly (-46, 35), with both
        // coordinates moved to the opposite side.
        rock.transform.position = new Vector3( 46.5f, 0, -35.5f );
        Run( "wait 0.02" );
        Assert.Equal( (-46f, 35f), (rock.transform.position.x, rock.transform.position.z) );
    }

    [Fact]
    public void HighScoresShowTheSavedTableAndBackReturnsToTheMenu()
    {
        Restart( "topName0\tAnn", "topScore0\t100" );
        Assert.Contains( "screen: High Scores Name: Ann None None None None None None None None None Score: 100 0 0 0 0 0 0 0 0 0 [Back]", Run( "click High Scores" ) );
        Assert.Contains( "Top: 100 | Lives: 0 | \n", _shown );
        Assert.Contains( "| Asteroid Destroyer\nscreen: [New Game]", Run( "click Back" ) );
    }

    [Fact]
    public void OptionsStepVolumesSaveThemAndApplyThemOnTheNextStart()
    {
        Assert.Contains( "screen: [Music 100%] [Sounds 100%] [Back]", Run( "click Options" ) );
        // Each Music click lowers the volume by 25: 100, 75, 50, 25, then Off at 0%. Clicking Off
        // goes back to 100%, and Sounds steps down the same way.
        Assert.Contains( "music: game music at 75%", Run( "click Music 100%" ) );
        Assert.Contains( "sounds: sample sound at 75%", Run( "click Sounds 100%" ) );
        Assert.Contains( "music: game music at 0%", Run( "click Music 75%", "click Music 50%", "click Music 25%" ) );
        Assert.Contains( "[Music Off]", _shown );

        Assert.Contains( "music: game music at 0%", Restart() );
        Assert.Contains( "screen: [Music Off] [Sounds 75%] [Back]", Run( "click Options" ) );
        Assert.Contains( "music: game music at 100%", Run( "click Music Off" ) );
        Assert.Contains( "sounds: sample sound at 50%", Run( "click Sounds 75%" ) );
    }

    [Fact]
    public void CreditsShowTheLicenceLineAndOpenAddresses()
    {
        Assert.Contains( "screen: Click OpenGameArt button below to view licenses for third party assets. [OpenGameArt.org] [More games by Torvotix] [Back]", Run( "click Credits" ) );
        Assert.Contains( "opened: http://opengameart.org/content/asteroid-destroyer", Run( "click OpenGameArt.org" ) );
        Assert.Contains( "opened: http://torvotix.example/", Run( "click More games by Torvotix" ) );
        Assert.Contains( "screen: [New Game]", Run( "click Back" ) );
    }

    [Fact]
    public void EscapeLeavesSubScreensPausesAndResumesTheGameAndQuitsFromTheTitle()
    {
        Run( "click Options" );
        Assert.Contains( "screen: [New Game]", Run( "key Escape" ) );

        Run( "click New Game", "wait 3" );
        Assert.Contains( "screen: [Resume Game] [High Scores]", Run( "key Escape" ) );
        // While paused, time stops advancing because the frame delta is scaled to 0.
        float paused = Time.time;
        Run( "wait 1" );
        Assert.Equal( paused, Time.time );
        Assert.Contains( "screen: \n", Run( "key Escape" ) );
        Assert.True( Time.time > paused );
        Run( "key Escape", "click Resume Game", "wait 0.1" );
        Assert.Equal( 1, Time.timeScale );

        Restart();
        Run( "key Escape" );
        Assert.True( Engine.Quitting );
    }

    [Fact]
    public void QuitEndsTheProgramThroughApplicationQuit()
    {
        Run( "click Quit" );
        Assert.True( Engine.Quitting );
        Assert.True( Mgr.gameOver );
    }

    [Fact]
    public void NewGameClearsTheDemoMakesTheShipAndStartsLevelOne()
    {
        Run( "click New Game" );
        Assert.Contains( "Score: 0 | Top: 0 | Lives: 3 | Level 1", _shown );
        Assert.Contains( "ship: x 0.0 z 0.0 heading 0\nrocks: \n", _shown );
        Assert.DoesNotContain( "AsteroidLarge", Run( "wait 2.9" ) );
        Assert.Contains( "Lives: 3 | \n", Run( "wait 0.1" ) );
        Assert.Equal( 2, Mgr.asteroidz.Count );
        Assert.All( Mgr.asteroidz, a => Assert.Equal( 35, Math.Abs( a.transform.position.x ), 0.5 ) );
    }

    [Fact]
    public void TheShipTurnsThrustsUpToFifteenAndWraps()
    {
        Run( "click New Game", "wait 3" );
        Place( 40, 30 );
        // Ten frames of turning give heading 57, and ten frames the other way bring it back to 0.
        Assert.Contains( "heading 57", Run( "hold Horizontal 1 0.2" ) );
        Assert.Contains( "heading 0", Run( "hold Horizontal -1 0.2" ) );
        Run( "hold Vertical -1 0.2" );
        Rigidbody ship = GameObject.Find( "Fighter" ).GetComponent<Rigidbody>();
        Assert.Equal( 0, ship.velocity.magnitude );
        Run( "hold Vertical 1 0.1" );
        // Five frames of thrust give a speed of 5.
        Assert.Equal( 5, ship.velocity.magnitude, 0.01 );
        Run( "hold Vertical 1 1", "wait 2" );
        // The speed stops at 15, all along z since the heading is 0; after moving forward, a z
        // between -35 and 0 means the ship wrapped past the far edge.
        Assert.Equal( 15, ship.velocity.z, 0.01 );
        Assert.InRange( ship.transform.position.z, -35, 0 );
    }

    [Fact]
    public void ShotsFlyFromTheGunAreLimitedExpireAndStopWhilePaused()
    {
        Run( "click New Game", "wait 3" );
        Place( 40, 30 );
        Assert.Contains( "sounds: shot at 100%\n", Run( "hold Jump 1 0.04" ) );
        Assert.NotNull( GameObject.Find( "SFX" ) );
        Run( "wait 0.5" );
        Assert.InRange( Mgr.bulletz[0].transform.position.z, 15, 18 );
        Assert.Equal( 0, Mgr.bulletz[0].transform.position.x, 0.01 );
        // At most six shots are alive at once; holding the trigger at that limit fires and sounds
        // nothing, and all shots are gone 2.1 s later.
        Assert.Contains( "shots: 3", Run( "wait 1.5", "hold Jump 1 0.5" ) );
        Assert.Contains( "shots: 6", Run( "hold Jump 1 1" ) );
        Assert.Contains( "sounds: \n", Run( "hold Jump 1 0.4" ) );
        Assert.Contains( "shots: 6", _shown );
        Assert.Contains( "shots: 0", Run( "wait 2.1" ) );
        Assert.Null( GameObject.Find( "SFX" ) );
        Assert.Contains( "shots: 0", Run( "key Escape", "hold Jump 1 0.5" ) );
    }

    [Fact]
    public void ShotRocksSplitAndScorePointsTimesLives()
    {
        Restart( "topScore0\t100", "topScore1\t5" );
        Run( "click New Game", "wait 3" );
        // With 3 lives, large, medium and small rocks are worth 3, 6 and 12, giving running scores
        // of 3, 9 and 21.
        Assert.Contains( "Score: 3 | Next: 5 |", ShootRock() );
        Assert.Contains( "sounds: explosion", _shown );
        Assert.Equal( 3, Mgr.asteroidz.Count( a => a.name == "AsteroidMedium" ) );
        Assert.Contains( "shots: 0", _shown );
        // Names sort descending as AsteroidSmall, AsteroidMedium, AsteroidLarge, so the smallest
        // rock left comes first and Place puts it in the line of fire.
        Mgr.asteroidz.Sort( ( a, b ) => b.name.CompareTo( a.name ) );
        Assert.Contains( "Score: 9 | Top: 100 |", ShootRock() );
        Assert.Equal( 3, Mgr.asteroidz.Count( a => a.name == "AsteroidSmall" ) );
        Mgr.asteroidz.Sort( ( a, b ) => b.name.CompareTo( a.name ) );
        Assert.Contains( "Score: 21 |", ShootRock() );
        // Trace: 2 large; shooting one leaves 1 large and 3 medium; shooting a medium leaves 1
        // large, 2 medium and 3 small; shooting a small leaves 5.
        Assert.Equal( 5, Mgr.asteroidz.Count );
    }

    [Fact]
    public void ClearingALevelStartsTheNextWithTwoMoreRocks()
    {
        Run( "click New Game", "wait 3" );
        // Each large rock takes 1 + 3 + 9 = 13 shots and scores 3 + 3×6 + 9×12 = 129, so both take
        // 26 shots and give 258.
        for ( int i = 0; i < 30 && Mgr.asteroidz.Count > 0; i++ ) ShootRock();
        Assert.Contains( "Score: 258 | Top: 258 | Lives: 3 | Level 2", _shown );
        Assert.Contains( "shots: 0", _shown );
        Run( "wait 3" );
        Assert.Equal( 4, Mgr.asteroidz.Count( a => a.name == "AsteroidLarge" ) );
    }

    [Fact]
    public void ARockTakesALifeAndTheShipComesBackStillAtTheOrigin()
    {
        Run( "click New Game", "wait 3", "hold Horizontal 1 0.2", "hold Vertical 1 0.2" );
        Transform ship = GameObject.Find( "Fighter" ).transform;
        // Turning and thrusting moved the ship off the origin, and the rock is put where the ship
        // is now.
        Place( ship.position.x, ship.position.z );
        Assert.Contains( "Lives: 2", Run( "wait 0.04" ) );
        Assert.Contains( "sounds: explosion", _shown );
        Assert.Contains( "ship: none", _shown );
        Assert.Contains( "Lives: 2", Run( "wait 4" ) );
        Place( 40, 30 );
        Assert.Contains( "ship: x 0.0 z 0.0 heading 0", Run( "wait 1.1" ) );
        // Read through the Transform found before the crash, so the test expects the same Fighter
        // object to return rather than a new copy.
        Assert.Equal( 0, ship.GetComponent<Rigidbody>().velocity.magnitude );
    }

    [Fact]
    public void LosingTheLastLifeEndsTheGameAndAsksForAName()
    {
        // Swapped in before any ship explodes, so the count equals the lives lost, 3.
        Mgr.fighterPrefab.explosionPrefab = new GameObject( "Explosion", false ).AddComponent<CountedExplosion>();
        PlayToGameOver();
        Assert.Equal( 3, CountedExplosion.made );
        Assert.Contains( "Score: 3 | Top: 3 | Lives: 0 | Game Over", _shown );
        Assert.Contains( "screen: Your name: <> [Submit]", _shown );
        Assert.Contains( "music: game over music", _shown );
        Assert.Contains( "ship: none", Run( "wait 6" ) );
    }

    [Fact]
    public void SubmittedNamesEnterTheTableInOrderAndSurviveARestart()
    {
        Restart( "topName0\tBob", "topScore0\t10" );
        PlayToGameOver();
        Assert.Contains( "screen: Your name: <Ann> [Submit]", Run( "key Escape", "type Ann" ) );
        // Ann's 3 goes below Bob's 10 in the saved table.
        Assert.Contains( "Name: Bob Ann None None None None None None None None Score: 10 3 0", Run( "click Submit" ) );
        Assert.Contains( "Top: 10", Restart() );
        Assert.Contains( "Name: Bob Ann None", Run( "click High Scores" ) );
    }

    [Fact]
    public void ANewGameAfterGameOverStartsAfresh()
    {
        PlayToGameOver();
        Run( "type Ann", "click Submit", "click Back" );
        Assert.Contains( "Score: 0 | Top: 3 | Lives: 3 | Level 1", Run( "click New Game" ) );
        Assert.Contains( "ship: x 0.0 z 0.0 heading 0\nrocks: \n", _shown );
    }
}
