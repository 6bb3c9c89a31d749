/*
 * Drives one rock. On spawn it heads off in a random flat direction and spins. It registers with
 * the shared Manager and sits under the _Asteroids object. A bullet hit blows it up, adds its
 * points to the score and explodes the bullet. Touching the player asks the Manager to kill the
 * ship unless it is already dead. Each rock leaves the Manager's list on destruction, and the last
 * one out calls CheckAsteroids.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (Rigidbody))]
public class Asteroid : MonoBehaviour
{
    public Asteroid asteroidPrefab;
    public Detonator explosionPrefab;
    public List<AudioClip> explosionClips = new List<AudioClip>();


    /// <summary>
    /// Defaults to Large, the first enum value, so only pieces spawned by BlowUp start smaller.
    /// </summary>
    private sizes _size;
    private float _minSpeed = 2.0f;
    private float _maxSpeed = 7.5f;
    private bool _dead = false;
    private int _points = 1;
    private Manager _mgr;

    public enum sizes
    {
        Large,
        Medium,
        Small
    };

    void Awake()
    {
        float y = Random.Range( 0, 359 );
        transform.rotation = Quaternion.Euler( new Vector3( 0, y, 0 ) );

        // Velocity comes from the flat yaw heading; the full random tumble set next changes only
        // how the rock looks, not where it travels.
        rigidbody.velocity = transform.forward * Random.Range( _minSpeed, _maxSpeed );
        transform.rotation = Quaternion.Euler( new Vector3( Random.Range( 0, 359 ), Random.Range( 0, 359 ), Random.Range( 0, 359 ) ) );
    }

    void Start()
    {
        _mgr = GameObject.Find( "_Manager" ).GetComponent<Manager>();
        _mgr.asteroidz.Add( this );
        transform.parent = GameObject.Find( "_Asteroids" ).GetComponent<Transform>();

        // Size is applied here rather than in Awake because BlowUp sets a child's _size right
        // after Instantiate, after its Awake but before its Start.
        SetSize();
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        // Spins about the local up axis at _maxSpeed * 10 = 75 degrees per second.
        rigidbody.MoveRotation( rigidbody.rotation * Quaternion.Euler( new Vector3( 0, _maxSpeed * 10, 0 ) * Time.deltaTime ) );
    }

    void OnTriggerEnter( Collider col )
    {
        if (col.tag == "Bullet")
        {
            BlowUp();
            _mgr.IncreaseScore( _points );
            col.transform.GetComponent<Bullet>().Explode();
        }
        else if ( col.tag == "Player" )
        {
            if ( !_mgr.playerDead )
            {
                _mgr.KillPlayer();
            }
        }
    }

    void OnDestroy()
    {
        _mgr.asteroidz.Remove( this );

        if ( _mgr.asteroidz.Count == 0 )
        {
            _mgr.CheckAsteroids();
        }
    }

    void SetSize()
    {
        float size = 5.0f;

        // Each step down halves the scale and doubles the points, so clearing one Large rock and
        // all its pieces scores 1 + 3*2 + 9*4 = 43.
        switch ( _size )
        {
            case sizes.Large:
                size = 0.2f;
                name = "AsteroidLarge";
                _points = 1;
                break;

            case sizes.Medium:
                size = 0.1f;
                name = "AsteroidMedium";
                _points = 2;
                break;

            case sizes.Small:
                size = 0.05f;
                name = "AsteroidSmall";
                _points = 4;
                break;

            default:
                Debug.LogError( "No size set for this asteroid!" );
                break;
        }

        transform.localScale = new Vector3( size, size, size );
    }


    public void BlowUp()
    {
        SpawnExplosionSound();

        // A second hit before Destroy takes effect cannot split the rock again, though it still
        // spawns a sound and an explosion.
        if ( !_dead )
        {
            if ( _size != sizes.Small )
            {
                for ( int i = 0; i < 3; i++ )
                {
                    Asteroid newAst = Instantiate( asteroidPrefab, transform.position, transform.rotation ) as Asteroid;

                    if ( _size == sizes.Large )
                    {
                        newAst._size = sizes.Medium;
                    }
                    else if ( _size == sizes.Medium )
                    {
                        newAst._size = sizes.Small;
                    }
                }
            }
        }

        _dead = true;
        Instantiate( explosionPrefab, transform.position, Quaternion.identity );
        Destroy( gameObject );
    }

    void SpawnExplosionSound()
    {
        SFX sfx = Instantiate( _mgr.sfxPrefab, transform.position, Quaternion.identity ) as SFX;
        sfx.PlaySound( explosionClips[Random.Range( 0, explosionClips.Count )] );
    }
}
