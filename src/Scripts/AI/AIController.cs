/*
 * Drives one AI suspect vehicle on every frame and writes throttle, steering, brake and handbrake
 * inputs into its vehicle controller. Each Update reads the suspect's health from the shared
 * suspect bar and may switch on smoke, fire or the destroyed state. It then casts one of eight
 * avoidance rays, rotating through them frame by frame, and takes its flying state from the down
 * ray and the wing state. On the ground it follows a NavMesh path to random points, reverses when
 * boxed in, and moves back to a NavMesh edge when it stays off road out of view. It can also speed
 * up, start the jet engine and deploy wings to take off. In the air it steers toward random points
 * 50 to 100 units high, using pitch and yaw errors limited by the ray hits.
 */
using EVP;
using UnityEngine;

public class AIController : MonoBehaviour
{
    // Public Read-Only
    public float                WantedThrottle;
    public float                WantedHorizontal;
    public float                WantedVertical;
    public float                WantedBrake;
    public bool                 WantToFly                   = false;

    /// <summary>
    /// Chooses between the ground branch and the air branch in Update. While it is true, the
    /// road-aware ShouldAvoid multiplies its avoid distance by 50. Only OnIsFlying, OnStopFlying
    /// and ResetVehicle change it.
    /// </summary>
    public bool                 IsFlying                    = false;
    /// <summary>
    /// Set when the vehicle is boxed in ahead. Cleared once ReverseCountdown reaches zero or the
    /// backward ray reports an obstacle.
    /// </summary>
    public bool                 IsReversing                 = false;
    /// <summary>
    /// SetDestination is called on this every active frame, so it must be assigned before the level
    /// runs.
    /// </summary>
    public GPSHandler           LinkedGPSHandler                    { get; set; }
    public Vector3              PlayerDirection;

    /// <summary>
    /// Layer mask shared by all eight avoidance rays. Trigger colliders are ignored by every cast.
    /// </summary>
    public LayerMask            AvoidLayers;
    /// <summary>
    /// Result of the last raycast in each direction, up to 5000 units long. Each direction is
    /// recast only once every eight frames, so a value can be up to seven frames old.
    /// </summary>
    public bool                 HitForward, HitForwardLeft, HitForwardRight, HitRight, HitLeft, HitDown, HitUp, HitBackward;
    /// <summary>
    /// True when the matching ray hit something within its avoid distance. Most side rays, and the
    /// forward ray on the ground, may ignore road surfaces for a while.
    /// </summary>
    public bool                 AvoidForward, AvoidForwardLeft, AvoidForwardRight, AvoidRight, AvoidLeft, AvoidDown, AvoidUp, AvoidBackward;

    /// <summary>
    /// World-unit thresholds compared with RaycastHit.distance. The side rays always use the
    /// road-aware check, so while flying their limit becomes 50000. That is beyond the 5000-unit
    /// ray, so any side hit counts as something to avoid.
    /// </summary>
    public float                AvoidForwardDistance        = 2000.0f;
    public float                AvoidForwardLeftDistance    = 1000.0f;
    public float                AvoidForwardRightDistance   = 1000.0f;
    public float                AvoidRightDistance          = 1000.0f;
    public float                AvoidLeftDistance           = 1000.0f;
    public float                AvoidDownDistance           = 1000.0f;
    public float                AvoidUpDistance             = 1000.0f;
    public float                AvoidBackwardDistance       = 2000.0f;

    /// <summary>
    /// Per-ray road tolerance timers. Each check that keeps a road in range adds 8 × deltaTime. At
    /// 60 fps a ray is checked about 7.5 times a second, adding about 0.133 each time, so a road is
    /// ignored for roughly three seconds.
    /// </summary>
    public float                TimeAvoidHitRoadForward;
    public float                TimeAvoidHitRoadForwardLeft;
    public float                TimeAvoidHitRoadForwardRight;
    public float                TimeAvoidHitRoadRight;
    public float                TimeAvoidHitRoadLeft;
    public float                TimeAvoidHitRoadBackward;
    /// <summary>
    /// Seconds left in a reverse manoeuvre. It is reset to 1.5 while the vehicle is still blocked
    /// and counts down otherwise.
    /// </summary>
    public float                ReverseCountdown            = 1.0f;

    /// <summary>
    /// Used only for path planning and desired velocity. Awake stops it from moving the transform,
    /// and Update feeds it the vehicle's position instead.
    /// </summary>
    public NavMeshAgent         NavAgent;

    /// <summary>
    /// These latch when a health threshold is crossed, so each particle system is started only
    /// once. ResetVehicle clears them.
    /// </summary>
    public bool                 SmokeActive                 { get; set; }
    public bool                 FireActive                  { get; set; }
    public bool                 IsDestroyed                 { get; set; }

    /// <summary>
    /// Index into SuspectBarManager.ActiveVehicles. Messages show it plus one, so index 0 appears
    /// as "Suspect #1".
    /// </summary>
    public int                  LevelDataSuspectID          { get; set; }

