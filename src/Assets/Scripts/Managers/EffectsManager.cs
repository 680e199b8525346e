/*
 * Spawns particle effects as children of this object and uses coroutines to remove them: a coin
 * rain that is destroyed once its particles stop, and a coin burst moved from a source transform
 * to the money bar in 0.7 seconds before it is stopped and destroyed.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public class EffectsManager : MonoBehaviour
	{
		public GameObject CoinsRainEffect;
		public GameObject CoinsToBarEffect;
		public GameObject MoneyBar;

		public void ShowCoinsRain()
		{
			var effect = Instantiate(CoinsRainEffect);
			effect.SetActive(true);
			effect.transform.SetParent(transform, false);
			StartCoroutine(DisableWhenFinished(effect));
		}

		public void ShowCoinsToBar(Transform source)
		{
			// z is set to 0 on both ends so the flight stays in the canvas plane.
			var pos = source.position;
			pos.z = 0;
			var posTarget = MoneyBar.transform.position;
			posTarget.z = 0;
			GameObject effect = (GameObject)Instantiate(CoinsToBarEffect, pos, Quaternion.identity);
			effect.SetActive(true);
			effect.transform.SetParent(transform, false);
			StartCoroutine(MoveParticles(effect, pos, posTarget, 0.7f));
		}

		IEnumerator DisableWhenFinished(GameObject currentEffect)
		{
			var currentParticles = currentEffect.GetComponent<ParticleSystem>();
			while (currentParticles.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(currentEffect);
		    yield return null;
		}

		IEnumerator MoveParticles(GameObject currentEffect, Vector3 sourcePos, Vector3 targetPos, float time)
		{
			float elapsedTime = 0;

			while (elapsedTime < time)
			{
				// The fraction is elapsed over total time; for example, 0.35 s into 0.7 s puts the
				// effect halfway. The loop exits before the fraction reaches 1.
				currentEffect.transform.position = Vector3.Lerp(sourcePos, targetPos, (elapsedTime / time));
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			var currentParticles = currentEffect.GetComponent<ParticleSystem>();
			// Emission is stopped first, so the loop below waits only for live particles to die
			// before the object is destroyed.
			currentParticles.Stop();
			while (currentParticles.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(currentEffect);
		}
	}
}
