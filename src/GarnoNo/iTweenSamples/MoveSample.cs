/*
 * Moves the object 2 units along x and back, forever, with expo easing.
 */
using UnityEngine;

namespace GarnoNo.iTweenSamples {
	public class MoveSample : MonoBehaviour {
		void Start () {
			iTween.MoveBy(this.gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
		}
	}

}
