/*
 * Caches the child object named "artillery blast" at Start; TriggerExplosion activates that child
 * and destroys this whole object three seconds later.
 */
using UnityEngine;

public class ArtilleryExplosion : MonoBehaviour
{
    GameObject explosion = null;

    // Use this for initialization
    void Start()
    {
        explosion = transform.Find("artillery blast").gameObject;
    }

    public void TriggerExplosion()
    {
        explosion.SetActive(true);
        Destroy(gameObject, 3.0f);
    }

}
