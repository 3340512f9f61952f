/*
 * On click, shows a tooltip at this element's RectTransform. The text is looked up by tooltipId
 * through LocalizationManager and formatted with any parameters given to SetTooltipId. The click
 * listener is attached in Awake, so the serialized button must be assigned by then.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Data.Localization;
using UI.Tooltip;

[RequireComponent(typeof(Button))]
public class UITooltipButton : MonoBehaviour
{
	[SerializeField]
	private string tooltipId;

	[SerializeField]
	private Button button;

	private object[] parameters;
	public void SetTooltipId(string id, params object[] parameters)
	{
		tooltipId = id;
		this.parameters = parameters;
	}

	public void Awake() 
	{
       button.onClick.AddListener(OnButonClick);
    }

	private void OnButonClick() {
		if (!string.IsNullOrEmpty(tooltipId))
		{
			RectTransform rectTransform = GetComponent<RectTransform>();
			if (rectTransform != null)
			{
				RectTransform parentRect = rectTransform.transform.parent.GetComponent<RectTransform>();
				string text = string.Empty;
				// Parameters are null only before SetTooltipId is called; SetTooltipId("id") with
				// no extra arguments passes an empty array, so Format still runs. For example,
				// "Costs {0}" with 5 gives "Costs 5".
				if(parameters == null)
					text = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(tooltipId);
				else 
					text = string.Format(Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(tooltipId), parameters);

				Core.Singleton<TooltipManager>.Instance.ShowTooltip(text, rectTransform);
			}
		}
		else
		{
			Debug.LogError("Tooltip id is null or empty");
		}
    }
}
