/*
 * Wraps starting and stopping a particle effect. Playing activates its object, clears old
 * particles and restarts. Stopping deactivates it and clears it. The GameObject overloads do
 * nothing when the object is null or has no ParticleSystem.
 */
using UnityEngine;

public static class ParticleHelper
{
	public static void PlayFx(ParticleSystem fx)
	{
		if(fx == null) return;
		fx.gameObject.SetActive(true);		
		fx.Clear();
		fx.Play();
	}
	
	public static void PlayFx(GameObject fxObj)
	{
		if(fxObj == null) return;
		ParticleSystem fx = fxObj.GetComponent<ParticleSystem>();
		if(fx == null) return;
		fxObj.SetActive(true);
		fx.Clear();
		fx.Play();
	}
	
	public static void StopFx(ParticleSystem fx)
	{
		if(fx == null) return;
		fx.gameObject.SetActive(false);
		fx.Clear();
		fx.Stop();
	}
	
	public static void StopFx(GameObject fxObj)
	{
		if(fxObj == null) return;
		ParticleSystem fx = fxObj.GetComponent<ParticleSystem>();
		if(fx == null) return;
		fxObj.SetActive(false);
		fx.Clear();
		fx.Stop();
	}
}
