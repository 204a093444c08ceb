/*
 * Rocks the object a quarter turn around x and back, forever, after 0.4 seconds.
 */
using UnityEngine;

namespace GarnoNo.iTweenSamples {
	public class RotateSample : MonoBehaviour {
		void Start () {
			iTween.RotateBy(this.gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
		}
	}

}
