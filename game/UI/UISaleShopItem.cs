/*
 * Shows one sale entry by loading its sprite through the resource manager and printing the count
 * with an x prefix, so 3 becomes x3.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
  public class UISaleShopItem : MonoBehaviour {
    [SerializeField] private Image icon;
    [SerializeField] private Text count;

    public void Init(string iconResourceId, int count) {
      icon.sprite = (Sprite)Core.Singleton<Data.ResourceManager>.Instance.GetResource<Data.BaseResourceData>(iconResourceId).GetResource();
      this.count.text = string.Format("x{0}", count);
    }
  }
}
