/*
 * Holds the settings of one minimap marker in public fields, copied straight from the constructor
 * arguments.
 */
using UnityEngine;

public class MarkerData
{
    public GameObject Obj;

    public Vector3 Location;

    public float Rotation;

    public bool CustomRotation;

    public Vector3 Scale;

    public Color Color;

    public bool AlwaysVisible;

    public bool RotateAway;

    public bool RotateAwayOffScreen;

    public MinimapManager.MarkerStates State;

    public MinimapManager.MarkerSprites OffScreenSprite;

    public MinimapManager.MarkerSprites Sprite;

    public UISprite CachedSprite;


    public MarkerData(GameObject InObj, Vector3 InLocation, float InRotation, Vector3 InScale, Color InColor, bool InAlwaysVisible, bool InRotateAway, bool InRotateAwayOffScreen, MinimapManager.MarkerStates InState, MinimapManager.MarkerSprites InSprite, MinimapManager.MarkerSprites InOffScreenSprite, UISprite InCachedSprite)
    {
        Obj = InObj;
        Location = InLocation;
        Rotation = InRotation;
        // CustomRotation is derived rather than passed in. A rotation of 0 gives false and 90
        // gives true, so an explicit zero rotation can never be flagged as custom.
        CustomRotation = InRotation != 0;
        Scale = InScale;
        Color = InColor;

        AlwaysVisible = InAlwaysVisible;
        RotateAway = InRotateAway;
        RotateAwayOffScreen = InRotateAwayOffScreen;
        State = InState;
        Sprite = InSprite;
        OffScreenSprite = InOffScreenSprite;
        CachedSprite = InCachedSprite;
    }
}
