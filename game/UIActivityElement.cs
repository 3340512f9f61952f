/*
 * Shows the activity manager's count for its serialized activity type and hides itself unless the
 * count is above zero. It subscribes in Awake, reads the count once right away, and unsubscribes
 * in OnDestroy.
 */
using Core;
using static Utils.EnumUtils;
using UnityEngine;
using UnityEngine.UI;

public class UIActivityElement : MonoBehaviour {
    [EnumFlags]
    [SerializeField]
    private ActivityType type;
    [SerializeField]
    private Text text;

    private int count;

    private void Awake() {
        Singleton<NewActivityManager>.Instance.OnActivityChanged += OnActivityChanged;
        OnActivityChanged();
    }

    private void OnActivityChanged() {
        count = Singleton<NewActivityManager>.Instance.GetActivityCount(type);
        text.text = count.ToString();
        this.gameObject.SetActive(count > 0);
    }

    private void OnDestroy() {
        Singleton<NewActivityManager>.Instance.OnActivityChanged -= OnActivityChanged;
    }
}
