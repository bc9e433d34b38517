/*
 * At start, instantiates each assigned effect prefab, parents it under this soldier and keeps its
 * IFX component in a read-only property for other code to trigger. Weapon effects are attached to
 * the named child anchors, while hit effects sit directly under the soldier.
 */
using UnityEngine;

[AddComponentMenu("Evtabex/Units/Individual Soldier")]
public class Soldier : MonoBehaviour {

    public GameObject softHitEffectPrefab;
    public GameObject hardHitEffectPrefab;
    public GameObject weaponHardEffectPrefab;
    public GameObject weaponSoftEffectPrefab;

    public AudioClip[] dieSoftSound;
    public AudioClip[] dieHardSound;
    public AudioClip[] dieFlameSound;

    /// <summary>
    /// Each of these stays null when its prefab is unassigned or has no IFX component, so callers
    /// must check for null.
    /// </summary>
    public IFX weaponSoftFX { get; private set; }
    public IFX weaponHardFX { get; private set; }
    public IFX softHitFX { get; private set; }
    public IFX hardHitFX { get; private set; }

    void Start() {
        if (weaponSoftEffectPrefab != null) {
            GameObject obj = Instantiate(weaponSoftEffectPrefab) as GameObject;
            obj.transform.parent = transform.FindInChildren("weaponSoftFX");
            obj.transform.Reset();
            weaponSoftFX = obj.GetComponent(typeof(IFX)) as IFX;
        }

        if (weaponHardEffectPrefab != null) {
            GameObject obj = Instantiate(weaponHardEffectPrefab) as GameObject;
            obj.transform.parent = transform.FindInChildren("weaponHardFX");
            obj.transform.Reset();
            weaponHardFX = obj.GetComponent(typeof(IFX)) as IFX;
        }

        if (softHitEffectPrefab != null) {
            GameObject obj = Instantiate(softHitEffectPrefab) as GameObject;
            // Hit effects keep the prefab's own world placement, because only the parent changes.
            obj.transform.parent = transform;
            softHitFX = obj.GetComponent(typeof(IFX)) as IFX;
        }

        if (hardHitEffectPrefab != null) {
            GameObject obj = Instantiate(hardHitEffectPrefab) as GameObject;
            obj.transform.parent = transform;
            hardHitFX = obj.GetComponent(typeof(IFX)) as IFX;
        }
    }


}