    // Private
    private EVP.VehicleController   SelfAIVehicleController;
    private EVP.VehicleDamage       SelfVehicleDamage;
    private FlightHandler           SelfFlightHandler;

    public ParticleSystem           SmokeParticles;
    public ParticleSystem           FireParticles;

    /// <summary>
    /// Taken from the "Road" tag on whatever the down ray hit. ShouldAvoid instead checks the layer
    /// named "Road".
    /// </summary>
    public bool                 IsCarOnRoad                 = false;
    /// <summary>
    /// True when speed is above 3 or while flying. Together with IsCarOnRoad it drives the off-road
    /// timer.
    /// </summary>
    public bool                 IsCarMoving                 = false;

    /// <summary>
    /// Current ground target. Zero means none, and Update then picks a new one.
    /// </summary>
    public Vector3              StoredWantedDestination     = Vector3.zero;
    /// <summary>
    /// Current air target. Update replaces it when it is zero or within 200 units.
    /// </summary>
    private Vector3             WantedDestination           = Vector3.zero;
    /// <summary>
    /// Grows once wings are out during takeoff. Update turns it into vertical input of -0.25 per
    /// second, reaching the -1 limit after four seconds.
    /// </summary>
    private float               TimeSinceFlightAttempt      = 0.0f;
    /// <summary>
    /// Time spent at takeoff speed while takeoff is allowed. Two seconds are needed before the
    /// wings deploy. Any abort condition resets it to zero.
    /// </summary>
    private float               TimeAtFlightSpeed           = 0.0f;

    /// <summary>
    /// Kept between frames, so each direction's last hit stays readable while other directions take
    /// their turn.
    /// </summary>
    private RaycastHit          ForwardRay, ForwardLeftRay, ForwardRightRay, RightRay, LeftRay, DownRay, UpRay, BackwardRay;
    /// <summary>
    /// Latched true in Update once level time reaches RandomTimeWaitingForTakeOff.
    /// </summary>
    public bool                 CanTakeOff                  = false;
    /// <summary>
    /// Level time, in seconds, before takeoff is allowed. ResetVehicle draws it from 20 to 60.
    /// Until then it is 0, so CanTakeOff turns true on the first level frame.
    /// </summary>
    private float               RandomTimeWaitingForTakeOff = 0.0f;

    // Private Read-Only
    float                       TotalTimeOffRoad            = 0.0f;

    /// <summary>
    /// Turning off updatePosition and updateRotation lets the physics vehicle own the transform.
    /// The agent only supplies paths, and Update pushes the vehicle's position back into it.
    /// </summary>
    private void Awake()
    {
        SelfAIVehicleController = GetComponent<EVP.VehicleController>();
        SelfVehicleDamage = GetComponent<EVP.VehicleDamage>();
        SelfFlightHandler = GetComponent<FlightHandler>();

        NavAgent.updatePosition = false;
        NavAgent.updateRotation = false;
    }

    /// <summary>
    /// Returns a pooled suspect to a fresh state. It clears the ground target and path, the flight
    /// and damage latches, and most ray flags. It stops the particles, turns the brain back on,
    /// draws a new takeoff delay, and retracts wings and jet engine.
    /// </summary>
    public void ResetVehicle()
    {
        StoredWantedDestination = Vector3.zero;
        NavAgent.ResetPath();

        IsFlying            = false;
        IsReversing         = false;
        SmokeActive         = false;
        FireActive          = false;
        IsDestroyed         = false;
        HitForward          = false;
        HitForwardLeft      = false;
        HitForwardRight     = false;
        HitRight            = false;
        HitLeft             = false;
        HitUp               = false;
        HitDown             = false;
        AvoidForward        = false;
        AvoidForwardLeft    = false;
        AvoidForwardRight   = false;

        // Passing true also stops child particle systems.
        SmokeParticles.Stop(true);
        FireParticles.Stop(true);

        // Update only acts while the agent is active and enabled, so this is what resumes control
        // after a destroyed state.
        SetAIBrain(true);
        RandomTimeWaitingForTakeOff = Random.Range(20.0f, 60.0f);

        if (SelfFlightHandler.WingHandler.IsWingsDeployed)
        { SelfFlightHandler.WingHandler.SetWingState(false); }

        if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
        { SelfFlightHandler.WingHandler.SetJetEngineState(false); }
    }

    /// <summary>
    /// Enabling or disabling the NavMeshAgent is the on/off switch for all of Update.
    /// </summary>
    public void SetAIBrain(bool IsActive)
    {
        NavAgent.enabled = IsActive;
    }

