/*
 * Gives a wheeled EVP vehicle plane-like flight once its wings are deployed, for the player and
 * for AIController-driven vehicles. Update wraps the player around a 2000-unit square world and
 * places minimap markers. It also samples forward speed and altitude drop, drives the wind audio
 * and recomputes EngineTarget. FixedUpdate reads that speed: at 10 or more, with wings out, it
 * applies rotation and lift, plus damping and thrust while no wheel touches the ground. Roll and
 * pitch are read through GetFixedDegrees, which maps angles into -180..180.
 */
using UnityEngine;
using EVP;

public class FlightHandler : MonoBehaviour
{
	/// <summary>
	/// Thrust is applied as acceleration along forward, scaled by EngineTarget and the step time.
	/// </summary>
	public float PlaneForce = 4500f;
	public AudioSource WindSource;

	public AudioSource NitroLoop;

	/// <summary>
	/// UpLiftValue runs 0 to 1 with speed. FallingSpeed is this frame's altitude drop and is never
	/// negative. DampenAmount multiplies velocity every airborne physics step, so 0.96 removes 4%
	/// per step.
	/// </summary>
	public float UpLiftValue = 0f;
	public float EngineTarget = 0f;
	public float FallingSpeed = 0f;
	public Vector3 PlaneRollValue = Vector3.zero;
	public float DampenAmount = 0.96f;
	public float EnginePercent = 0f;
	public float PlaneSpeed = 0f;

	/// <summary>
	/// Multiplies the lift force; at 5, full lift pushes up with five times the body's weight.
	/// </summary>
	public float AntiGravAdjustment = 5f;
	public float FixedAltitude = 0f;
	public float PrevFixedAltitude = 0f;

	public bool DoFullRotations = true;

	public Rigidbody SelfRigidbody { get; set; }
	public VehicleController CurrentVehicleController { get; set; }
	public VehicleDamage SelfVehicleDamage { get; set; }
	public WaterCollisionHandler SelfWaterCollisionHandler { get; set; }
	public VehicleAudio SelfVehicleAudio { get; set; }
	public AIController SelfAIController { get; set; }
	public bool IsAIControlled { get; set; }
	public bool IsFlying { get; set; }

	public WingStateHandler WingHandler;

	public float PlayerRollInput = 0f, PlayerPitchInput = 0f;
	public Vector2 PlayerInput = Vector2.zero;

	public Vector3 PitchAdjustment = Vector3.zero;

	public Vector3 OutputAngularVelocity = Vector3.zero;
	
	private void Awake()
	{
		SelfAIController = GetComponent<AIController>();
		CurrentVehicleController = GetComponent<VehicleController>();
		SelfVehicleDamage = GetComponent<VehicleDamage>();
		SelfWaterCollisionHandler = GetComponent<WaterCollisionHandler>();
		SelfVehicleAudio = GetComponent<VehicleAudio>();

		// AI control is decided only by the presence of an AIController; input then comes from its
		// Wanted values instead of InputManager.
		IsAIControlled = SelfAIController != null;

		SelfRigidbody = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		ResetVehicle();
	}

	/// <summary>
	/// Zeroes motion and keeps only yaw. For example, euler y 270 becomes -90, which is the same
	/// heading.
	/// </summary>
	public void FlipVehicle()
	{
		SelfRigidbody.velocity = Vector3.zero;
		SelfRigidbody.angularVelocity = Vector3.zero;
		float NewRotation = GetFixedDegrees(transform.rotation.eulerAngles.y);
		transform.rotation = Quaternion.Euler(new Vector3(0f, NewRotation, 0f));
	}

