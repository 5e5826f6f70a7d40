/*
 * Forces Unity UI layout to recompute from the deepest active children upward, so each parent's
 * layout group and content size fitter see its children's already-updated sizes; it runs once on
 * Awake and can be called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentFitterRefresh : MonoBehaviour
{
    void Awake() {
        RefreshContentFitters();
	}

	public void RefreshContentFitters() {
        RefreshContentFitter(transform as RectTransform);
	}

	private void RefreshContentFitter(RectTransform transform) {
		if (transform == null || !transform.gameObject.activeSelf) {
			return;
		}

		foreach (RectTransform child in transform) {
			RefreshContentFitter(child);
		}

        LayoutGroup layoutGroup = transform.GetComponent<LayoutGroup>();
		ContentSizeFitter contentSizeFitter = transform.GetComponent<ContentSizeFitter>();
		if (layoutGroup != null) {
			layoutGroup.SetLayoutHorizontal();
			layoutGroup.SetLayoutVertical();
		}
		if (contentSizeFitter != null) {
			LayoutRebuilder.ForceRebuildLayoutImmediate(transform);
		}
	}
}
