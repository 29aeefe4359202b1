/*
 * Keeps minimap markers grouped by marker type and, each frame, places every marker's object at
 * its world location's offset from the player, seen from above. Awake makes one storage per
 * MarkerType value, so a type's integer value indexes Markers. CreateMarker clones the template
 * under the container and returns the marker's position in its type's list. That position is the
 * ID that SetMarkerLocation and SetMarkerSprite take, and it holds only until ClearMarkers empties
 * that type.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinimapManager : MonoBehaviour
{
    #region Enums
    public enum MarkerType
    {
        SelfMarker,
        Suspect,
    }

    public enum MarkerStates
    {
        Visible,
    }

    public enum MarkerSprites
    {
        SelfMarker,
        Mission1Icon,
        Mission2Icon,
        Suspect1,
        Suspect2,
    }
    #endregion

    #region Member Variables
    public static MinimapManager Instance;

    public Transform PlayerTransform;

    public float ZoomLevel = 1f;

    // Minimap units per metre at zoom 1
    public float MapScale = 1f;

    public GameObject MarkerTemplate;

    public Transform MarkerContainer;

    public List<MarkerStorage> Markers = new List<MarkerStorage>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        // Only the first MinimapManager to wake becomes Instance; a later one leaves it unchanged.
        Instance = (Instance == null) ? this : Instance;

        for (int i = 0; i < System.Enum.GetValues(typeof(MarkerType)).Length; i++)
        {
            Markers.Add(new MarkerStorage());
        }
    }

    private void Update()
    {
        for (int i = 0; i < Markers.Count; i++)
        {
            for (int j = 0; j < Markers[i].Data.Count; j++)
            {
                MarkerData CurrentMarker = Markers[i].Data[j];
                Vector3 Offset = CurrentMarker.Location - PlayerTransform.position;

                // World x and z become map x and y and height is dropped: an offset of (20, 5,
                // -10) at zoom 2 and scale 1 puts the marker at (10, -5, 0).
                CurrentMarker.Obj.transform.localPosition = new Vector3(Offset.x, Offset.z, 0) / ZoomLevel * MapScale;
            }
        }
    }

    public int CreateMarker(MarkerType Type, Vector3 Location, float Rotation, Vector3 Scale, Color MarkerColor, bool AlwaysVisible, bool RotateAway, bool RotateAwayOffScreen, MarkerStates State, MarkerSprites Sprite, MarkerSprites OffScreenSprite)
    {
        GameObject NewMarker = Instantiate(MarkerTemplate, MarkerContainer.position, MarkerContainer.rotation, MarkerContainer);
        NewMarker.SetActive(true);

        UISprite MarkerSprite = NewMarker.GetComponent<UISprite>();
        // The sprite is named by the enum member's name, so each MarkerSprites name has to exist
        // as a sprite name.
        MarkerSprite.spriteName = Sprite.ToString();
        MarkerSprite.color = MarkerColor;

        List<MarkerData> TypeMarkers = Markers[(int)Type].Data;
        TypeMarkers.Add(new MarkerData(NewMarker, Location, Rotation, Scale, MarkerColor, AlwaysVisible, RotateAway, RotateAwayOffScreen, State, Sprite, OffScreenSprite, MarkerSprite));

        // IDs are list positions: the first marker of a type gets 0 and the next gets 1.
        return TypeMarkers.Count - 1;
    }

    public void ClearMarkers(MarkerType Type)
    {
        List<MarkerData> TypeMarkers = Markers[(int)Type].Data;
        for (int i = 0; i < TypeMarkers.Count; i++)
        {
            Destroy(TypeMarkers[i].Obj);
        }
        // After this, the old IDs of this type point at nothing, and the next CreateMarker for it
        // returns 0 again.
        TypeMarkers.Clear();
    }

    public void SetMarkerLocation(MarkerType Type, int ID, Vector3 Location)
    {
        Markers[(int)Type].Data[ID].Location = Location;
    }

    public void SetMarkerSprite(MarkerType Type, int ID, MarkerSprites Sprite)
    {
        MarkerData CurrentMarker = Markers[(int)Type].Data[ID];
        CurrentMarker.Sprite = Sprite;
        CurrentMarker.CachedSprite.spriteName = Sprite.ToString();
    }
    #endregion
}
