/*
 * Spins the object one degree per frame about its local up axis.
 */
using UnityEngine;

public class RotateGallery : MonoBehaviour {

    void Update()
    {
        transform.Rotate(Vector3.up);
    }
}
