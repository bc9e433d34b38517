/*
 * Records which unit is inside this trigger so CollectibleSpawner can request its collection;
 * exiting clears it only if the exiting unit is the recorded one.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Collectible : MonoBehaviour
{
    public CollectibleDefinition definition;

    public BaseUnit unitHitting;

    void OnTriggerEnter (Collider collider)
    {
        BaseUnit unit = collider.GetComponent<BaseUnit> ();
        if (unit != null) {
            unitHitting = unit;
        }
    }

    void OnTriggerExit (Collider collider)
    {
        BaseUnit unit = collider.GetComponent<BaseUnit> ();
        if (unit != null && unitHitting == unit) {
            unitHitting = null;
        }
    }
}
