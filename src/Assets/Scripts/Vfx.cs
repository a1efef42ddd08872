/*
 * Plays a particle effect each time its object is enabled and returns the object to the pool once
 * the particles stop. Subclasses can override EventWhenDoneFX to act just before the despawn, or
 * OnFixedUpdate to replace the check.
 */
using UnityEngine;

public class VFX : MonoBehaviour
{
    protected ParticleSystem particle;

    float time;
    protected virtual void OnEnable()
    {
        // The ParticleSystem is fetched on each enable and must sit on this same object; Clear
        // removes particles left from the last use.
        this.particle = this.GetComponent<ParticleSystem>();
        this.particle.Clear();
        this.particle.Play();
    }

    protected void FixedUpdate()
    {
        OnFixedUpdate();
    }

    protected virtual void OnFixedUpdate()
    {
        // Once playback ends, the hook runs before DespawnPool deactivates the object, which also
        // stops these checks.
        if(!particle.isPlaying)
        {
            EventWhenDoneFX();
            ObjectPoolingManager.Instance.DespawnPool(this.gameObject);
        }
    }

    protected virtual void EventWhenDoneFX() { }
}