	/// <summary>
	/// The wind source is started at volume 0 so that Update only has to set its volume.
	/// WingHandler and VehicleDamage must already be assigned.
	/// </summary>
	public void ResetVehicle()
	{
		UpLiftValue = 0f;
		EngineTarget = 0f;
		FallingSpeed = 0f;
		PlaneRollValue = Vector3.zero;

		if(WindSource != null && WindSource.isActiveAndEnabled)
		{
			WindSource.Play();
			WindSource.volume = 0f;
		}

		SelfRigidbody.velocity = Vector3.zero;
		SelfRigidbody.angularVelocity = Vector3.zero;

		WingHandler.SetWingState(false);
		WingHandler.SetJetEngineState(false);

		if(IsAIControlled)
		{
			SelfAIController.ResetVehicle();
		}

		SelfVehicleDamage.Repair();
	}

	void Update()
	{
		if(!IsAIControlled)
		{
			Vector3 SelfPosition = transform.position;
			
			// Crossing ±1000 on x or z shifts the world by 2000 the other way; x 1003 gives an
			// adjustment of -2000. At exactly ±1000 the outer test passes but no inner one does,
			// so that axis gets no shift.
			if(SelfPosition.x >= 1000f || SelfPosition.x <= -1000f || SelfPosition.z >= 1000f || SelfPosition.z <= -1000f)
			{
				Vector3 TeleportAdjustmentPosition = Vector3.zero;

				if(SelfPosition.x > 1000f)
				{
					TeleportAdjustmentPosition.x -= 2000f;
				}
				else if(SelfPosition.x < -1000f)
				{
					TeleportAdjustmentPosition.x += 2000f;
				}
				
				if(SelfPosition.z > 1000f)
				{
					TeleportAdjustmentPosition.z -= 2000f;
				}
				else if(SelfPosition.z < -1000f)
				{
					TeleportAdjustmentPosition.z += 2000f;
				}
				
				LevelManager.Instance.SeamlessTeleport(TeleportAdjustmentPosition);
			}
		}

		if(!IsAIControlled)
		{
			// The player's marker sits 20 units ahead of the vehicle.
			MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.SelfMarker, LevelManager.Instance.PlayerMarkerID, transform.position + (transform.forward * 20f));
		}
		else
		{
			// The suspect marker ID comes from level data. The sprite is Suspect2 at or above the
			// player's altitude and Suspect1 below it.
			int markerID = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].SuspectVehicles[SelfAIController.LevelDataSuspectID].CurrentMinimapID;
			MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.Suspect, markerID, transform.position);
			float PlayerAltitude = LevelManager.Instance.PlayerFlightHandler.transform.position.y;

			if(transform.position.y >= PlayerAltitude)
			{
				MinimapManager.Instance.SetMarkerSprite(MinimapManager.MarkerType.Suspect, markerID, MinimapManager.MarkerSprites.Suspect2);
			}
			else
			{
				MinimapManager.Instance.SetMarkerSprite(MinimapManager.MarkerType.Suspect, markerID, MinimapManager.MarkerSprites.Suspect1);
			}
		}

		CalculateSpeed();
		CalculateAltitude();

		if(WindSource != null)
		{
			if(IsFlying)
			{
				SelfVehicleAudio.enabled = false;

				// Speed 30 with a 10-unit drop gives (0.5 + 0.05) / 2 = 0.275, and the volume
				// never exceeds 0.5. Engine audio is off while flying, and IsFlying comes from the
				// last FixedUpdate.
				WindSource.volume = Mathf.Clamp01((PlaneSpeed / 60f) + Mathf.Clamp(FallingSpeed / 200f, 0f, 0.2f)) / 2f;
				WindSource.pitch = Random.Range(0.95f, 1.05f);
			}
			else
			{
				SelfVehicleAudio.enabled = true;
				WindSource.volume = 0f;
			}
		}

		// EngineTarget is only recomputed while wings are deployed; otherwise it keeps its last
		// value.
		if(CurrentVehicleController == null || !WingHandler.IsWingsDeployed)
		{
			return;
		}
		
		UpdateEngineTarget();
	}

	private void FixedUpdate()
	{
		// Reset every step, IsFlying becomes true only when no wheel is grounded.
		IsFlying = false;

		if(CurrentVehicleController == null || !WingHandler.IsWingsDeployed)
		{
			return;
		}

		if(PlaneSpeed >= 10f)
		{
			// From speed 21 up (21/60 = 0.35), rotation and lift run even on the ground; between
			// 10 and 21 they run only while airborne.
			if((PlaneSpeed / 60f) >= 0.35f || CurrentVehicleController.groundedWheels <= 0)
			{
				DoRotations();
				CalculateUpLift();

				if(CurrentVehicleController.groundedWheels <= 0)
				{
					IsFlying = true;
					DampenPlane();
					SelfRigidbody.AddForce(SelfRigidbody.transform.forward * PlaneForce * EngineTarget * Time.deltaTime, ForceMode.Acceleration);
				}
			}
		}
	}

	private void DoRotations()
	{
		OutputAngularVelocity = Vector3.zero;

		// EnginePercent^4 is clamped to 0.2..0.45 and scaled by step length against 0.033. For
		// example, 0.8 gives 0.4096, times 0.02/0.033, which is about 0.25.
		float PlayerAdjustment = Mathf.Clamp(Mathf.Pow(EnginePercent, 4f), 0.2f, 0.45f) * (Time.deltaTime / 0.033f);

		float YawDegrees, RollMaxDegrees, PitchMaxDegrees;
		Vector3 RollTarget = Vector3.zero;

		if(IsAIControlled)
		{
			PlayerInput.x = Mathf.Clamp(SelfAIController.WantedHorizontal, -1f, 1f);
			// AI pitch-down is limited to minus EnginePercent, clamped to 0.25..1.
			PlayerInput.y = Mathf.Clamp(SelfAIController.WantedVertical, -1f * Mathf.Clamp(EnginePercent, 0.25f, 1f), 1f);
			YawDegrees = DoFullRotations ? 10f * PlayerAdjustment : 7f * PlayerAdjustment;
			RollMaxDegrees = DoFullRotations ? 0.02f * PlayerAdjustment : 0.1f * PlayerAdjustment;
			PitchMaxDegrees = 7f * PlayerAdjustment;
		}
		else
		{
			switch (GameManager.Instance.SelectedControlMethod)
			{
				case GameManager.ControlMethods.Joystick :
				// Joystick handling also serves any other control method.
				default :
					PlayerInput.x = Mathf.Clamp(InputManager.Instance.GetAxis("Horizontal"), -1f, 1f);
					PlayerInput.y = Mathf.Clamp(InputManager.Instance.GetAxis("Vertical"), -1f, 1f);
					YawDegrees = DoFullRotations ? 3f * PlayerAdjustment : 0.5f * PlayerAdjustment;
					RollMaxDegrees = DoFullRotations ? 0.02f * PlayerAdjustment : 0.1f * PlayerAdjustment;
					PitchMaxDegrees = 7f * PlayerAdjustment;
					break;
				case GameManager.ControlMethods.Tilt :
					// Tilt doubles the roll axis and quadruples the pitch axis before clamping, so
					// a quarter pitch deflection already saturates.
					PlayerInput.x = Mathf.Clamp(InputManager.Instance.GetAxis("Horizontal") * 2f, -1f, 1f);
					PlayerInput.y = Mathf.Clamp(InputManager.Instance.GetAxis("Vertical") * 4f, -1f, 1f);
					YawDegrees = DoFullRotations ? 3f * PlayerAdjustment : 0.5f * PlayerAdjustment;
					RollMaxDegrees = DoFullRotations ? 0.02f * PlayerAdjustment : 0.01f * PlayerAdjustment;
					PitchMaxDegrees = 7f * PlayerAdjustment;
					break;
			}
		}

		PlayerRollInput = PlayerInput.x;
		PlayerPitchInput = PlayerInput.y;
				
		float PitchDegrees = GetPitchDegrees();
		float PitchMaxAngle = DoFullRotations ? 360f : 120f;
		float RollDegrees = GetRollDegrees();
		float RollMaxAngle = DoFullRotations ? 360f : 30f;
		// Inverted means rolled past ±90 degrees; this flips which pitch direction counts as the
		// steeper move below.
		bool IsInverted = RollDegrees < -90f || RollDegrees > 90f;
		float PlaneScale = PlaneSpeed / 60f;
		
		bool IsRollingRight = PlayerInput.x > 0f;
		bool IsRollingLeft = PlayerInput.x < 0f;
		
		bool IsPitchingUp = PlayerInput.y > 0.05f;
		bool IsPitchingDown = PlayerInput.y < -0.05f;

		// The current roll as a 0..1 fraction of RollMaxAngle on the side of the input; roll on
		// the opposite side gives 0.
		float RollPercent = GetRollPercent(SelfRigidbody.transform.localRotation.eulerAngles.z, IsRollingRight ? 2 : 1);
		if(IsRollingLeft || IsRollingRight)
		{
			// In limited mode, the torque scales with the gap between stick and current bank.
			// Rolling right with input 0.5 at RollPercent 0.2 scales by 0.3, and at RollPercent
			// 0.7 by -0.2, pushing back toward the stick's bank.
			RollTarget = SelfRigidbody.transform.forward * ((IsRollingLeft && !DoFullRotations) ? RollMaxAngle : -RollMaxAngle) * RollMaxDegrees;
			if(DoFullRotations)
			{
				RollTarget *= PlayerInput.x;
			}
			else if(IsRollingRight)
			{
				if(IsInverted)
				{
					RollTarget *= PlayerInput.x;
				}
				else
				{
					RollTarget *= RollPercent >= PlayerInput.x ? -(RollPercent - PlayerInput.x) : PlayerInput.x - RollPercent;
				}
			}
			else if(IsRollingLeft)
			{
				if(IsInverted)
				{
					RollTarget *= PlayerInput.x;
				}
				else
				{
					RollTarget *= RollPercent >= PlayerInput.x ? -(RollPercent - Mathf.Abs(PlayerInput.x)) : Mathf.Abs(PlayerInput.x) - RollPercent;
				}
			}
		}

		// Both pitch-sign branches cover every angle, so this reduces to IsPitchingDown when
		// inverted and IsPitchingUp otherwise. That case gets 1.2 times the pitch torque.
		bool IsPerformingDumbMove = IsInverted ? (PitchDegrees >= 0f && IsPitchingDown) || (PitchDegrees < 0f && IsPitchingDown) : (PitchDegrees >= 0f && IsPitchingUp) || (PitchDegrees < 0f && IsPitchingUp);

		PitchAdjustment = SelfRigidbody.transform.right * PitchMaxDegrees * PlayerInput.y;
		PitchAdjustment *= IsPerformingDumbMove ? 1.2f : 1f;

		if(!IsAIControlled)
		{
			// Player pitch grows with speed over 60; AI pitch does not.
			PitchAdjustment *= PlaneScale;
		}

		OutputAngularVelocity += PitchAdjustment;

		// With no roll input, a levelling torque opposes the bank. In limited mode a 15-degree
		// roll at PlaneScale 0.5 and step 0.02 gives 0.025 × 0.25 × 20000 × 0.02 = 2.5 against the
		// roll.
		if((IsRollingLeft == false && IsRollingRight == false))
		{
			var RollRate = RollDegrees / RollMaxAngle / 20.0f;
			RollTarget = SelfRigidbody.transform.forward * (0.5f * PlaneScale * -RollRate * 20000.0f * Time.deltaTime);
		}
		// Adds a fraction 5 × dt of the forward axis; at dt 0.02 that is 0.1.
		RollTarget = Vector3.Lerp(RollTarget, RollTarget + SelfRigidbody.transform.forward, 5f * Time.deltaTime);

		// PlaneRollValue persists between steps, so roll torque eases in and out rather than
		// jumping.
		PlaneRollValue = Vector3.Lerp(PlaneRollValue, RollTarget, 5f * Time.deltaTime);

		// While airborne, banking yaws the vehicle in proportion to roll over RollMaxAngle.
		if(CurrentVehicleController.groundedWheels <= 0)
		{
			OutputAngularVelocity += Vector3.up * YawDegrees * -(RollDegrees / RollMaxAngle);
		}

		if(CurrentVehicleController.groundedWheels <= 0)
		{
			if(DoFullRotations)
			{
				OutputAngularVelocity += PlaneRollValue;
			}
			else
			{
				// In limited mode, roll torque is added only while the bank stays inside ±30 on
				// the input's side.
				OutputAngularVelocity = IsValidRoll(transform.localRotation.eulerAngles.z, IsRollingRight ? 2 : 1) ? OutputAngularVelocity + PlaneRollValue : OutputAngularVelocity;
			}
		}

		// Blends toward the target at 20 × dt per step, which is 0.4 of the way at dt 0.02.
		SelfRigidbody.angularVelocity = Vector3.Lerp(SelfRigidbody.angularVelocity, OutputAngularVelocity, 20f * Time.deltaTime);
	}
	
	/// <summary>
	/// Throttle 0 gives 0.5, positive input gives 0.5 to 0.7, and negative input gives 0 to 0.2 (-1
	/// gives 0.2, -0.5 gives 0.1). Jet engines add 0.2.
	/// </summary>
	private void UpdateEngineTarget()
	{
		float AccelAxis = IsAIControlled ? Mathf.Clamp(SelfAIController.WantedThrottle, -1f, 1f) : InputManager.Instance.GetAxis("Acceleration");

		if(Mathf.Approximately(AccelAxis, 0f))
		{
			EngineTarget = 0.5f;
		}
		else if(AccelAxis < 0f)
		{
			EngineTarget = 0.2f * Mathf.Abs(AccelAxis);
		}
		else if(AccelAxis > 0f)
		{
			EngineTarget = 0.5f + (0.2f * Mathf.Abs(AccelAxis));
		}

		if(WingHandler.IsJetEngineEnabled)
		{
			EngineTarget += 0.2f;
		}

		float TransitionStretch = 0f;
		
		float RollDegrees = GetRollDegrees();
		float PitchDegrees = GetPitchDegrees();
		float RollMaxAngle = 180f;
		bool IsInverted = RollDegrees < -90f || RollDegrees > 90f;

		if(!IsAIControlled)
		{
			// Below -20 degrees of pitch, the target drops by up to 0.4 at 180. Above 20, it rises
			// by up to 0.2 at 45 and up to 0.4 from 60; pitch 30 adds 0.4 × 0.2 = 0.08.
			if(PitchDegrees < -20f)
			{
				TransitionStretch = Mathf.Lerp(0f, -0.4f, Mathf.InverseLerp(20f, RollMaxAngle, Mathf.Abs(PitchDegrees)));
			}
			else if(PitchDegrees > 20f)
			{
				if(PitchDegrees <= 45f)
				{
					TransitionStretch = Mathf.Lerp(0f, 0.2f, Mathf.InverseLerp(20f, 45f, PitchDegrees));
				}
				else
				{
					TransitionStretch = Mathf.Lerp(0.2f, 0.4f, Mathf.InverseLerp(45f, 60f, PitchDegrees));
				}
			}
		}

		EngineTarget += TransitionStretch;
		// The final target is kept within ±2.5.
		EngineTarget = Mathf.Clamp(EngineTarget, -2.5f, 2.5f);
	}

	/// <summary>
	/// Lerps EnginePercent toward EngineTarget at 0.04 × throttle × dt. The slower form also
	/// multiplies by EnginePercent × (1 − EngineTarget).
	/// </summary>
	private float CalculateEnginePercent(float ThrottleAcceleration, bool IsSlower = false)
	{
		if(IsSlower)
		{
			return Mathf.Lerp(EnginePercent, EngineTarget, 0.04f * (ThrottleAcceleration * (EnginePercent - (EnginePercent * EngineTarget))) * Time.deltaTime);
		}
		return Mathf.Lerp(EnginePercent, EngineTarget, 0.04f * ThrottleAcceleration * Time.deltaTime);
	}
	
	/// <summary>
	/// Runs every airborne physics step, so the damping compounds: 0.96 to the fiftieth power
	/// leaves about 13% of velocity.
	/// </summary>
	private void DampenPlane()
	{
		SelfRigidbody.angularVelocity *= 0.99f;
		SelfRigidbody.velocity *= DampenAmount;
	}

	private void CalculateSpeed()
	{
		// Only the forward component of velocity counts, so the speed is negative when reversing
		// and ignores sideways slip.
		Vector3 relVel = SelfRigidbody.transform.InverseTransformDirection(SelfRigidbody.velocity);
		PlaneSpeed = relVel.z;
	}

	private void CalculateAltitude()
	{
		// Measured per Update frame, so the same descent rate gives larger values at lower frame
		// rates; rising gives 0.
		PrevFixedAltitude = FixedAltitude;
		FixedAltitude = SelfRigidbody.transform.position.y;
		
		FallingSpeed = PrevFixedAltitude - FixedAltitude;
		if(FallingSpeed < 0f)
		{
			FallingSpeed = 0f;
		}
	}

	private void CalculateUpLift()
	{
		// Reaches 1 at speed 18, which is 0.3 × 60. The cap at |g × mass| only bites when that
		// product is below 1.
		UpLiftValue = Mathf.InverseLerp(0f, 0.3f, PlaneSpeed / 60f);
		if(UpLiftValue > Mathf.Abs(Physics.gravity.y * SelfRigidbody.mass))
		{
			UpLiftValue = Mathf.Abs(Physics.gravity.y * SelfRigidbody.mass);
		}

		// With mass 1000, gravity 9.81 and speed 12, the force is 0.667 × 9810 × 5, about 32700
		// upward.
		Vector3 UpLiftForce = (Vector3.up * UpLiftValue * Mathf.Abs(Physics.gravity.y * SelfRigidbody.mass)) * AntiGravAdjustment;

		SelfRigidbody.AddForce(UpLiftForce, ForceMode.Force);
	}

	public float GetRollDegrees()
	{
		return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
	}

	public float GetPitchDegrees()
	{
		return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
	}
	
	/// <summary>
	/// For example, 350 becomes -10, -190 becomes 170, and 360 becomes 0.
	/// </summary>
	public float GetFixedDegrees(float Angle)
	{
		while(Angle < 0f)
		{
			Angle += 360f;
		}
		while(Angle > 360f)
		{
			Angle -= 360f;
		}
		if(Angle > 180f)
		{
			Angle -= 360f;
		}
		
		return Angle;
	}

	public float GetRollPercent(float ZRotation, int Direction)
	{
		// Direction 1 divides by +RollMaxAngle and any other value by the negative. In limited
		// mode, roll 15 gives 0.5 for Direction 1 and 0 otherwise.
		return Mathf.Clamp(Direction == 1 ? GetFixedDegrees(ZRotation) / (DoFullRotations ? 360f : 30f) : GetFixedDegrees(ZRotation) / -(DoFullRotations ? 360f : 30f), 0f, 1f);
	}
	
	public bool IsValidRoll(float ZRotation, int Direction)
	{
		// In full-rotation mode this is always true, since normalized angles never reach ±360.
		return Direction == 1 ? GetFixedDegrees(ZRotation) < (DoFullRotations ? 360f : 30f) : GetFixedDegrees(ZRotation) > -(DoFullRotations ? 360f : 30f);
	}
}
