/*
 * Scrolls the main texture of this renderer's material instance along v by one unit per second.
 */
using UnityEngine;

public class MAtOffset : MonoBehaviour
{
	private Material mat;
	private Vector2 offset;

	void Start () {
		mat = GetComponent<MeshRenderer>().material;
	}
	
	void Update () {
		offset.y += Time.deltaTime;
		mat.SetTextureOffset("_MainTex", offset);
	}
}
