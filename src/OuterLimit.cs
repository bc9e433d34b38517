/*
 * Raises OnCrossed with the unit found on or under any collider that enters this trigger, when
 * such a unit exists.
 */
using UnityEngine;

public class OuterLimit : MonoBehaviour {

	public delegate void OuterLimitDelegate(BaseUnit unit);

	public event OuterLimitDelegate OnCrossed;

	void OnTriggerEnter(Collider collider) {
		BaseUnit unit = collider.GetComponentInChildren<BaseUnit>();
		
		if (unit != null && OnCrossed != null) {
			OnCrossed(unit);
		}
	}

}
