/*
 * Flies the player's ship from input: Horizontal turns it, positive Vertical thrusts and Jump
 * fires from gunCenter. Firing is limited by a cooldown and by the Manager's count of live
 * bullets. On a kill, Respawn explodes and hides the ship for five seconds, then returns it to the
 * origin and clears the Manager's playerDead flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof (Rigidbody))]
public class Fighter : MonoBehaviour
{
    public Bullet bulletPrefab;
    public Detonator explosionPrefab;
    public List<AudioClip> explosionClips = new List<AudioClip>();

    public int maxBullets = 6;
    public Transform fighterModel;
    public Transform gunLeft;
    public Transform gunRight;
    public Transform gunCenter;
    public Transform gunRear;
    public Transform engineLeft;
    public Transform engineRight;
    public Transform collisionNose;
    public Transform collisionWingLeft;
    public Transform collisionWingRight;
    public Transform collisionWingRearLeft;
    public Transform collisionWingRearRight;
    public Transform collisionThrusterLeft;
    public Transform collisionThrusterRight;

    private float _turnSpeed = 5.0f;
    private float _maxSpeed = 15.0f;
    private float _shootCooldown = 0.2f;
    private float _lastShot;
    private Manager _mgr;

    void Start()
    {
        _mgr = GameObject.Find( "_Manager" ).GetComponent<Manager>();
        rigidbody.SetMaxAngularVelocity( 10.0f );
    }

    void Update()
    {
        if ( Input.GetButton( "Horizontal" ) )
        {
            transform.RotateAroundLocal( Vector3.up, _turnSpeed * Input.GetAxisRaw( "Horizontal" ) * Time.deltaTime );
        }

        if ( Input.GetAxisRaw( "Vertical" ) > 0 )
        {
            // Each frame with thrust held adds one unit of forward velocity, capped at 15; reverse
            // input adds nothing.
            rigidbody.velocity = Vector3.ClampMagnitude( rigidbody.velocity + transform.forward, _maxSpeed );
        }


        if ( Input.GetButton( "Jump" ) )
        {
            Shoot();
        }
    }

    void Shoot()
    {
        if ( Time.timeScale != 0 )
        {
            // The 0.2 s cooldown allows five shots a second, but after six shots in about 1 s the
            // cap blocks firing until the first shot expires at 2 s.
            if ( Time.time - _lastShot > _shootCooldown && _mgr.bulletz.Count < maxBullets )
            {
                _lastShot = Time.time;
                Instantiate( bulletPrefab, gunCenter.position, gunCenter.rotation );
            }
        }
    }


    public IEnumerator Respawn()
    {
        Explode();

        // Hiding the whole ship and its children keeps it from colliding or taking input during
        // the wait.
        gameObject.SetActiveRecursively( false );
        yield return new WaitForSeconds( 5.0f );

        Reset();
        gameObject.SetActiveRecursively( true );
        _mgr.playerDead = false;
    }

    public void Explode()
    {
        SpawnExplosionSound();
        Instantiate( explosionPrefab, transform.position, Quaternion.identity );
    }

    void SpawnExplosionSound()
    {
        SFX sfx = Instantiate( _mgr.sfxPrefab, transform.position, Quaternion.identity ) as SFX;
        sfx.PlaySound( explosionClips[Random.Range( 0, explosionClips.Count )] );
    }

    public void Reset()
    {
        // Zeroing velocity keeps the respawned ship from drifting with its old momentum.
        rigidbody.velocity = Vector3.zero;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }
}
