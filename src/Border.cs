/*
 * Relays units entering this trigger to OnCrossed subscribers, together with this border and an
 * attack direction parsed from the object's name at start.
 */
using UnityEngine;

public class Border : MonoBehaviour {

	public delegate void BorderDelegate(Border border, BaseUnit unit);

	public event BorderDelegate OnCrossed;

	[HideInInspector]
	public AttackDirection direction;

	void Start() {
		// Takes the text before the first space; the enum parse ignores case.
		string directionName = name.Substring(0, name.IndexOf(' '));
		direction = (AttackDirection)System.Enum.Parse(typeof(AttackDirection), directionName, true);
	}

	void OnTriggerEnter(Collider collider) {
		BaseUnit unit = collider.GetComponentInChildren<BaseUnit>();

		if (unit != null && OnCrossed != null) {
			OnCrossed(this, unit);
		}
	}
}
