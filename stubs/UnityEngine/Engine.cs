// Stand-in for the engine's player loop, for the host that runs the game: one static world of game
// objects, stepped a frame at a time. Each frame runs the physics step (FixedUpdate, movement,
// MoveRotation, OnTriggerEnter), then Start, Update, coroutines and OnGUI, then the destroys. The
// host sets the input fields before a frame and reads what was drawn and heard after it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public double resumeAt;
    }

    public const float FrameSeconds = 0.02f;

    internal static List<GameObject> objects = new List<GameObject>();
    internal static double time;
    static List<Object> _doomed = new List<Object>();
    static List<Routine> _routines = new List<Routine>();
    static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
    static Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

    // Input for the next frame: axes stay held until the host lets go; the rest lasts one frame.
    public static Dictionary<string, float> Held = new Dictionary<string, float>();
    public static KeyCode? Pressed;
    public static string Clicked;
    public static string Typed = string.Empty;

    // What the player would see and hear: the last frame's GUI, and sounds and addresses since the
    // host last cleared them.
    public static List<string> Drawn = new List<string>();
    public static List<string> Sounds = new List<string>();
    public static List<string> Opened = new List<string>();
    public static bool Quitting;

    public static void Reset()
    {
        objects.Clear();
        _doomed.Clear();
        _routines.Clear();
        _touching.Clear();
        time = 0;
        Time.timeScale = 1;
        Held.Clear();
        Pressed = null;
        Clicked = null;
        Typed = string.Empty;
        Drawn.Clear();
        Sounds.Clear();
        Opened.Clear();
        Quitting = false;
    }

    public static void Step()
    {
        time += Time.deltaTime;
        // Physics runs once per frame with that frame's delta time, whereas Unity runs FixedUpdate
        // on its own fixed step, which can be several times or not at all in one frame.
        if ( Time.timeScale != 0 ) Physics();

        foreach ( GameObject o in objects.ToArray() )
        {
            if ( o.active && !o.started )
            {
                o.started = true;
                SendAll( o, "Start" );
            }
        }
        SendToStarted( "Update" );

        foreach ( Routine routine in _routines.ToArray() )
        {
            // A coroutine here ends only when its owner is destroyed; Unity also stops a
            // behaviour's coroutines when its game object is deactivated.
            if ( routine.owner.destroyed ) _routines.Remove( routine );
            else if ( time + 1e-6 >= routine.resumeAt ) Resume( routine );
        }

        Drawn.Clear();
        SendToStarted( "OnGUI" );

        for ( int i = 0; i < _doomed.Count; i++ ) Kill( _doomed[i] );
        _doomed.Clear();
        Pressed = null;
        Clicked = null;
        Typed = string.Empty;
    }

    static void Physics()
    {
        SendToStarted( "FixedUpdate" );
        foreach ( Rigidbody body in Started<Rigidbody>() )
        {
            body.transform.position += body.velocity * Time.deltaTime;
            if ( body.nextRotation is Quaternion rotation ) body.transform.rotation = rotation;
            body.nextRotation = null;
        }

        // Objects made during this step join the next one.
        List<Collider> colliders = Started<Collider>();
        HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        for ( int i = 0; i < colliders.Count; i++ )
        {
            for ( int j = i + 1; j < colliders.Count; j++ )
            {
                Collider a = colliders[i], b = colliders[j];
                // Each pair of started colliders is tested as spheres scaled by their own
                // localScale.x. Touching fires OnTriggerEnter with no trigger flag or layer check,
                // whereas Unity sends OnTriggerEnter only when one of the pair is a trigger.
                float reach = a.radius * a.transform.localScale.x + b.radius * b.transform.localScale.x;
                if ( ( a.transform.position - b.transform.position ).magnitude < reach ) touching.Add( (a, b) );
            }
        }
        foreach ( (Collider a, Collider b) in touching )
        {
            if ( _touching.Contains( (a, b) ) ) continue;
            if ( a.gameObject.active ) SendAll( a.gameObject, "OnTriggerEnter", b );
            if ( b.gameObject.active ) SendAll( b.gameObject, "OnTriggerEnter", a );
        }
        _touching = touching;
    }

    static List<T> Started<T>() => objects.Where( o => o.active && o.started ).SelectMany( o => o.components.OfType<T>() ).ToList();

    static void SendToStarted( string message )
    {
        foreach ( GameObject o in objects.ToArray() )
        {
            if ( o.active && o.started ) SendAll( o, message );
        }
    }

    internal static void SendAll( GameObject o, string message, params object[] args )
    {
        foreach ( Component component in o.components.ToArray() ) Send( component, message, args );
    }

    // Calls the message method by name on a MonoBehaviour, private ones included.
    internal static void Send( Component component, string message, params object[] args )
    {
        if ( !( component is MonoBehaviour ) ) return;
        (Type, string) key = (component.GetType(), message);
        if ( !_messages.TryGetValue( key, out MethodInfo method ) )
        {
            method = key.Item1.GetMethod( message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
            _messages[key] = method;
        }
        // DoNotWrapExceptions lets a script's exception escape Step and end the frame there,
        // whereas Unity logs the exception and carries on with the other scripts.
        method?.Invoke( component, BindingFlags.DoNotWrapExceptions, null, args, null );
    }

    internal static void StartCoroutine( MonoBehaviour owner, IEnumerator body )
    {
        Routine routine = new Routine { owner = owner, body = body };
        _routines.Add( routine );
        Resume( routine );
    }

    static void Resume( Routine routine )
    {
        if ( !routine.body.MoveNext() ) _routines.Remove( routine );
        else routine.resumeAt = time + ( routine.body.Current is WaitForSeconds wait ? wait.seconds : 0 );
    }

    internal static void Heard( AudioClip clip, float volume ) => Sounds.Add( clip.name + " at " + Math.Round( volume * 100 ) + "%" );

    // Copies the object's game object with its children and components; references into the
    // copied hierarchy are pointed at the copy. Awake runs once the whole copy exists.
    internal static Object Instantiate( Object original, Vector3 position, Quaternion rotation )
    {
        Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
        GameObject copy = Copy( original as GameObject ?? ( (Component) original ).gameObject, null, copies );
        foreach ( Component component in copies.Values.OfType<Component>().Where( c => !( c is Transform ) ) )
        {
            for ( Type type = component.GetType(); type != typeof( Component ); type = type.BaseType )
            {
                foreach ( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                {
                    if ( field.GetValue( component ) is Object target && copies.TryGetValue( target, out Object inCopy ) ) field.SetValue( component, inCopy );
                }
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach ( Component component in copies.Values.OfType<Component>().ToArray() )
        {
            if ( component.gameObject.active ) Send( component, "Awake" );
        }
        return copies[original];
    }

    static GameObject Copy( GameObject original, Transform parent, Dictionary<Object, Object> copies )
    {
        GameObject copy = new GameObject( original.name ) { tag = original.tag, active = original.active };
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copy.transform.localScale = original.transform.localScale;
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        foreach ( Component component in original.components.Where( c => !( c is Transform ) ) )
        {
            Component clone = (Component) component.Clone();
            clone.gameObject = copy;
            copy.components.Add( clone );
            copies[component] = clone;
        }
        foreach ( Transform child in original.transform.children ) Copy( child.gameObject, copy.transform, copies );
        return copy;
    }

    // Destroys are carried out at the end of the frame.
    internal static void Destroy( Object obj ) => _doomed.Add( obj );

    static void Kill( Object obj )
    {
        if ( obj.destroyed ) return;
        obj.destroyed = true;
        if ( obj is GameObject o )
        {
            foreach ( Transform child in o.transform.children.ToArray() ) Kill( child.gameObject );
            foreach ( Component component in o.components.ToArray() ) Kill( component );
            o.transform.parent?.children.Remove( o.transform );
            objects.Remove( o );
        }
        else if ( obj is Component component )
        {
            component.gameObject.components.Remove( component );
            Send( component, "OnDestroy" );
        }
    }
}
