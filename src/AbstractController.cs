/*
 * Base MonoBehaviour whose overridable Begin only logs the object's name.
 */
using UnityEngine;

public class AbstractController : MonoBehaviour
{
    public virtual void Begin()
    {
        print("ABSTRACTCONTROLLER: Began on " + gameObject.name);
    }
}
