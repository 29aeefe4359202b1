using UnityEngine;

public class WeaponManager : MonoBehaviour
{
    #region Member Variables
    public static WeaponManager Instance;

    public UILabel MissileLabel;

    public UILabel BulletLabel;

    public float MissileDamage = 0.5f;

    public float MissileRange = 400f;

    public float BulletDamage = 0.05f;

    public float BulletRange = 250f;

    // -1 = unlimited
    public int MissileCount { get; set; }

    public int BulletCount { get; set; }
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void SetLevelAmmoCounts(int Missiles, int Bullets)
    {
        MissileCount = Missiles;
        BulletCount = Bullets;
        UpdateLabels();
    }

    public void FireMissile()
    {
        if (MissileCount == 0)
        {
            return;
        }

        if (MissileCount > 0)
        {
            MissileCount--;
        }
        UpdateLabels();
        DamageNearestSuspect(MissileDamage, MissileRange);
    }

    public void FireBullet()
    {
        if (BulletCount == 0)
        {
            return;
        }

        if (BulletCount > 0)
        {
            BulletCount--;
        }
        UpdateLabels();
        DamageNearestSuspect(BulletDamage, BulletRange);
    }

    private void DamageNearestSuspect(float Damage, float Range)
    {
        Transform PlayerTransform = LevelManager.Instance.PlayerFlightHandler.transform;
        SuspectBarManager.ActiveVehicleData Target = null;
        float TargetDistance = Range;

        for (int i = 0; i < SuspectBarManager.Instance.ActiveVehicles.Count; i++)
        {
            SuspectBarManager.ActiveVehicleData CurrentVehicle = SuspectBarManager.Instance.ActiveVehicles[i];
            if (CurrentVehicle.CachedHealth <= 0)
            {
                continue;
            }

            Vector3 Offset = CurrentVehicle.SuspectData.SelfTransform.position - PlayerTransform.position;
            float Distance = Offset.magnitude;
            if (Distance <= TargetDistance && PlayerTransform.InverseTransformDirection(Offset).z > 0)
            {
                Target = CurrentVehicle;
                TargetDistance = Distance;
            }
        }

        if (Target != null)
        {
            Target.CachedHealth = Mathf.Clamp01(Target.CachedHealth - Damage);
        }
    }

    private void UpdateLabels()
    {
        MissileLabel.text = (MissileCount < 0) ? "Unlimited" : MissileCount.ToString();
        BulletLabel.text = (BulletCount < 0) ? "Unlimited" : BulletCount.ToString();
    }
    #endregion
}
