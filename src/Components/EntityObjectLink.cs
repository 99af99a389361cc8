using LevelLayers;
using ni.game.based;
using UnityEngine;

namespace Components {
/// <summary>
/// Links an entity to its scene object: position (Z is the depth), scale and rotation in degrees,
/// pushed to the object's local transform while the link is editable.
/// </summary>
public class EntityObjectLink : ComponentType {
    public static readonly int Key = indexOf(typeof(EntityObjectLink));

    /// <summary>SafeUpdateSystem calls applyTransform() every frame while this is set.</summary>
    public bool updateEveryFrame = true;

    /// <summary>While set, changes reach the object; parts driven by an animation clear it.</summary>
    public bool isEditable = true;

    private BaseObject myObject;
    private float myX, myY, myZ;
    private float myScaleX = 1f, myScaleY = 1f;
    private float myAngle, myAngleY;

    public float X { get { return myX; } set { myX = value; applyTransform(); } }
    public float Y { get { return myY; } set { myY = value; applyTransform(); } }
    public float Z { get { return myZ; } set { myZ = value; applyTransform(); } }

    public BaseObject getObject() { return myObject; }

    /// <summary>Links the object and takes over its current local transform.</summary>
    public void SetObject(BaseObject o) {
        myObject = o;
        if (o == null) return;
        var t = o.transform;
        myX = t.localPosition.x;
        myY = t.localPosition.y;
        myZ = t.localPosition.z;
        myScaleX = t.localScale.x;
        myScaleY = t.localScale.y;
        myAngle = NormalizeAngle(t.localEulerAngles.z);
        myAngleY = NormalizeAngle(t.localEulerAngles.y);
    }

    public Vector3 getPosition() { return new Vector3(myX, myY, myZ); }

    public void setPosition(Vector3 p) {
        myX = p.x;
        myY = p.y;
        myZ = p.z;
        applyTransform();
    }


    public void SetRotation(float angle) { myAngle = angle; applyTransform(); }
    public void SetRotationY(float angle) { myAngleY = angle; applyTransform(); }
    public float getAngle() { return myAngle; }
    public float getAngleXZ() { return myAngleY; }

    public void SetScale(float x, float y) {
        myScaleX = x;
        myScaleY = y;
        applyTransform();
    }

    public float getScaleX() { return myScaleX; }
    public float getScaleY() { return myScaleY; }
    public void setScaleX(float v) { myScaleX = v; applyTransform(); }
    public void setScaleY(float v) { myScaleY = v; applyTransform(); }

    /// <summary>Maps an angle in degrees to (-180, 180].</summary>
    public static float NormalizeAngle(float angle) {
        angle %= 360f;
        if (angle > 180f) angle -= 360f;
        else if (angle <= -180f) angle += 360f;
        return angle;
    }

    /// <summary>Pushes position, scale and rotation to the object while editable.</summary>
    public void applyTransform() {
        if (!isEditable || myObject == null) return;
        var t = myObject.transform;
        t.localPosition = new Vector3(myX, myY, myZ);
        t.localScale = new Vector3(myScaleX, myScaleY, t.localScale.z);
        t.localEulerAngles = new Vector3(0f, myAngleY, myAngle);
    }
}
}
