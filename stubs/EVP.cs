// Stand-in for Edy's Vehicle Physics: a car that drives, brakes and steers while its rigidbody rests on a box.
using System;
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public float topSpeed = 30f, acceleration = 8f, brakeForce = 20f, turnRate = 90f, airDrag = 0.006f;
        public float throttleInput, steerInput, brakeInput, handbrakeInput;
        public Rigidbody cachedRigidbody { get; private set; }

        public float speed
        {
            get { Vector3 v = cachedRigidbody.velocity, f = transform.forward; return v.x * f.x + v.y * f.y + v.z * f.z; }
        }

        // the wheels touch the ground while the body rests on a box the right way up
        public int groundedWheels => cachedRigidbody != null && cachedRigidbody.IsResting && transform.up.y > 0f ? 4 : 0;

        void Awake() { cachedRigidbody = GetComponent<Rigidbody>(); }

        void FixedUpdate()
        {
            if (groundedWheels == 0) return;
            float dt = Time.deltaTime, v = speed, throttle = Mathf.Clamp(throttleInput, -1f, 1f), target = throttle * topSpeed;
            // throttle pushes towards its top speed (either way); only air drag holds back a faster speed
            if ((v - target) * throttle < 0f)
            {
                v += acceleration * throttle * dt;
                if ((v - target) * throttle > 0f) v = target;
            }
            float slow = (Mathf.Clamp01(MathF.Max(brakeInput, handbrakeInput)) * brakeForce + (throttle == 0f ? 1f : 0f)) * dt;
            v = MathF.Abs(v) <= slow ? 0f : v - MathF.Sign(v) * slow;
            v -= airDrag * v * MathF.Abs(v) * dt;
            // wheels on flat ground: level, turned about y in proportion to speed, no sideways slide
            float yaw = transform.eulerAngles.y + Mathf.Clamp(steerInput, -1f, 1f) * turnRate * v / topSpeed * dt;
            transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            cachedRigidbody.angularVelocity = Vector3.zero;
            cachedRigidbody.velocity = transform.forward * v + Vector3.up * cachedRigidbody.velocity.y;
        }
    }

    public class VehicleDamage : MonoBehaviour
    {
        public void Repair() { }
    }

    public class VehicleAudio : MonoBehaviour { }
}
