/*
 * Destroys itself after five seconds; half the time it first activates its particles.
 */
using UnityEngine;

public class Trozo : MonoBehaviour
{
	public GameObject[] particles; 
	void Start()
	{
		Destroy(gameObject, 5f);

		if (Random.value < .5f)
		{
			foreach (var particle in particles)
			{
				particle.SetActive(true);
			}
		}
	}
}
