using UnityEngine;

/// <summary>
/// The minimap camera; it moves over the room the player is in.
/// </summary>
public class Minimap : MonoBehaviour
{
    /// <summary>
    /// Centres the camera on the current room's area, keeping its own z.
    /// </summary>
    public void changeLocation()
    {
        Vector2[] area = LevelInfo.Instance.currRoom.getArea();
        Vector2 centre = (area[0] + area[1]) / 2;
        transform.position = new Vector3(centre.x, centre.y, transform.position.z);
    }
}
