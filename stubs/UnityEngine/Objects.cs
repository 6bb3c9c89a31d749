// Stand-in for the UnityEngine scene objects: objects, components, game objects, transforms,
// rigidbodies, sphere colliders and audio. Only what the game's scripts and its host use; the
// engine's frame loop lives in Engine.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; }

    public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) => Engine.Instantiate( original, position, rotation );
    public static void Destroy( Object obj ) => Engine.Destroy( obj );
    /// <summary>
    /// A shallow copy, so a list or other reference field is shared between a prefab and its
    /// instances, whereas Unity's Instantiate gives each copy its own serialized lists and arrays.
    /// </summary>
    internal Object Clone() => (Object) MemberwiseClone();

    // A destroyed object compares equal to null, as in the engine.
    static bool Gone( Object obj ) => obj is null || obj.destroyed;
    public static bool operator ==( Object a, Object b ) => ReferenceEquals( a, b ) || ( Gone( a ) && Gone( b ) );
    public static bool operator !=( Object a, Object b ) => !( a == b );
    public override bool Equals( object other ) => base.Equals( other );
    public override int GetHashCode() => base.GetHashCode();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public AudioSource audio => GetComponent<AudioSource>();
    public string tag => gameObject.tag;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    public void StartCoroutine( IEnumerator routine ) => Engine.StartCoroutine( this, routine );
}

public sealed class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    internal bool active = true;
    internal bool started;
    public Transform transform;
    public string tag = "Untagged";

    // A game object made with inScene false is a prefab: it gets no messages and Find skips it.
    public GameObject( string name, bool inScene = true )
    {
        this.name = name;
        transform = AddComponent<Transform>();
        if ( inScene ) Engine.objects.Add( this );
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add( component );
        if ( Engine.objects.Contains( this ) ) Engine.Send( component, "Awake" );
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject Find( string name ) => Engine.objects.Find( o => o.active && o.name == name );

    public void SetActiveRecursively( bool state )
    {
        active = state;
        foreach ( Transform child in transform.children ) child.gameObject.SetActiveRecursively( state );
    }
}

public class Transform : Component
{
    internal Vector3 localPosition;
    internal Quaternion localRotation = Quaternion.identity;
    internal List<Transform> children = new List<Transform>();
    Transform _parent;
    public Vector3 localScale = new Vector3( 1, 1, 1 );

    public Vector3 position
    {
        // Applies the parent's position and rotation but not its scale, unlike Unity, where a
        // scaled parent also scales the child's offset.
        get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
        set => localPosition = _parent is null ? value : Quaternion.Inverse( _parent.rotation ) * ( value - _parent.position );
    }

    public Quaternion rotation
    {
        get => _parent is null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent is null ? value : Quaternion.Inverse( _parent.rotation ) * value;
    }

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get => _parent;
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            _parent?.children.Remove( this );
            _parent = value;
            _parent?.children.Add( this );
            position = p;
            rotation = r;
        }
    }

    public Vector3 forward => rotation * new Vector3( 0, 0, 1 );
    public Vector3 up => rotation * Vector3.up;
    public void Rotate( Vector3 axis, float degrees ) => RotateAroundLocal( axis, Quaternion.Radians( degrees ) );
    public void RotateAroundLocal( Vector3 axis, float radians ) => localRotation = localRotation * Quaternion.AngleAxisRadians( axis, radians );
}

public class Rigidbody : Component
{
    internal Quaternion? nextRotation;
    public Vector3 velocity;
    public Quaternion rotation => transform.rotation;
    public void MoveRotation( Quaternion rot ) => nextRotation = rot;
    /// <summary>
    /// Empty here, unlike Unity, which caps the body's angular velocity; this stub keeps no angular
    /// velocity at all.
    /// </summary>
    public void SetMaxAngularVelocity( float max ) { }
}

// A sphere; its world radius is radius times the object's scale.
public class Collider : Component
{
    public float radius = 0.5f;
}

public class AudioClip : Object
{
    public float length;

    public AudioClip( string name, float length )
    {
        this.name = name;
        this.length = length;
    }
}

public class AudioSource : Component
{
    public AudioClip clip;
    public float volume = 1;
    public bool isPlaying;

    // Music sources loop, so a source plays on once started.
    public void Play()
    {
        isPlaying = true;
        Engine.Heard( clip, volume );
    }

    public void PlayOneShot( AudioClip sound ) => Engine.Heard( sound, volume );
}
