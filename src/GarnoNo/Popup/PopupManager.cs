/*
 * Singleton that shows popups under a shared parent, tracks which are open and manages one
 * backdrop chosen by bgType. Show registers an OnClose handler and starts a coroutine. After an
 * optional delay, that coroutine parents the popup, scales it up from near zero and fades in the
 * backdrop. The backdrop is hidden when the last open popup closes. While several popups are open
 * it stays up and is not faded in again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo.Popup
{
	public class PopupManager : MonoSingleton<PopupManager>
	{
		#region Attributes

		[SerializeField] private Transform parent;
		[SerializeField] private RawImage blurImage;
		[SerializeField] private UnityEngine.UI.Image darkBackground;
		public PopupBackgroundType bgType;

		#endregion

		#region Local Values

		private List<PopupBase> activePopups;

		#endregion

		#region Unity Methods

		void Start()
		{
		}

		void Awake()
		{
			activePopups = new List<PopupBase>();
		}

		#endregion

		#region Public Methods

		public void Show(PopupBase popup, float delay = 0)
		{
			activePopups.Add(popup);
			
			// Each popup removes itself from the list on close; the backdrop is turned off only
			// when none remain.
			popup.OnClose += (sender) =>
			{
				activePopups.Remove(sender);

				if(activePopups.Count == 0)
					switch (bgType)
					{
						case PopupBackgroundType.None:
							break;

						case PopupBackgroundType.WithBlur:
							blurImage.gameObject.SetActive(false);
							break;

						case PopupBackgroundType.WithDarkBG:
							darkBackground.gameObject.SetActive(false);
							break;
					}
			};
			
			StartCoroutine(StartAnimation(popup, delay));
		}

		#endregion

		#region Private Methods

		private System.Collections.IEnumerator StartAnimation(PopupBase popup, float delay)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			popup.gameObject.SetActive(true);
			// Passing false keeps local values, so the position and scale set next are relative to
			// the parent.
			popup.transform.SetParent(parent, false);

			popup.transform.localPosition = Vector3.zero;
			// Grows from 0.001 to full size over 0.25 seconds with an easeOutBack overshoot.
			popup.transform.localScale = new Vector3(.001f, 0.001f, 0.001f);
			var animationDuration = .25f;

			iTween.Stop(popup.gameObject);
			iTween.ScaleTo(popup.gameObject,
				iTween.Hash("scale", Vector3.one, "time", animationDuration,
					"islocal", true, "easetype", iTween.EaseType.easeOutBack));

			switch (bgType)
			{
				case PopupBackgroundType.None:
					break;

				case PopupBackgroundType.WithBlur:
					ShowBlur(animationDuration);
					break;

				case PopupBackgroundType.WithDarkBG:
					ShowDarkBackground(animationDuration);
					break;
			}
		}

		private void ShowDarkBackground(float duration)
		{
			// If the backdrop is already visible this returns early, so a second popup does not
			// restart the fade.
			if (darkBackground.gameObject.activeInHierarchy) return;
			// Both backdrop fades run on the manager's object, so any tween already running there
			// is stopped first.
			iTween.Stop(this.gameObject);
			darkBackground.gameObject.SetActive(true);
			darkBackground.color = darkBackground.color.ChangeAlpha(0);
			// iTween calls OnBackgroundColorUpdate by name each frame as alpha goes from 0 to 0.8;
			// renaming that method would stop the fade.
			iTween.ValueTo(this.gameObject,
				iTween.Hash("from", 0f, "time", duration, "to", .8f, "onupdate", "OnBackgroundColorUpdate"));
		}

		private void OnBackgroundColorUpdate(float val)
		{
			darkBackground.color = darkBackground.color.ChangeAlpha(val);
		}

		private void ShowBlur(float duration)
		{
			if (blurImage.gameObject.activeInHierarchy) return;
			iTween.Stop(this.gameObject);
			blurImage.gameObject.SetActive(true);
			blurImage.color = blurImage.color.ChangeAlpha(0);
			// Tweens from the now fully transparent colour to opaque light grey; OnBlurColorUpdate
			// receives each value by name.
			iTween.ValueTo(this.gameObject,
				iTween.Hash("from", blurImage.color, "time", duration, "to", new Color(.7f, .7f, .7f, 1), "onupdate",
					"OnBlurColorUpdate"));
		}

		#endregion

		#region Callbacks

		void OnBlurColorUpdate(Color value)
		{
			blurImage.color = value;
		}

		#endregion
	}
}
