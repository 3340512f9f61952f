// The scene that Unity would load, built by convention since no scene file is written: the UIManager
// object with a controllers prefab holding one of each concrete UIBaseController and a popup manager
// listing one placeholder prefab per UIpopupType, then the MainInterface object, whose Awake starts
// the game. The player and the tests boot the game through Load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Load()
    {
        Type[] gameTypes = typeof(UIManager).Assembly.GetTypes();

        var uiManager = new GameObject("UIManager").AddComponent<UIManager>();
        // The wait indicator and the lock: an image each, hidden until the game shows them.
        foreach (var indicator in new[] { "serverWaiting", "lockedSprite" }.Select(name => (GameObject)Field(uiManager, name).GetValue(uiManager)))
        {
            indicator.AddComponent<Image>();
            indicator.SetActive(false);
        }
        var popupManager = new GameObject("PopupManager").AddComponent<UIPopupManager>();
        popupManager.transform.SetParent(uiManager.transform, false);
        uiManager.PopupManager = popupManager;
        var controllers = Prefab("Controllers");
        foreach (var type in gameTypes.Where(t => typeof(UIBaseController).IsAssignableFrom(t) && !t.IsAbstract))
        {
            var controller = (UIBaseController)controllers.AddComponent(type);
            // The screens that the main menu opens over itself and hides again on its Map tab.
            if (Additional.Contains(type))
                controller.Type = UIWindowType.Additional;
        }
        Set(uiManager, "ControllersPrefab", controllers);

        var popups = Enum.GetValues(typeof(UIpopupType)).Cast<UIpopupType>().Select(popupType =>
        {
            string name = Normalize("UI" + popupType);
            Type popupClass = gameTypes.First(t => typeof(UIBasePopup).IsAssignableFrom(t) && Normalize(t.Name) == name);
            var prefab = Prefab("UI" + popupType);
            var popup = (UIBasePopup)prefab.AddComponent(popupClass);
            if (popup is UIPhotoPopup)
                Set(popup, "photoContent", PhotoSlots(prefab.transform));
            return new UIPopupInfo { Name = popupType.ToString(), Type = popupType, PopupPrefab = popup };
        }).ToList();
        Set(popupManager, "popupsData", popups);

        new GameObject("MainInterface").AddComponent<MainInterface>();
    }

    static readonly Type[] Additional = { typeof(UIPhoneController), typeof(UIShopController), typeof(UIPersonalController), typeof(UIQuestsController) };

    // The popup classes spell "crystal" both ways (UINotEnoughCrystallsPopup for NotEnoughCrystalsPopup).
    static string Normalize(string name) => name.Replace("ll", "l");

    // A prefab nobody drew: outside the scene until it is instantiated.
    static GameObject Prefab(string name) => Resources.Load<GameObject>(name);

    // The photo popup's three slots that it pages with: each slot moves as a whole (the popup moves
    // a slot's own transform and the slot its mainTransform by the same offsets), so mainTransform is the slot's own.
    static List<UIPhotoContent> PhotoSlots(Transform popup) => Enumerable.Range(0, 3).Select(_ =>
    {
        var slot = new GameObject("photoContent").AddComponent<UIPhotoContent>();
        slot.transform.SetParent(popup, false);
        Set(slot, "mainTransform", slot.transform);
        return slot;
    }).ToList();

    static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    internal static FieldInfo Field(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (info != null)
                return info;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
