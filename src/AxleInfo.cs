/*
 * Serializable pair of wheel colliders, with flags marking the axle as motor and steering.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AxleInfo
{
	public WheelCollider         leftWheel;
	public WheelCollider         rightWheel;
	public bool                  motor;
	public bool                  steering;
}
