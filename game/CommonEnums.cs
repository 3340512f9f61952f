/// <summary>
/// Game-wide enumerations for main menu buttons and their state, tooltips, text casing,
/// notification permission, triggers, asset bundle download causes and a bit-flag set of activity
/// kinds.
/// </summary>
[System.FlagsAttribute]
public enum ActivityType
{
    /// <summary>
    /// Flags combine with OR, e.g. NewMessage | NewGirl = 9.
    /// </summary>
    NewMessage = 1,
    NewPhoto = 2,
    NewShopItems = 4,
    NewGirl = 8,
    NewQuest = 16
}

public enum AssetBundleDownloadTriggerType
{
    None = 0,
    RegisterNewUser = 1,
    LoginUser = 2,
    UnlockGirl = 3,
    FirstScenarioStart = 4
}

public enum IncomeTooltipType
{
    Value = 0,
    Message = 1
}

public enum LocalizedTextType
{
    None = 0,
    UpperCase = 1,
    LowerCase = 2
}

public enum OSNotificationPermission
{
    NotDetermined = 0,
    Denied = 1,
    Authorized = 2
}

public enum TriggerType
{
    Tutorial = 0,
    TutorialStage = 1
}

public enum UIMainMenuButtonType
{
    Phone = 0,
    Map = 1,
    Profile = 2,
    Shop = 3,
    Quest = 4
}

public enum UIMenuButtonState
{
    NotSelected = 0,
    Selected = 1
}
