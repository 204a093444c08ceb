/*
 * Offline earnings popup that counts the shown amount up from zero over AnimTime, keeping Collect
 * disabled until the count ends. Tapping Collect plays light haptic feedback, calls OnButtonTap
 * and may hide the content and burst 40 to 49 pooled ruby pieces. It then closes, waiting 1 second
 * when rubies were spawned.
 */
using System;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupOfflineEarnings : PopupBase
{
	[SerializeField] private GameObject content;
	[SerializeField] private TextMeshProUGUI amountText;
	[SerializeField] private Button collectButton;
	
	public UnityEngine.Events.UnityAction OnButtonTap;

	public bool WillSpawnRubies;
	public float AnimTime = 1;
	private int rubyGained;

	public void Init(ulong rubyAmount)
	{
		rubyGained = Convert.ToInt32(rubyAmount);
		collectButton.interactable = false;
		StartCoroutine(ShowRoutine());
	}

	private System.Collections.IEnumerator ShowRoutine()
	{
		var animTime = AnimTime;
		var startValue = 0;
		var endValue = rubyGained;

		var timer = 0f;
		while (timer <= animTime)
		{
			// Example: with AnimTime 2 and 100 rubies, the text shows 25 after 0.5 seconds; the
			// line after the loop sets the exact total.
			var t = timer / animTime;
			amountText.text = Mathf.RoundToInt(Mathf.Lerp(startValue, endValue, t)).ToString();
			timer += TimeManager.DeltaTime;
			yield return null;
		}
		amountText.text = endValue.ToString();
		collectButton.interactable = true;
	}

	public void OnCollectButtonTap()
	{
		iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);

		if (OnButtonTap != null) OnButtonTap();

		if (WillSpawnRubies)
		{
			content.SetActive(false);
			SpawnRubies();
		}

		Close(WillSpawnRubies ? 1 : 0);
	}

	public void SpawnRubies()
	{
		var randomRubyCount = UnityEngine.Random.Range(40, 50);

		for (int i = 0; i < randomRubyCount; i++)
		{
			UIRubyPiece ruby = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<UIRubyPiece>();
			// Parented to the popup's parent rather than the popup, so the pieces stay when the
			// popup is destroyed.
			ruby.transform.SetParent(transform.parent);
			ruby.StartAnimation();
		}
	}
}
