/*
 * Registers itself as an obstacle in Start, which runs before LevelController's delayed pooling.
 * On its first hit by a car it swaps itself for a pooled piece of its item type and updates the
 * obstacle count and the score.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DestructibleObject : MonoBehaviour
{
	public LevelController.items itemType;
	public SoundsManager.sounds sound;
	private bool destroyed;
	
	void Start()
	{
		LevelController.Instance.AddObstacles(1);
		LevelController.Instance.AddItemType(itemType);
	}

	void OnCollisionEnter(Collision collision)
	{
		// The destroyed flag keeps a second contact from counting the same obstacle twice.
		if (!collision.gameObject.GetComponent<CarMovement>() || destroyed)
			return;

		destroyed = true;
		var go = LevelController.Instance.GetItem(itemType);
		go.transform.position = transform.position;
		go.transform.rotation = transform.rotation;
		go.transform.localScale = transform.localScale;
		go.SetActive(true);
		LevelController.Instance.AddObstacles(-1);
		// The integer Random.Range excludes its maximum, so each hit scores 10 to 29.
		LevelController.Instance.AddScore(Random.Range(10, 30));
		SoundsManager.Instance.PlaySound(sound);
		if(Random.value < .25f)
			SoundsManager.Instance.PlayAlarm();

		gameObject.SetActive(false);	
	}
}
