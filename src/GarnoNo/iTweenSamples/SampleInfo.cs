/*
 * Draws IMGUI text about the iTween library on each GUI pass, with a button that opens the
 * library's website in a browser.
 */
using UnityEngine;

namespace GarnoNo.iTweenSamples {
	
	public class SampleInfo : MonoBehaviour {
		void OnGUI () {
			GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
			GUILayout.BeginHorizontal();
				GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
				if (GUILayout.Button("http://itween.pixelplacement.com")) {
					Application.OpenURL("http://itween.pixelplacement.com");
				}
			GUILayout.EndHorizontal();
		}
	}

}
