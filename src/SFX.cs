/*
 * Plays one clip at the sounds volume set in Manager, then destroys its own object once the clip's
 * length has passed since Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFX : MonoBehaviour
{
	private float _lifeTime;
	private float _birthTime;
	
	private Manager _mgr;
	
	void Start()
	{
		_birthTime = Time.time;
	}
	
	void Update()
	{
		// _lifeTime is zero until PlaySound runs.
		if(Time.time - _birthTime > _lifeTime) {
			Destroy(this.gameObject);
		}
	}

	public void PlaySound()
	{
		PlaySound(this.audio.clip);
	}
	
	public void PlaySound(AudioClip sfx)
	{
		// The object named "_Manager" must exist when a sound plays.
		_mgr = GameObject.Find("_Manager").GetComponent<Manager>();
		_lifeTime = sfx.length;
		audio.volume = _mgr.volumeChoices[_mgr.soundsVolume]; // set volume to match sounds volume
		audio.PlayOneShot(sfx);
	}
}
