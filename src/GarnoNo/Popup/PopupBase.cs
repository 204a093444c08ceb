/*
 * Base popup whose Close notifies OnClose subscribers, hands pooled child objects back to the
 * ObjectPooler, and destroys the popup, optionally after a delay.
 */
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo.Popup
{
	public class PopupBase : RGMonoBehaviour
	{
		public UnityEngine.Events.UnityAction<PopupBase> OnClose;

		public virtual void Close(float delay = 0)
		{
			if (delay > 0)
			{
				// A positive delay re-enters Close with no delay once the time has passed.
				StartCoroutine(DelayedClose(delay));
			}
			else
			{
				if (OnClose != null)
				{
					OnClose(this);
				}
				
				// Pooled children are moved under the pooler before Destroy so they are not
				// destroyed along with the popup.
				var items = transform.GetComponentsInChildren<PoolableObject>();
				foreach (var item in items)
				{
					item.transform.SetParent(MonoSingleton<ObjectPooler>.Instance.transform);
					item.Deactivate();
				}

				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}

		private System.Collections.IEnumerator DelayedClose(float delay)
		{
			yield return new WaitForSeconds(delay);
			Close();
		}
	}
}
