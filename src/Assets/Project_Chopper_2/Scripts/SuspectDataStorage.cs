/*
 * Holds one suspect's configured data (spawn template, vehicle number and escape distance) and,
 * once AddVehicle has been given the spawned object, cached references to its transform and
 * components. Those references are left out of XML serialization, and RepositionVehicle needs
 * AddVehicle to have run first.
 */
using System.Xml.Serialization;
using UnityEngine;
using EVP;

[System.Serializable]
public class SuspectDataStorage
{
    #region Member Variables
    public Transform CarPositionTemplate;

    public int VehicleID;

    public float EscapeDistance = 800f;

    [XmlIgnore]
    public int CurrentMinimapID { get; set; }

    [XmlIgnore]
    public GameObject SelfGameObject { get; set; }

    [XmlIgnore]
    public Transform SelfTransform { get; set; }

    [XmlIgnore]
    public FlightHandler SelfFlightHandler { get; set; }

    [XmlIgnore]
    public AIController SelfAIController { get; set; }

    [XmlIgnore]
    public VehicleDamage SelfVehicleDamage { get; set; }
    #endregion

    #region Member Functions
    public void AddVehicle(GameObject Vehicle)
    {
        SelfGameObject = Vehicle;
        SelfTransform = Vehicle.transform;
        SelfFlightHandler = Vehicle.GetComponent<FlightHandler>();
        SelfAIController = Vehicle.GetComponent<AIController>();
        SelfVehicleDamage = Vehicle.GetComponent<VehicleDamage>();
    }

    public void RepositionVehicle(Transform SpawnTransform)
    {
        SelfTransform.position = SpawnTransform.position;
        SelfTransform.rotation = SpawnTransform.rotation;

        // Velocities are zeroed so the moved vehicle starts at rest instead of keeping its earlier
        // motion.
        Rigidbody SelfRigidbody = SelfGameObject.GetComponent<Rigidbody>();
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.angularVelocity = Vector3.zero;
    }
    #endregion
}
