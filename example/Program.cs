// The example host: does the engine's part of starting the game. It builds the scene and prefabs
// that a Unity scene would hold, then plays typed commands and prints what a player would see and
// hear, as the renderer's stand-in.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Game
{
    /// <summary>
    /// Set by each Build and read by Show, which takes the score texts, the music source and the
    /// asteroidz and bulletz lists from it, so Run needs Build to have been called first.
    /// </summary>
    static Manager _manager;

    public static void Main()
    {
        Console.WriteLine( Build() );
        string line;
        // Reading stops at end of input or once a frame has run Application.Quit and set
        // Engine.Quitting; Play stops stepping at that point too, so the last output shows the
        // frame that quit.
        while ( !Engine.Quitting && ( line = Console.ReadLine() ) != null )
        {
            Console.WriteLine( "> " + line );
            Console.WriteLine( Run( line ) );
        }
    }

    // Builds a fresh scene, runs its first frames and shows them.
    public static string Build()
    {
        // Fixes formatting and parsing to the invariant culture, so Show prints 0.5 and Run reads
        // "0.5" the same on any machine locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clears the static world, input and recorded output, so a second Build, as the tests do
        // to restart, keeps nothing from the last scene.
        Engine.Reset();

        GameObject managerObject = new GameObject( "_Manager" );
        managerObject.AddComponent<AudioSource>();
        // Adding a component to a scene object sends Awake at once, so the Manager's Awake runs
        // before the fields below are filled in; its Start waits for the first frame, when all of
        // them are set.
        _manager = managerObject.AddComponent<Manager>();
        _manager.scoreGUI = Text( "Score" );
        _manager.topScoreGUI = Text( "TopScore" );
        _manager.livesGUI = Text( "Lives" );
        _manager.statusGUI = Text( "Status" );
        _manager.statusGUI.text = "Asteroid Destroyer";
        _manager.gameMusic = new AudioClip( "game music", 120 );
        _manager.gameOverMusic = new AudioClip( "game over music", 60 );
        foreach ( (float x, float z) in new[] { (-35f, -25f), (35f, -25f), (-35f, 25f), (35f, 25f) } )
        {
            GameObject spawnPoint = new GameObject( "SpawnPoint" );
            spawnPoint.transform.position = new Vector3( x, 0, z );
            _manager.spawnPoints.Add( spawnPoint.transform );
        }
        new GameObject( "_Asteroids" );
        new GameObject( "_Bullets" );

        // Made outside the scene, so it is a prefab: it gets no messages, Find skips it, and only
        // Instantiate puts copies of it into play.
        Detonator explosion = new GameObject( "Explosion", false ).AddComponent<Detonator>();
        AudioClip[] explosionClips = { new AudioClip( "explosion 1", 1.5f ), new AudioClip( "explosion 2", 1.5f ) };

        GameObject sfx = new GameObject( "SFX", false );
        sfx.AddComponent<AudioSource>().clip = new AudioClip( "sample sound", 0.5f );
        _manager.sfxPrefab = sfx.AddComponent<SFX>();

        Bullet bullet = Prefab<Bullet>( "Bullet", "Bullet", 0.2f );
        bullet.explosionPrefab = explosion;
        bullet.shotClips.Add( new AudioClip( "shot", 0.3f ) );
        _manager.bulletPrefab = bullet;

        // Scales 0.2, 0.1 and 0.05 give rocks of radius 3, 1.5 and 0.75.
        Asteroid asteroid = Prefab<Asteroid>( "Asteroid", "Asteroid", 15 );
        asteroid.asteroidPrefab = asteroid;
        asteroid.explosionPrefab = explosion;
        asteroid.explosionClips.AddRange( explosionClips );
        _manager.asteroidPrefab = asteroid;

        Fighter fighter = Prefab<Fighter>( "Fighter", "Player", 1 );
        fighter.bulletPrefab = bullet;
        fighter.explosionPrefab = explosion;
        fighter.explosionClips.AddRange( explosionClips );
        // Set at (0, 0, 1.5) and then parented; setting the parent keeps the world position, and
        // the fighter prefab sits at the origin facing +z, so the gun ends up 1.5 ahead of the
        // ship. Copying the fighter copies this child along with it.
        GameObject gunCenter = new GameObject( "gunCenter", false );
        gunCenter.transform.position = new Vector3( 0, 0, 1.5f );
        gunCenter.transform.parent = fighter.transform;
        fighter.gunCenter = gunCenter.transform;
        _manager.fighterPrefab = fighter;

        // The second frame starts the rocks that the Manager's Start spawned.
        Play( 2 );
        return Show();
    }

    static GUIText Text( string name )
    {
        return new GameObject( name ).AddComponent<GUIText>();
    }

    static T Prefab<T>( string name, string tag, float radius ) where T : MonoBehaviour, new()
    {
        GameObject prefab = new GameObject( name, false ) { tag = tag };
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<Collider>().radius = radius;
        prefab.AddComponent<WorldWrap>();
        return prefab.AddComponent<T>();
    }

    // Commands: click LABEL, type TEXT, key NAME, hold AXIS VALUE SECONDS, wait SECONDS.
    public static string Run( string command )
    {
        // Splits at the first space only, so "click New Game" gives the command click and the
        // label New Game.
        string[] words = command.Split( ' ', 2 );
        string argument = words.Length > 1 ? words[1] : string.Empty;
        switch ( words[0] )
        {
            // Click, type and key input lasts one frame, because Step clears it at the end. The
            // first frame's Update and OnGUI act on it, and the second rebuilds Engine.Drawn for
            // the screen that results.
            case "click": Engine.Clicked = argument; Play( 2 ); break;
            case "type": Engine.Typed = argument; Play( 2 ); break;
            case "key": Engine.Pressed = Enum.Parse<KeyCode>( argument ); Play( 2 ); break;
            case "wait": Play( Frames( argument ) ); break;
            case "hold":
                string[] hold = argument.Split( ' ' );
                Engine.Held[hold[0]] = float.Parse( hold[1] );
                Play( Frames( hold[2] ) );
                Engine.Held.Remove( hold[0] );
                break;
            default: return "unknown command: " + command;
        }
        return Show();
    }

    static int Frames( string seconds )
    {
        // Converts seconds into whole frames of 0.02 s, rounded: 0.5 gives 25, 3 gives 150 and
        // 0.04 gives 2.
        return (int) Math.Round( double.Parse( seconds ) / Engine.FrameSeconds );
    }

    static void Play( int frames )
    {
        for ( int i = 0; i < frames && !Engine.Quitting; i++ ) Engine.Step();
    }

    static string Show()
    {
        AudioSource music = _manager.GetComponent<AudioSource>();
        GameObject ship = GameObject.Find( "Fighter" );
        string shipText = "none";
        if ( ship != null )
        {
            Vector3 forward = ship.transform.forward;
            // Compass angle of the forward vector in degrees, from +z toward +x. Forward (0,0,1)
            // gives 0 and (1,0,0) gives 90, while (-1,0,0) gives -90, which the +360 and % 360
            // turn into 270.
            double heading = ( Math.Atan2( forward.x, forward.z ) * 180 / Math.PI + 360 ) % 360;
            shipText = $"x {ship.transform.position.x:0.0} z {ship.transform.position.z:0.0} heading {heading:0}";
        }
        string shown = string.Join( "\n",
            $"{_manager.scoreGUI.text} | {_manager.topScoreGUI.text} | {_manager.livesGUI.text} | {_manager.statusGUI.text}",
            "screen: " + string.Join( " ", Engine.Drawn ),
            "music: " + ( music.isPlaying ? $"{music.clip.name} at {Math.Round( music.volume * 100 )}%" : "none" ),
            "sounds: " + string.Join( ", ", Engine.Sounds ),
            "opened: " + string.Join( ", ", Engine.Opened ),
            "ship: " + shipText,
            "rocks: " + string.Join( ", ", _manager.asteroidz.Select( a => $"{a.name} ({a.transform.position.x:0.0}, {a.transform.position.z:0.0})" ) ),
            "shots: " + _manager.bulletz.Count );
        // Sounds and opened addresses build up over every frame since the last Show, so each
        // output lists what happened during one command. Drawn needs no clearing here because Step
        // rebuilds it every frame.
        Engine.Sounds.Clear();
        Engine.Opened.Clear();
        return shown;
    }
}
