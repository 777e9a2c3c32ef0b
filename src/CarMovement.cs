/*
 * Drives the player vehicle by moving its rigidbody along its forward axis at a scalar speed, and
 * steers by easing its yaw toward a target angle. Update reads keys and changes the speed, and the
 * public Throttle, Brake, Rotate, StopRotate, Boost and SwitchBrake methods serve keys or UI.
 * FixedUpdate applies the movement and LateUpdate the turn. Rolling more than 45 degrees schedules
 * a reset, and trigger tags start boosts, reset the car or win the level. Lose puts the car back
 * in its spawn pose and reports a loss to LevelController unless it is called as a win.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CarMovement : MonoBehaviour
{
	/// <summary>
	/// Signed speed in units per second, where a negative value means reversing; Update clamps it
	/// between MinSpeed and MaxSpeed, or boostSpeed while boosting.
	/// </summary>
	public float MovSpeed;
	public float MaxSpeed;
	public float MinSpeed;
	/// <summary>
	/// Recomputed each frame as ChangeSpeedRate plus a fifth of the absolute speed, so with rate 1
	/// a car at 10 changes speed by 3 per second.
	/// </summary>
	private float _changeSpeedRate;
	public float ChangeSpeedRate = 1f;
	/// <summary>
	/// Selects which pressed flag Update reads: the throttle flag in forward mode, the brake flag
	/// in brake mode.
	/// </summary>
	private bool _isBraking;
	private bool _isThrottlePressed;
	private bool _isBrakePressed;
	public UnityEngine.Sprite throttleSprite;
	public UnityEngine.Sprite brakeSprite;
	public Image switcher;

	public float rotSpeed = 250f;
	public float MaxRotSpeed;
	private float _rotSpeed;
	public float damping = 10f;
	public GameObject CoM;
	public GameObject[] Wheels;
	public GameObject[] AllWheels;
	public GameObject[] Cameras;
	private int cameraIndex = 0;
	private bool _isRotating;
	private bool _isRotatingRight;
    private Rigidbody _rigidbody;

    /// <summary>
    /// When true, Throttle input acts on the brake flag instead; SwitchBrake toggles it and swaps
    /// the switcher sprite to match.
    /// </summary>
    private bool brake;
	private bool rotateSound;
	private float rotateTime;
	/// <summary>
	/// Target yaw in degrees: Rotate resets it to the current yaw, and LateUpdate moves it by
	/// rotSpeed per second.
	/// </summary>
	private float desiredRot;
	public bool boosting;
	/// <summary>
	/// Starts equal to boostRate, so the boost button is interactable from the first playing frame.
	/// </summary>
	private float boostTime = 12f;
	private float boostRate = 12f;
	public float boostLast = 4f;
	private float boostSpeed = 32f;
	public Button boostButton;
	public GameObject boostParticle;
	private Vector3 startPos;
	private Vector3 startPosCamera;
	private Quaternion startRot;
	
	void Awake ()
    {
	    _rigidbody = GetComponent<Rigidbody>();
	    // Camera 0's local position and the spawn pose are kept so Lose and the Holder0 trigger
	    // can restore them; Cameras and CoM must be assigned before Awake.
	    startPosCamera = Cameras[0].transform.localPosition;
	    startPos = transform.position;
	    startRot = transform.rotation;
	    _rigidbody.centerOfMass = CoM.transform.localPosition;
	}

    void UpdateCom()
    {
        // Reapplies CoM's local position, so moving CoM at runtime takes effect when C is
        // released.
        _rigidbody.centerOfMass = CoM.transform.localPosition;
    }

    void Start()
    {
	    SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
		DOVirtual.DelayedCall(2.1f, () => SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor));
    }

	public void Bocina()
	{
		SoundsManager.Instance.PlaySound(SoundsManager.sounds.bocina);
	}

	public void SwitchBrake()
	{
		brake = !brake;
		switcher.sprite = brake ? brakeSprite : throttleSprite;
	}

	public void SwitchCamera()
	{
		// Boost tweens the active camera and its completion callback reads cameraIndex, so
		// switching is refused while boosting.
		if(boosting)
			return;

		Cameras[cameraIndex].SetActive(false);
		cameraIndex++;
		cameraIndex %= Cameras.Length;
		Cameras[cameraIndex].SetActive(true);
	}

	public void Update()
	{
		// While the level is not playing, speed is held at zero and no input is read.
		if (!LevelController.Instance.playing)
		{
			MovSpeed = 0;
			return;
		}
		
		// Wheel meshes spin about x by MovSpeed degrees each frame; a negative speed spins them
		// backwards.
		foreach (var wheel in AllWheels)
            wheel.transform.Rotate(Vector3.right, MovSpeed);

		if (Input.GetKeyDown(KeyCode.W))
            Throttle(true);

        if (Input.GetKeyUp(KeyCode.W))
            Throttle(false);

        if (Input.GetKeyDown(KeyCode.S))
            Brake(true);

        if (Input.GetKeyUp(KeyCode.S))
            Brake(false);

        if (Input.GetKeyDown(KeyCode.A))
            Rotate(false);

        if (Input.GetKeyUp(KeyCode.A))
            StopRotate();

        if (Input.GetKeyDown(KeyCode.D))
            Rotate(true);

        if (Input.GetKeyUp(KeyCode.D))
            StopRotate();

        if (Input.GetKeyUp(KeyCode.C))
            UpdateCom();
		
		// With MaxSpeed 20, a speed of 25 left over from a boost is pulled down to 20 once
		// boosting ends.
		MovSpeed = Mathf.Clamp(MovSpeed, MinSpeed, boosting ? boostSpeed : MaxSpeed);
		_changeSpeedRate = ChangeSpeedRate + Mathf.Abs(MovSpeed / 5f);
	    
		
		// A roll within 45 degrees either side of upright counts as upright; wrapped angles from
		// 315 cover the negative side.
		if (transform.eulerAngles.z <= 45 || transform.eulerAngles.z >= 315)
        {
            // Being upright again cancels a reset scheduled by the tipped-over branch below.
            if (IsInvoking("Lose"))
                CancelInvoke("Lose");

            if (!_isBraking)
            {
                // Forward mode: throttle accelerates, otherwise the car coasts down to zero
                // without reversing.
                if (_isThrottlePressed)
                    MovSpeed += Time.deltaTime * _changeSpeedRate;
                else
                {
                    MovSpeed -= Time.deltaTime * _changeSpeedRate;
                    MovSpeed = Mathf.Max(0f, MovSpeed);
                }
            }
            else
            {
                // Brake mode: holding brake pushes speed down toward MinSpeed, and releasing lets
                // it rise back but never above zero.
                if (_isBrakePressed)
                    MovSpeed -= Time.deltaTime * _changeSpeedRate;
                else
                {
                    MovSpeed += Time.deltaTime * _changeSpeedRate;
                    MovSpeed = Mathf.Min(0f, MovSpeed);
                }
            }
        }
        else
        {
	        // When tipped over outside a boost, speed eases to zero over 2 seconds and Lose runs 2
	        // seconds later unless the car rights itself first.
	        if (!boosting)
	        {
		        DOTween.To(() => { return MovSpeed; }, x => MovSpeed = x, 0, 2f);

		        if (!IsInvoking("Lose"))
			        Invoke("Lose", 2f);
	        }
        }
		
		// The marchatras sound plays once, after turning has lasted half a second; StopRotate
		// clears the timer and the flag.
		if (_isRotating && !rotateSound)
		{
			rotateTime += Time.deltaTime;
			
			if (rotateTime >= .5f)
			{
				SoundsManager.Instance.PlaySound(SoundsManager.sounds.marchatras);
				rotateSound = true;
			}
		}

		// Boost becomes available again boostRate seconds after the last boost.
		boostTime += Time.deltaTime;
		boostButton.interactable = boostTime >= boostRate;
	}

    public void FixedUpdate()
    {
	    if (!LevelController.Instance.playing)
	    {
		    MovSpeed = 0;
		    return;
	    }

	    if (MovSpeed == 0)
            return;

        // At MovSpeed 10 and a 0.02 s fixed step, the car advances 0.2 units along its forward
        // axis.
        _rigidbody.MovePosition(transform.position + (transform.forward * MovSpeed) * Time.fixedDeltaTime);
    }

    public void LateUpdate()
    {
	    // The car turns only while it moves and a turn is held.
	    if (MovSpeed == 0 || !_isRotating)
            return;

	    if (MovSpeed > 0)
	    {
		    if (_isRotatingRight)
			    desiredRot += rotSpeed * Time.deltaTime;
		    else
			    desiredRot -= rotSpeed * Time.deltaTime;
	    }
	    else
	    {
		    // Reversing flips the steering sense, so a right turn while backing up lowers the
		    // target yaw.
		    if (_isRotatingRight)
			    desiredRot -= rotSpeed * Time.deltaTime;
		    else
			    desiredRot += rotSpeed * Time.deltaTime;
	    }

        // Only yaw is replaced, so pitch and roll keep their physics values; at damping 10 and 60
        // fps each frame closes about a sixth of the gap.
        var rotation = Quaternion.Euler(transform.eulerAngles.x, desiredRot, transform.eulerAngles.z);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * damping);
    }

    public void Throttle(bool pressed)
    {
	    if (!LevelController.Instance.playing)
		    return;
	    
	    // The same input accelerates in forward mode and brakes or reverses in brake mode.
	    if (!brake)
	    {
		    _isBraking = false;
		    _isThrottlePressed = pressed;
	    }
	    else
	    {
		    _isBraking = true;
		    _isBrakePressed = pressed;
	    }
    }

    public void Brake(bool pressed)
    {
	    // Unlike Throttle, this does not check playing and always switches to brake mode.
	    _isBraking = true;
	    _isBrakePressed = pressed;
    }

    public void Rotate(bool right)
    {
	    if (!LevelController.Instance.playing)
		    return;

	    DOTween.To(() => { return _rotSpeed; }, x => _rotSpeed = x, MaxRotSpeed, 2f);
        _isRotating = true;
        _isRotatingRight = right;
        // Starting from the current yaw keeps the turn from jumping.
        desiredRot = transform.eulerAngles.y;
	    foreach (var wheel in Wheels)
		    wheel.transform.DOLocalRotate(right ? new Vector3(0, 35, 0) : new Vector3(0, -35, 0), 1f);
    }

    public void StopRotate()
    {
	    DOTween.To(() => { return _rotSpeed; }, x => _rotSpeed = x, 0, 2f);
        _isRotating = false;
        rotateTime = 0f;

		// StopMarcha is called only if the turning sound was started.
		if(rotateSound)
			SoundsManager.Instance.StopMarcha();

	    rotateSound = false;
		
	    foreach (var wheel in Wheels)
		    wheel.transform.DOLocalRotate(Vector3.zero, 1f);
    }

    public void Boost()
    {
	    if (!LevelController.Instance.playing)
		    return;
	    
	    // While boosting, the speed cap rises, camera switching is refused and tipping over does
	    // not schedule a reset.
	    boosting = true;
	    boostTime = 0;

	    // Speed rises to boostSpeed over half of boostLast, then, if still boosting, eases to
	    // MaxSpeed over the other half; with boostLast 4 that is 2 s each way.
	    DOTween.To(() => MovSpeed, x => MovSpeed = x, boostSpeed, boostLast / 2).OnComplete(
		    () =>
		    {
			    if (boosting)
				    DOTween.To(() => MovSpeed, x => MovSpeed = x, MaxSpeed, boostLast / 2);
		    });

	    // Cameras other than index 2 pull back 2.5 units in z and then return; the return reads
	    // cameraIndex when the first half completes.
	    if (cameraIndex != 2)
	    {
		    Cameras[cameraIndex].transform.DOLocalMoveZ(
			    Cameras[cameraIndex].transform.localPosition.z - 2.5f, 
			    boostLast / 2).OnComplete(() =>
			    {
				    Cameras[cameraIndex].transform.DOLocalMoveZ(
					    Cameras[cameraIndex].transform.localPosition.z + 2.5f, 
					    boostLast / 2);
			    });
	    }

	    DOVirtual.DelayedCall(boostLast, () => boosting = false);
	    
	    // Turning the object off and on again restarts the boost particles.
	    boostParticle.SetActive(false);
	    boostParticle.SetActive(true);
	    DOVirtual.DelayedCall(boostLast, () => boostParticle.SetActive(false));
	    
	    SoundsManager.Instance.PlaySound(SoundsManager.sounds.boost);
    }

    void OnTriggerEnter(Collider other)
    {
	    if (other.tag.Equals("Boost"))
	    {
		    Boost();
	    }

	    if (other.tag.Equals("Lose"))
	    {
		    Lose();
	    }

	    if (other.tag.Equals("Goal"))
	    {
		    // Lose(true) resets the car without costing an attempt, then play stops and the win is
		    // shown.
		    Lose(true);
		    LevelController.Instance.playing = false;
		    LevelController.Instance.Win();
	    }

	    if (other.tag.Equals("Holder"))
	    {
		    _rigidbody.velocity = new Vector3(0, _rigidbody.velocity.y, 0);
		    _rigidbody.angularVelocity = Vector3.zero;
		    // boosting is cleared before CompleteAll, so the completed boost tween's callback does
		    // not start the ease back to MaxSpeed.
		    boosting = false;
		    DOTween.CompleteAll(true);
            // Halving runs after CompleteAll, so if the ramp to boostSpeed was running, speed
            // jumps to 32 and ends at 16.
            MovSpeed /= 2;
	    }
	    
	    if (other.tag.Equals("Holder0"))
	    {
		    DOTween.CompleteAll();
		    Cameras[0].transform.DOLocalMove(startPosCamera, 1f);
		    // Halves x velocity, cuts z velocity to a third, halves the spin and tweens camera 0
		    // back to its stored position.
		    _rigidbody.velocity = new Vector3(_rigidbody.velocity.x / 2f, _rigidbody.velocity.y, _rigidbody.velocity.z / 3f);
		    _rigidbody.angularVelocity /= 2;
		    boosting = false;
	    }
	    
    }

    public void Lose(bool win = false)
    {
	    transform.position = startPos;
	    transform.rotation = startRot;
	    _isThrottlePressed = false;
	    _isBrakePressed = false;
	    _isRotating = false;
		boosting = false;

        // KillAll stops every DOTween tween in the game, including pending delayed calls such as
        // the end of a boost.
        DOTween.KillAll(true);
	    Cameras[0].transform.DOLocalMove(startPosCamera, 1f);
	    foreach (var wheel in Wheels)
		    wheel.transform.DOLocalRotate(Vector3.zero, 0);
	    
	    _rigidbody.velocity = Vector3.zero;
	    _rigidbody.angularVelocity = Vector3.zero;
	    MovSpeed = 0;
	    
        // Only a real loss costs an attempt; the Goal trigger passes true.
        if (!win)
            LevelController.Instance.Lose();
    }

    // The form that Invoke calls: Invoke by name calls only methods without parameters.
    void Lose()
    {
	    Lose(false);
    }
}
