/*
 * Switches a vehicle's wings and a jet engine. The wings are only an object turned on or off. The
 * jet engine plays two particle systems and an optional sound, and in each physics step it pushes
 * the vehicle forward while at least one wheel is grounded.
 */
using UnityEngine;
using EVP;

public class WingStateHandler : MonoBehaviour
{
    #region Member Variables
    public GameObject Wings;

    public ParticleSystem JetEngineParticlesLeft;

    public ParticleSystem JetEngineParticlesRight;

    // Ground push of the jet (m/s²), enough to reach take-off speed in a few seconds
    public float JetForce = 8f;

    public bool IsWingsDeployed { get; set; }

    public bool IsJetEngineEnabled { get; set; }

    private AudioSource ActiveNitroSound;

    private Rigidbody SelfRigidbody;

    private VehicleController SelfVehicleController;
    #endregion

    #region Member Functions
    private void Awake()
    {
        SelfRigidbody = GetComponent<Rigidbody>();
        SelfVehicleController = GetComponent<VehicleController>();
    }

    private void FixedUpdate()
    {
        if (IsJetEngineEnabled && SelfVehicleController.groundedWheels > 0)
        {
            // ForceMode.Acceleration ignores mass, so every vehicle gains the same speed, e.g. 8
            // m/s after one second of grounded thrust at the default JetForce.
            SelfRigidbody.AddForce(transform.forward * JetForce, ForceMode.Acceleration);
        }
    }

    public void SetWingState(bool State)
    {
        IsWingsDeployed = State;
        Wings.SetActive(State);
    }

    public void ToggleWingState()
    {
        SetWingState(!IsWingsDeployed);
    }

    public void SetJetEngineState(bool State, AudioSource NitroSound = null)
    {
        IsJetEngineEnabled = State;

        if (State)
        {
            JetEngineParticlesLeft.Play(true);
            JetEngineParticlesRight.Play(true);

            // The sound passed when switching on is kept, so switching off stops that same source,
            // whatever is passed then.
            ActiveNitroSound = NitroSound;
            if (ActiveNitroSound != null)
            {
                ActiveNitroSound.Play();
            }
        }
        else
        {
            JetEngineParticlesLeft.Stop(true);
            JetEngineParticlesRight.Stop(true);

            if (ActiveNitroSound != null)
            {
                ActiveNitroSound.Stop();
            }
            ActiveNitroSound = null;
        }
    }

    public void ToggleJetEngineState(AudioSource NitroSound)
    {
        SetJetEngineState(!IsJetEngineEnabled, NitroSound);
    }
    #endregion
}
