/*
 * Tracks missile and bullet stocks for a level, shows them on two labels, and with each shot
 * damages the nearest live suspect ahead of the player within the weapon's range. A shot only
 * lowers CachedHealth in SuspectBarManager's entries, and that manager's Update reports the
 * destruction. SetLevelAmmoCounts must run before firing, since the counts start at zero and a
 * zero count fires nothing.
 */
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
        MissileCount = Fire(MissileCount, MissileDamage, MissileRange);
        UpdateLabels();
    }

    public void FireBullet()
    {
        BulletCount = Fire(BulletCount, BulletDamage, BulletRange);
        UpdateLabels();
    }

    // Spends one of Count (none left: nothing fires, -1: unlimited) and returns what is left
    private int Fire(int Count, float Damage, float Range)
    {
        if (Count == 0)
        {
            return Count;
        }

        DamageNearestSuspect(Damage, Range);
        // E.g. 3 becomes 2 after a shot, while -1 (or any negative count) stays as it is, so an
        // unlimited weapon never runs out.
        return (Count > 0) ? Count - 1 : Count;
    }

    private void DamageNearestSuspect(float Damage, float Range)
    {
        Transform PlayerTransform = LevelManager.Instance.PlayerFlightHandler.transform;
        SuspectBarManager.ActiveVehicleData Target = null;
        // Starts at the weapon's range, so only suspects no farther than Range qualify, then
        // shrinks to the nearest match so far.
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
            // The offset's z in the player's local space is positive only for suspects in front of
            // the player's facing; equal distances go to the later entry.
            if (Distance <= TargetDistance && PlayerTransform.InverseTransformDirection(Offset).z > 0)
            {
                Target = CurrentVehicle;
                TargetDistance = Distance;
            }
        }

        if (Target != null)
        {
            // Clamped so health never goes below zero, e.g. 0.3 minus the default missile damage
            // of 0.5 gives 0.
            Target.CachedHealth = Mathf.Clamp01(Target.CachedHealth - Damage);
        }
    }

    private void UpdateLabels()
    {
        // Any negative count is shown as Unlimited.
        MissileLabel.text = (MissileCount < 0) ? "Unlimited" : MissileCount.ToString();
        BulletLabel.text = (BulletCount < 0) ? "Unlimited" : BulletCount.ToString();
    }
    #endregion
}
