// Stand-in for the UnityEngine services the scripts call: input held or pressed by the host, game
// time, PlayerPrefs kept in a plain text file (named by PLAYERPREFS_FILE, else playerprefs.txt in the
// working folder), the application, the log, coroutine waits and the editor attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public enum KeyCode
{
    Escape
}

public static class Input
{
    public static bool GetKeyDown( KeyCode key ) => Engine.Pressed == key;
    public static bool GetButton( string buttonName ) => GetAxisRaw( buttonName ) != 0;
    public static float GetAxisRaw( string axisName ) => Engine.Held.TryGetValue( axisName, out float value ) ? value : 0;
}

// Game time runs at a fixed 50 frames a second, scaled by timeScale.
public static class Time
{
    public static float timeScale = 1;
    public static float time => (float) Engine.time;
    public static float deltaTime => Engine.FrameSeconds * timeScale;
}

public static class PlayerPrefs
{
    static string path => Environment.GetEnvironmentVariable( "PLAYERPREFS_FILE" ) ?? "playerprefs.txt";

    static Dictionary<string, string> Load()
    {
        if ( !File.Exists( path ) ) return new Dictionary<string, string>();
        return File.ReadAllLines( path ).Select( line => line.Split( '\t', 2 ) ).ToDictionary( pair => pair[0], pair => pair[1] );
    }

    static void Save( string key, string value )
    {
        Dictionary<string, string> prefs = Load();
        prefs[key] = value;
        File.WriteAllLines( path, prefs.Select( pair => pair.Key + "\t" + pair.Value ) );
    }

    public static bool HasKey( string key ) => Load().ContainsKey( key );
    public static string GetString( string key ) => Load().TryGetValue( key, out string value ) ? value : string.Empty;
    public static int GetInt( string key ) => int.TryParse( GetString( key ), out int value ) ? value : 0;
    public static void SetString( string key, string value ) => Save( key, value );
    public static void SetInt( string key, int value ) => Save( key, value.ToString() );
}

public static class Application
{
    public static bool isWebPlayer => false;

    // Records the address for the host to show; nothing is opened.
    public static void OpenURL( string url ) => Engine.Opened.Add( url );

    public static void Quit()
    {
        foreach ( GameObject o in Engine.objects.ToArray() ) Engine.SendAll( o, "OnApplicationQuit" );
        Engine.Quitting = true;
    }
}

public static class Debug
{
    public static void LogError( object message ) => Console.Error.WriteLine( message );
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds( float seconds ) => this.seconds = seconds;
}

public class RequireComponent : Attribute
{
    public RequireComponent( Type requiredComponent ) { }
}

public class HideInInspector : Attribute
{
}
