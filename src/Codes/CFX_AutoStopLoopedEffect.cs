/*
 * Counts down effectDuration seconds from each enable, then stops the particle system with its
 * children and disables any CFX_Demo_Translate on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;
	
	float ct;
	
	void OnEnable()
	{
		// Resetting here restarts the timer whenever a pooled or reused effect is re-enabled.
		ct = effectDuration;
	}
	
	void Update()
	{
		// The positive check makes the stop happen only once per enable.
		if(ct > 0)
		{
			ct -= Time.deltaTime;
			if(ct <= 0)
			{
				GetComponent<ParticleSystem>().Stop(true);
				
				CFX_Demo_Translate cfxdt = gameObject.GetComponent<CFX_Demo_Translate>();
				if(cfxdt != null)
					cfxdt.enabled = false;
			}
		}
	}
}
