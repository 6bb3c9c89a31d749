/*
 * Short-lived shot that sits in the Manager's bulletz list from Start until destroyed, whether it
 * expires or explodes on a rock; the Fighter counts that list to cap live shots.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (Rigidbody))]
public class Bullet : MonoBehaviour
{
    public Detonator explosionPrefab;
    public List<AudioClip> shotClips = new List<AudioClip>();

    private float _lifeTime = 2.0f;
    private float _speed = 30.0f;
    private float _spawnTime;
    private Manager _mgr;

    void Start()
    {
        _mgr = GameObject.Find( "_Manager" ).GetComponent<Manager>();
        _mgr.bulletz.Add( this );

        SpawnBulletSound();

        // Turning 90 degrees about local right points transform.up along the gun's original
        // forward, so the shot flies the gun's heading.
        transform.Rotate( Vector3.right, 90.0f );
        rigidbody.velocity = transform.up * _speed;

        transform.parent = GameObject.Find( "_Bullets" ).GetComponent<Transform>();

        _spawnTime = Time.time;
    }

    void OnDestroy()
    {
        _mgr.bulletz.Remove( this );
    }


    public void Explode()
    {
        Instantiate( explosionPrefab, transform.position, Quaternion.identity );
        Destroy( gameObject );
    }

    void Update()
    {
        // At 30 units/s and 2 s of life, an unhit shot travels about 60 units.
        if ( Time.time - _spawnTime > _lifeTime )
        {
            Destroy( gameObject );
        }
    }


    void SpawnBulletSound()
    {
        SFX sfx = Instantiate( _mgr.sfxPrefab, transform.position, Quaternion.identity ) as SFX;
        sfx.PlaySound( shotClips[Random.Range( 0, shotClips.Count )] );
    }
}