    /// <summary>
    /// Plain check with no road tolerance and no flying scale. It is true only when the ray hit
    /// within AvoidDistance, so a hit at 800 with a limit of 1000 gives true, and one at 1200 gives
    /// false.
    /// </summary>
    public bool ShouldAvoid(bool HasRayHit, RaycastHit RayHit, float AvoidDistance)
    {
        if (HasRayHit)
        {
            if (RayHit.distance <= AvoidDistance)
            { return true; }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Road-aware check. Hits on the "Road" layer within range return false while RoadTimeAvoid
    /// grows. Once the timer reaches 3 they return true, and the timer is then held, not grown. A
    /// miss or an out-of-range hit resets the timer to zero.
    /// </summary>
    public bool ShouldAvoid(bool HasRayHit, RaycastHit RayHit, float AvoidDistance, ref float RoadTimeAvoid)
    {
        if (HasRayHit)
        {
            // Only the local copy of AvoidDistance is scaled, so the caller's field keeps its
            // value.
            if (IsFlying)
            { AvoidDistance *= 50.0f; }

            if (RayHit.distance <= AvoidDistance)
            {
                if (RayHit.collider.gameObject.layer != LayerMask.NameToLayer("Road") || RoadTimeAvoid >= 3.0f)
                {
                    return true;
                }
                else
                {
                    RoadTimeAvoid += Time.deltaTime * 8.0f;

                    return false;
                }
            }
            else
            {
                RoadTimeAvoid = 0.0f;

                return false;
            }
        }
        else
        {
            RoadTimeAvoid = 0.0f;

            return false;
        }
    }

    /// <summary>
    /// Draws random points until one is usable. Ground points take x and z in ±1000 and y 0. They
    /// are snapped to the nearest NavMesh position within 500 units using area mask 1, and the loop
    /// repeats until a sample succeeds. Air points take y from 50 to 100 and are accepted at once.
    /// </summary>
    private Vector3 CalculateNewWantedDestination(bool OnGround)
    {
        bool        FoundWantedDestinationPosition  = false;
        Vector3     WantedDestination               = Vector3.zero;

        while (FoundWantedDestinationPosition == false)
        {
            WantedDestination = new Vector3(Random.Range(-1000.0f, 1000.0f), (OnGround == true ? 0.0f : Random.Range(50.0f, 100.0f)), Random.Range(-1000.0f, 1000.0f));

            if (OnGround == true)
            {
                NavMeshHit  WantedDestinationHit;
                FoundWantedDestinationPosition      = NavMesh.SamplePosition(WantedDestination, out WantedDestinationHit, 500.0f, 1);

                if (FoundWantedDestinationPosition == true)
                {
                    WantedDestination = WantedDestinationHit.position;
                }
            }
            else
            {
                FoundWantedDestinationPosition = true;
            }
        }
        
        return WantedDestination;
    }

    /// <summary>
    /// Called from Update when the down ray and wing state first show flight. It announces the
    /// suspect using its one-based number.
    /// </summary>
    public void OnIsFlying()
    {
        IsFlying            = true;

        IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (LevelDataSuspectID + 1) + "[/b] is now flying!");
    }

    public void OnStopFlying()
    {
        IsFlying            = false;

        IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (LevelDataSuspectID + 1) + "[/b] is back on the ground!");
    }

