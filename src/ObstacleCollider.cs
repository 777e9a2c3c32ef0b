/*
 * Enables this object's collider only while the selected truck is within 20 units, checked every
 * frame.
 */
using UnityEngine;

public class ObstacleCollider : MonoBehaviour {

	private Collider col;
	private GameObject target;

	void Start ()
	{
		target = LevelController.Instance.MonsterTrucks[PlayerPrefsData.GetBalloon()];
		col = GetComponent<Collider>();
	}
	
	void Update () {

		if (col)
		{
			col.enabled = Vector3.Distance(transform.position, target.transform.position) <= 20f;
		}
	}
}
