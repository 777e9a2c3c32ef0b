using UnityEngine;

/// <summary>
/// Follows the target, which LevelController sets to the selected truck, at the offset it has from
/// it at the start.
/// </summary>
public class CameraController : MonoBehaviour
{
	public Transform target;
	private Vector3 offset;

	void Start()
	{
		offset = transform.position - target.position;
	}

	void LateUpdate()
	{
		transform.position = target.position + offset;
	}
}
