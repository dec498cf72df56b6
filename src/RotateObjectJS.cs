using UnityEngine;

[System.Serializable]
public class RotateObjectJS : MonoBehaviour
{
    public float amountToInterpolate = 0.5f;
    private Quaternion startQuat;
    private Quaternion targetQuat;
    private Quaternion offSetQuat;
    private Quaternion lastRot;
    private bool objectHit;

    public virtual void Start()
    {
        lastRot = transform.localRotation;
    }

    public virtual Quaternion ShootRay()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        Quaternion quat = default(Quaternion);
        RaycastHit hit = default(RaycastHit);
        // Only a hit on this object, or on an object under it, counts. objectHit is never cleared
        // here; only a touch ending resets it.
        if (Physics.Raycast(ray, out hit, 1000f) && hit.transform.IsChildOf(transform))
        {
            objectHit = true;
        }
        Debug.Log("ObjectHit: " + objectHit);
        if (objectHit)
        {
            // The quaternion's x, y, z come from the point 10 units along the ray, and w stays 0.
            quat.x = ray.GetPoint(10).x;
            quat.y = ray.GetPoint(10).y;
            quat.z = ray.GetPoint(10).z;
        }
        return quat;
    }

    public virtual void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The ray is cast first, so a touch that hits the object starts from its rotation now.
                Quaternion hitQuat = ShootRay();
                if (objectHit)
                {
                    startQuat = transform.localRotation;
                }
                offSetQuat = hitQuat * startQuat;
            }
        }
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                lastRot = transform.localRotation;
                objectHit = false;// this makes the rotation stop when finger off screen
            }
        }
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved && objectHit == true)
            {
                Debug.Log("Dragging ");
                Debug.Log("objectHIT " + objectHit);
                targetQuat = ShootRay() * offSetQuat;
                // Slerp clamps t to 0..1. With amountToInterpolate 0.5, t reaches 1 once Time.time
                // passes 2 seconds, so from then on the rotation lands on targetQuat.
                Quaternion tween = Quaternion.Slerp(startQuat, targetQuat, Time.time * amountToInterpolate);
                transform.localRotation = tween;
                // The next Moved frame eases from this target.
                startQuat = targetQuat;
                Debug.Log("name: " + transform.gameObject.name);
            }
        }
    }
}