    /// <summary>
    /// Runs only inside a level while the agent is enabled, so a destroyed or disabled suspect
    /// stops issuing new inputs.
    /// </summary>
    private void Update()
    {
        if (LevelManager.Instance.IsInLevel == true && NavAgent.isActiveAndEnabled == true)
        {
            // A one-way latch: nothing in Update sets it back to false.
            if (LevelManager.Instance.TimeInLevel >= RandomTimeWaitingForTakeOff)
            { CanTakeOff = true; }

            // The point used both as the ray origin and as the agent's position: the transform
            // position plus the rigidbody's centre-of-mass offset, raised by one unit.
            Vector3     TargetPosition      = transform.position + SelfAIVehicleController.cachedRigidbody.centerOfMass + Vector3.up * 1.0f;
            NavMeshHit  NavAgentMeshHit;

            bool        IsOnNavMesh         = NavMesh.SamplePosition(TargetPosition, out NavAgentMeshHit, 500.0f, 1);

            // Health is compared against fractions. Smoke starts at 0.5 or below, fire at 0.2 or
            // below, and destruction at 0 or below. A drop straight to 0.15 starts smoke and fire
            // on the same frame.
            if (SuspectBarManager.Instance.ActiveVehicles[LevelDataSuspectID].CachedHealth <= 0.5f && SmokeActive == false)
            {
                SmokeActive     = true;
                SmokeParticles.Play(true);
            }

            if (SuspectBarManager.Instance.ActiveVehicles[LevelDataSuspectID].CachedHealth <= 0.2f && FireActive == false)
            {
                FireActive      = true;
                FireParticles.Play(true);
            }

            if (SuspectBarManager.Instance.ActiveVehicles[LevelDataSuspectID].CachedHealth <= 0.0f && IsDestroyed == false)
            {
                // This frame still zeroes the Wanted* inputs and skips the driving logic, so zero
                // inputs reach the controller. After that, Update stops running its logic because
                // the agent is disabled.
                IsDestroyed     = true;
                SetAIBrain(false);

                if (SelfFlightHandler.WingHandler.IsWingsDeployed)
                { SelfFlightHandler.WingHandler.SetWingState(false); }

                if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
                { SelfFlightHandler.WingHandler.SetJetEngineState(false); }
            }

            Transform   SelfTransform       = transform;
            // Needed because updatePosition is off. Without it the agent would plan from a stale
            // position.
            NavAgent.nextPosition           = TargetPosition;
            // The third argument is true whenever this suspect or the player's flight handler is
            // flying.
            LinkedGPSHandler.SetDestination(TargetPosition, false, (IsFlying == true || LevelManager.Instance.PlayerFlightHandler.IsFlying == true), true);

            // The early returns in the ground branch leave Update before the controller is
            // written. In that case the controller keeps its inputs from the last frame that
            // reached the end.
            WantedThrottle          = 0.0f;
            WantedHorizontal        = 0.0f;
            WantedVertical          = 0.0f;
            WantedBrake             = 0.0f;

            NavMeshHit              Hit;
            // The nearest NavMesh boundary point. It is used for off-road steering and as the
            // place to move the vehicle after too long off road.
            bool                    HasFoundRoadEdge    = NavAgent.FindClosestEdge(out Hit);

            if (IsDestroyed == false)
            {
                // Round-robin over eight directions keeps the cost to one raycast per frame. Each
                // direction is refreshed every eighth frame.
                switch (Time.frameCount % 8)
                {
                    case 0: // Forward Ray
                        HitForward      = Physics.Raycast(TargetPosition, SelfTransform.forward, out ForwardRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        // On the ground the forward ray tolerates roads. In the air it uses the
                        // unscaled plain check, so forward avoidance in flight triggers only
                        // within 2000.
                        if (IsFlying == false)
                        { AvoidForward = ShouldAvoid(HitForward, ForwardRay, AvoidForwardDistance, ref TimeAvoidHitRoadForward); }
                        else
                        { AvoidForward = ShouldAvoid(HitForward, ForwardRay, AvoidForwardDistance); }
                        break;
                    case 1: // Forward Left Ray
                        HitForwardLeft      = Physics.Raycast(TargetPosition, SelfTransform.forward - SelfTransform.right, out ForwardLeftRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidForwardLeft    = ShouldAvoid(HitForwardLeft, ForwardLeftRay, AvoidForwardLeftDistance, ref TimeAvoidHitRoadForwardLeft);
                        break;
                    case 2: // Forward Right Ray
                        HitForwardRight     = Physics.Raycast(TargetPosition, SelfTransform.forward + SelfTransform.right, out ForwardRightRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidForwardRight   = ShouldAvoid(HitForwardRight, ForwardRightRay, AvoidForwardRightDistance, ref TimeAvoidHitRoadForwardRight);
                        break;
                    case 3: // Right Ray
                        HitRight            = Physics.Raycast(TargetPosition, SelfTransform.right, out RightRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidRight          = ShouldAvoid(HitRight, RightRay, AvoidRightDistance, ref TimeAvoidHitRoadRight);
                        break;
                    case 4: // Left Ray
                        HitLeft             = Physics.Raycast(TargetPosition, -SelfTransform.right, out LeftRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidLeft           = ShouldAvoid(HitLeft, LeftRay, AvoidLeftDistance, ref TimeAvoidHitRoadLeft);
                        break;
                    case 5: // Down Ray
                        HitDown             = Physics.Raycast(TargetPosition, -SelfTransform.up, out DownRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidDown           = ShouldAvoid(HitDown, DownRay, AvoidDownDistance);
                        break;
                    case 6: // Up Ray
                        HitUp               = Physics.Raycast(TargetPosition, SelfTransform.up, out UpRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidUp             = ShouldAvoid(HitUp, UpRay, AvoidUpDistance);
                        break;
                    case 7: // Backward Ray
                        HitBackward         = Physics.Raycast(TargetPosition, -SelfTransform.forward, out BackwardRay, 5000.0f, AvoidLayers, QueryTriggerInteraction.Ignore);
                        AvoidBackward       = ShouldAvoid(HitBackward, BackwardRay, AvoidBackwardDistance);
                        break;
                }

                // When the down ray hits, the vehicle counts as flying only with wings out and at
                // least 5 units of clearance. When the down ray hits nothing within 5000, the wing
                // state alone decides.
                if (HitDown == true)
                {
                    IsCarOnRoad = DownRay.collider.gameObject.CompareTag("Road");

                    if (DownRay.distance >= 5.0f && SelfFlightHandler.WingHandler.IsWingsDeployed == true)
                    {
                        if (IsFlying == false)
                        { OnIsFlying(); }
                    }
                    else
                    {
                        if (IsFlying == true)
                        { OnStopFlying(); }
                    }
                }
                else
                {
                    IsCarOnRoad = false;

                    if (SelfFlightHandler.WingHandler.IsWingsDeployed == true)
                    {
                        if (IsFlying == false)
                        { OnIsFlying(); }
                    }
                    else
                    {
                        if (IsFlying == true)
                        { OnStopFlying(); }
                    }
                }

                if (SelfAIVehicleController.speed > 3.0f || IsFlying == true)
                { IsCarMoving       = true; }
                else
                { IsCarMoving       = false; }

                if (IsFlying == false)
                {
                    float       Distance        = Vector3.Distance(TargetPosition, StoredWantedDestination);
                    // A new target is picked when the old one is within 25 units, unset, or only
                    // partly reachable. The method then returns so the agent can compute the new
                    // path first.
                    if (Distance <= 25.0f || StoredWantedDestination == Vector3.zero || NavAgent.pathStatus == NavMeshPathStatus.PathPartial)
                    {
                        StoredWantedDestination = CalculateNewWantedDestination(true);
                        NavAgent.SetDestination(StoredWantedDestination);

                        return;
                    }

                    // Waits without driving while the path is pending or invalid.
                    if (NavAgent.pathStatus != NavMeshPathStatus.PathComplete || NavAgent.hasPath == false)
                    {
                        return;
                    }

                    if (IsCarOnRoad == false || IsCarMoving == false)
                    {
                        TotalTimeOffRoad       += Time.deltaTime;

                        // The vehicle is moved only after 10 seconds and only when both it and the
                        // edge point are off screen. Being on screen means in front of the camera
                        // (z > 0) with x and y strictly inside 0 to 1.
                        if (TotalTimeOffRoad >= 10.0f && HasFoundRoadEdge == true)
                        {
                            Vector3         PositionViewport        = CameraManager.Instance.MainCamera.WorldToViewportPoint(TargetPosition);
                            Vector3         HitPositionViewport     = CameraManager.Instance.MainCamera.WorldToViewportPoint(Hit.position);

                            bool            IsOnScreen              = (PositionViewport.z > 0.0f && PositionViewport.x > 0.0f && PositionViewport.x < 1.0f && PositionViewport.y > 0.0f && PositionViewport.y < 1.0f);
                            bool            HitIsOnScreen           = (HitPositionViewport.z > 0.0f && HitPositionViewport.x > 0.0f && HitPositionViewport.x < 1.0f && HitPositionViewport.y > 0.0f && HitPositionViewport.y < 1.0f);

                            if (IsOnScreen == false && HitIsOnScreen == false)
                            {
                                // Placed 2 units above the edge point. Pitch and roll are dropped
                                // and yaw is kept, so the vehicle lands upright and still faces
                                // the same way.
                                transform.position              = Hit.position + Vector3.up * 2;
                                transform.rotation              = Quaternion.Euler(new Vector3(0.0f, transform.rotation.eulerAngles.y, 0.0f));
                                TotalTimeOffRoad                = 0.0f;

                                // Velocities are cleared so the vehicle does not carry its old
                                // motion into the new spot.
                                SelfFlightHandler.SelfRigidbody.velocity                = Vector3.zero;
                                SelfFlightHandler.SelfRigidbody.angularVelocity         = Vector3.zero;
                            }
                        }
                    }
                    else
                    {
                        TotalTimeOffRoad = 0.0f;
                    }

                    if (IsReversing == true)
                    {
                        // Takeoff is abandoned while reversing unless the plane was already fast
                        // and past the two-second mark. Wings and jet engine are retracted and
                        // both timers cleared.
                        if (SelfFlightHandler.PlaneSpeed < 5.0f || TimeAtFlightSpeed < 2.0f)
                        {
                            TimeAtFlightSpeed           = 0.0f;

                            if (SelfFlightHandler.WingHandler.IsWingsDeployed)
                            { SelfFlightHandler.WingHandler.SetWingState(false); }

                            if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
                            { SelfFlightHandler.WingHandler.SetJetEngineState(false); }

                            TimeSinceFlightAttempt      = 0.0f;
                            TimeAtFlightSpeed           = 0.0f;
                        }

                        // While still blocked ahead within 50 units, or hemmed in on two opposing
                        // sides or diagonals, the countdown restarts. Reversing therefore lasts at
                        // least 1.5 seconds after the last blocked check.
                        if ((HitForward && ForwardRay.distance <= 50.0f) || (AvoidRight == true && AvoidLeft == true) || (AvoidRight == true && AvoidForwardLeft == true) || (AvoidForwardRight == true && AvoidLeft == true) || (AvoidForwardRight == true && AvoidForwardLeft == true))
                        {
                            ReverseCountdown            = 1.5f;
                        }
                        else
                        {
                            ReverseCountdown            -= Time.deltaTime;
                        }

                        // An obstacle behind ends reversing at once, with all inputs zero.
                        if (AvoidBackward == true)
                        {
                            ReverseCountdown            = 0.0f;
                            WantedBrake                 = 0.0f;
                            WantedThrottle              = 0.0f;
                            WantedHorizontal            = 0.0f;
                        }
                        else
                        {
                            // Reverse throttle follows the distance behind. 100 units gives -0.5,
                            // 40 gives -0.2 clamped to -0.4, and 400 gives -2 clamped to -1. With
                            // no hit behind it is -0.5.
                            WantedThrottle              = (HitBackward == true ? Mathf.Clamp((BackwardRay.distance / 200.0f) * -1.0f, -1.0f, -0.4f) : -0.5f);
                            WantedBrake                 = 0.0f;
                            WantedHorizontal            = -WantedHorizontal;
                        }

                        if (ReverseCountdown <= 0.0f)
                        {
                            IsReversing         = false;
                        }
                    }
                    else
                    {
                        // Throttle is the forward hit distance over AvoidForwardDistance, so a hit
                        // at 500 gives 0.25. Hits beyond 2000 give more than 1, which the end of
                        // Update clamps to 1.
                        WantedThrottle                  = HitForward ? ForwardRay.distance / AvoidForwardDistance : 1.0f;
                        if (IsCarOnRoad == false)
                        {
                            if (SelfFlightHandler.PlaneSpeed < 5.0f || TimeAtFlightSpeed < 2.0f)
                            {
                                TimeAtFlightSpeed       = 0.0f;

                                if (SelfFlightHandler.WingHandler.IsWingsDeployed)
                                { SelfFlightHandler.WingHandler.SetWingState(false); }

                                if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
                                { SelfFlightHandler.WingHandler.SetJetEngineState(false); }

                                TimeSinceFlightAttempt  = 0.0f;
                                TimeAtFlightSpeed       = 0.0f;
                            }

                            if (HasFoundRoadEdge == true)
                            {
                                // The yaw difference in degrees, wrapped to ±180, divided by 180.
                                // A road edge 90° to the side gives 0.5 steering.
                                WantedHorizontal                    = (EulerAnglesBetween(transform.rotation, Quaternion.LookRotation(Hit.position - transform.position))).y * 2 / 360;

                                if (AvoidForward == true)
                                {
                                    // Closer than 20 ahead, or hemmed in on two opposing sides or
                                    // diagonals, starts a reverse. Otherwise the vehicle turns
                                    // away from the blocked side. Steering magnitude and lost
                                    // throttle both grow with twice the forward-distance ratio:
                                    // 250 of 2000 gives steering ±0.25 and throttle 0.75, and 1000
                                    // or more gives a full turn with zero throttle.
                                    if ((HitForward && ForwardRay.distance <= 20.0f) || (AvoidRight == true && AvoidLeft == true) || (AvoidRight == true && AvoidForwardLeft == true) || (AvoidForwardRight == true && AvoidLeft == true) || (AvoidForwardRight == true && AvoidForwardLeft == true))
                                    {
                                        WantedThrottle              = -1.0f;
                                        WantedBrake                 = 1.0f;
                                        IsReversing                 = true;
                                    }
                                    else if (AvoidRight == true || AvoidForwardRight == true)
                                    {
                                        WantedHorizontal            = -Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                        WantedThrottle              = 1.0f - Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                    }
                                    else if (AvoidLeft == true || AvoidForwardLeft == true)
                                    {
                                        WantedHorizontal            = Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                        WantedThrottle              = 1.0f - Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (AvoidForward == true)
                            {
                                if (SelfFlightHandler.PlaneSpeed < 5.0f || TimeAtFlightSpeed < 2.0f)
                                {
                                    TimeAtFlightSpeed           = 0.0f;

                                    if (SelfFlightHandler.WingHandler.IsWingsDeployed)
                                    { SelfFlightHandler.WingHandler.SetWingState(false); }

                                    if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
                                    { SelfFlightHandler.WingHandler.SetJetEngineState(false); }

                                    TimeSinceFlightAttempt      = 0.0f;
                                    TimeAtFlightSpeed           = 0.0f;
                                }

                                // Brake is half the forward-distance ratio, so a hit at 1000 of
                                // 2000 gives 0.25.
                                WantedBrake                     = ForwardRay.distance / AvoidForwardDistance / 2.0f;

                                if ((HitForward && ForwardRay.distance <= 20.0f) || (AvoidRight == true && AvoidLeft == true) || (AvoidRight == true && AvoidForwardLeft == true) || (AvoidForwardRight == true && AvoidLeft == true) || (AvoidForwardRight == true && AvoidForwardLeft == true))
                                {
                                    WantedThrottle              = -1.0f;
                                    WantedBrake                 = 1.0f;
                                    IsReversing                 = true;
                                }
                                else if (AvoidRight == true || AvoidForwardRight == true)
                                {
                                    WantedHorizontal            = -Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                    WantedThrottle              = 1.0f - Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                }
                                else if (AvoidLeft == true || AvoidForwardLeft == true)
                                {
                                    WantedHorizontal            = Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                    WantedThrottle              = 1.0f - Mathf.Clamp01((ForwardRay.distance / AvoidForwardDistance) * 2.0f);
                                }
                            }
                            else
                            {
                                float   CornerDistance  = 0;
                                int     Corner          = 0;

                                // Walks up to five path corners, stopping at the first one more
                                // than 5 units away. CornerDistance is left holding the distance
                                // to the last corner examined.
                                while (CornerDistance <= 5.0f && Corner < NavAgent.path.corners.Length && Corner < 5)
                                {
                                    CornerDistance  = Vector3.Distance(transform.position, NavAgent.path.corners[Corner]);
                                    Corner++;
                                }

                                Vector3     TargetPostion       = NavAgent.path.corners[Corner - 1] - transform.position;
                                // When an earlier corner was within 5 units, the vehicle steers at
                                // the chosen corner. Otherwise it uses the agent's desired
                                // velocity. Both are turned into the vehicle's local space.
                                Vector3     RealLocalTarget     = Quaternion.Inverse (transform.rotation) *(Corner >= 2 ? TargetPostion : NavAgent.desiredVelocity);

                                // The bearing in degrees divided by 180. A target 45° to the right
                                // gives 0.25, and one directly behind gives about ±1.
                                WantedHorizontal                = Mathf.Atan2(RealLocalTarget.x, RealLocalTarget.z) * 180.0f / 3.14159f / 360 * 2;
                                WantedThrottle                  = NavAgent.desiredVelocity.magnitude / NavAgent.speed;

                                // Slows for a near corner. At speed 20, a corner 60 away is inside
                                // 80, so throttle is divided by 1.6 + |steer|/10. With steering
                                // 0.2 that is 1.62, so full throttle becomes about 0.62.
                                if (CornerDistance < 4.0f * SelfFlightHandler.PlaneSpeed)
                                {
                                    WantedThrottle              = WantedThrottle / ((Mathf.Abs(SelfFlightHandler.PlaneSpeed / 12.5f)) + (Mathf.Abs(WantedHorizontal) / 10.0f));
                                }

                                if (Mathf.Abs(WantedHorizontal) >= 0.4f && SelfFlightHandler.PlaneSpeed >= 10.0f)
                                {
                                    // At speed 17 with steering 0.5 this gives 2.05. The value is
                                    // not clamped before it reaches brakeInput.
                                    WantedBrake                 = (Mathf.Abs(SelfFlightHandler.PlaneSpeed / 8.5f)) + (Mathf.Abs(WantedHorizontal) / 10.0f);
                                }

                                // && binds tighter than ||. The jet engine starts either at speed
                                // 20 or more with the next corner 50 or more away, or once two
                                // seconds at flight speed have passed.
                                if (SelfFlightHandler.PlaneSpeed >= 20.0f && CornerDistance >= 50.0f || TimeAtFlightSpeed >= 2.0f)
                                {
                                    if (SelfFlightHandler.WingHandler.IsJetEngineEnabled == false)
                                    { SelfFlightHandler.WingHandler.SetJetEngineState(true, SelfFlightHandler.NitroLoop); }

                                    if (SelfFlightHandler.PlaneSpeed >= 25.0f || TimeAtFlightSpeed >= 2.0f)
                                    {
                                        // Takeoff only proceeds after the random delay. Before
                                        // that, the timer is held at zero even at full speed.
                                        if (CanTakeOff == true)
                                        {
                                            TimeAtFlightSpeed       += Time.deltaTime;

                                            if (TimeAtFlightSpeed >= 2.0f)
                                            {
                                                if (SelfFlightHandler.WingHandler.IsWingsDeployed == false)
                                                {SelfFlightHandler.WingHandler.SetWingState(true); }

                                                TimeSinceFlightAttempt += Time.deltaTime;

                                                WantedThrottle          = 1.0f;
                                                // Vertical input grows more negative the longer the
                                                // attempt lasts: -0.25 after one second, reaching -1
                                                // after four.
                                                WantedVertical          = Mathf.Clamp(-0.25f * TimeSinceFlightAttempt, -1.0f, 1.0f);
                                            }
                                        }
                                        else
                                        {
                                            TimeAtFlightSpeed           = 0.0f;
                                        }
                                    }
                                    else
                                    {
                                        TimeAtFlightSpeed           = 0.0f;
                                    }
                                }
                                else
                                {
                                    // Leaving takeoff conditions retracts wings and jet engine and
                                    // clears both timers.
                                    if (SelfFlightHandler.WingHandler.IsWingsDeployed)
                                    { SelfFlightHandler.WingHandler.SetWingState(false); }

                                    if (SelfFlightHandler.WingHandler.IsJetEngineEnabled)
                                    { SelfFlightHandler.WingHandler.SetJetEngineState(false); }

                                    TimeSinceFlightAttempt      = 0.0f;
                                    TimeAtFlightSpeed           = 0.0f;
                                }
                            }
                        }
                    }

                    // Uses the target distance measured before driving. Between 25 and 75 units it
                    // overrides any earlier brake value, including while reversing.
                    if (Distance <= 75.0f)
                    {
                        WantedBrake                             = 0.35f;
                    }
                }
                else
                {
                    // Defaults for flight: level controls and full throttle. The steps below then
                    // adjust them.
                    WantedVertical      = 0.0f;
                    WantedHorizontal    = 0.0f;
                    WantedThrottle      = 1.0f;

                    if (WantedDestination == Vector3.zero || Vector3.Distance(WantedDestination, transform.position) <= 200.0f)
                    {
                        WantedDestination       = CalculateNewWantedDestination(false);
                    }

                    // Each angle is wrapped to ±180 before and after subtracting. A target yaw of
                    // 10° against a heading of 350° gives 10 − (−10) = 20°.
                    Vector3     LookAtTarget    = Quaternion.LookRotation(WantedDestination - transform.position).eulerAngles;
                    float       PitchDistance   = GetFixedDegrees(GetFixedDegrees(LookAtTarget.x) - GetFixedDegrees(transform.rotation.eulerAngles.x));
                    float       YawDistance     = GetFixedDegrees(GetFixedDegrees(LookAtTarget.y) - GetFixedDegrees(transform.rotation.eulerAngles.y));

                    // Horizontal
                    if (YawDistance > 0.0f)
                    {
                        // A gain of 3/180 means errors of 60° or more give full input. A 20° error
                        // gives about 0.33.
                        WantedHorizontal        = Mathf.Clamp(YawDistance / 180.0f * 3.0f, -1.0f, 1.0f);
                    }
                    else if (YawDistance < 0.0f)
                    {
                        WantedHorizontal        = Mathf.Clamp(YawDistance / 180.0f * 3.0f, -1.0f, 1.0f);
                    }

                    // Vertical
                    if (PitchDistance > 0.0f)
                    {
                        WantedVertical          = Mathf.Clamp(PitchDistance / 180.0f * 3.0f, -1.0f, 1.0f);
                    }
                    else if (PitchDistance < 0.0f)
                    {
                        WantedVertical          = Mathf.Clamp(PitchDistance / 180.0f * 3.0f, -1.0f, 1.0f);
                    }

                    // Left/Right
                    if (WantedHorizontal > 0.0f && AvoidRight == true)
                    {
                        if (AvoidLeft == false)
                        { WantedHorizontal      = Mathf.Lerp(0.0f, -1.0f, RightRay.distance / AvoidRightDistance); }
                        else
                        { WantedHorizontal      = 0.0f; }

                        // Pitch input follows the same fraction as the side correction.
                        WantedVertical          = Mathf.Lerp(0.0f, -1.0f, RightRay.distance / AvoidRightDistance);
                    }
                    else if (WantedHorizontal < 0.0f && AvoidLeft == true)
                    {
                        if (AvoidRight == false)
                        { WantedHorizontal      = Mathf.Lerp(0.0f, 1.0f, LeftRay.distance / AvoidLeftDistance); }
                        else
                        { WantedHorizontal      = 0.0f; }

                        WantedVertical          = Mathf.Lerp(0.0f, -1.0f, LeftRay.distance / AvoidLeftDistance);
                    }

                    // Forward
                    if (AvoidForward == true)
                    {
                        // Caps vertical input at a value that reaches -1 as the forward hit nears
                        // 2000. A hit at 500 caps it at -0.25.
                        float       Distance    = Mathf.Lerp(0.0f, -1.0f, ForwardRay.distance / AvoidForwardDistance);
                        if (WantedVertical > Distance)
                        { WantedVertical        = Distance; }

                        // Turns toward whichever side is clear, checking left first. The turn is
                        // stronger for farther forward hits.
                        if (AvoidLeft == false)
                        { WantedHorizontal      = Mathf.Lerp(0.0f, -1.0f, ForwardRay.distance / AvoidForwardDistance); }
                        else if (AvoidRight == false)
                        { WantedHorizontal      = Mathf.Lerp(0.0f, 1.0f, ForwardRay.distance / AvoidForwardDistance); }
                        else
                        { WantedHorizontal      = 0.0f; }
                    }

                    // Down
                    if (AvoidDown == true)
                    {
                        // The same cap as for forward, using the down-ray distance over
                        // AvoidDownDistance.
                        float   Distance        = Mathf.Lerp(0.0f, -1.0f, DownRay.distance / AvoidDownDistance);
                        if (WantedVertical > Distance)
                        { WantedVertical        = Distance; }
                    }
                }
            }

            SelfAIVehicleController.throttleInput           = Mathf.Clamp(WantedThrottle, -1.0f, 1.0f);
            SelfAIVehicleController.steerInput              = WantedHorizontal;
            SelfAIVehicleController.brakeInput              = WantedBrake;
            // The handbrake is applied only when steering is saturated and the unclamped throttle
            // is at least 0.3.
            SelfAIVehicleController.handbrakeInput          = (Mathf.Abs(WantedHorizontal) >= 1.0f && WantedThrottle >= 0.3f ? 1.0f : 0.0f);
        }
    }

    /// <summary>
    /// Wraps an angle into (-180, 180]. 270 gives -90, -30 stays -30, 360 gives 0, and 540 gives
    /// 180.
    /// </summary>
    public float GetFixedDegrees(float Angle)
    {
        while (Angle < 0.0f)
        {
            Angle += 360.0f;
        }

        while (Angle > 360.0f)
        {
            Angle -= 360.0f;
        }

        if (Angle > 180.0f)
        {
            Angle -= 360.0f;
        }

        return Angle;
    }

    /// <summary>
    /// Subtracts Euler angles component by component and wraps each result. Going from yaw 350 to
    /// yaw 10 gives -340, wrapped to 20.
    /// </summary>
    public Vector3 EulerAnglesBetween(Quaternion FromAngle, Quaternion ToAngle)
    {
        Vector3     EulerAngles     = ToAngle.eulerAngles - FromAngle.eulerAngles;

        return new Vector3(GetFixedDegrees(EulerAngles.x), GetFixedDegrees(EulerAngles.y), GetFixedDegrees(EulerAngles.z));
    }
}
