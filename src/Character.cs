/*
 * Walks the object around a closed loop of waypoints at a constant speed, facing the current one
 * and moving on to the next within 1 unit, then wrapping from the last back to the first.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public Transform[] waypoints;

    public float speed;
    public float rotSpeed;

    private int currentWaypoint;
    private Vector3 lookDirection;
    private Quaternion lookRotation;

    void FixedUpdate()
    {
	    if (!LevelController.Instance.playing)
		    return;
        
        lookDirection = waypoints[currentWaypoint].position - transform.position;

        transform.LookAt(waypoints[currentWaypoint]);

        if (Vector3.Distance(transform.position, waypoints[currentWaypoint].position) > 1f)
        {
            transform.Translate(Vector3.forward * speed * Time.fixedDeltaTime);
        }
        else
        {
            currentWaypoint += 1;
            currentWaypoint %= waypoints.Length;
        }
    }
}
