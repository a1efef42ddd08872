using UnityEngine;

public class VFX : MonoBehaviour
{
    protected ParticleSystem partc;

    float time;
    protected virtual void OnEnable()
    {
        this.partc = this.GetComponent<ParticleSystem>();
        this.partc.Clear();
        this.partc.Play();
    }

    protected void FixedUpdate()
    {
        OnFixedUpdate();
    }

    protected virtual void OnFixedUpdate()
    {
        if(!partc.isPlaying)
        {
            EventWhenDoneFX();
            ObjectPoolingManager.Instance.DespawnPool(this.gameObject);
        }
    }

    protected virtual void EventWhenDoneFX() { }
}
