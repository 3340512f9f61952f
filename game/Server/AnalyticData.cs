/*
 * Defines the data shapes for analytics events: an enum that names each event kind, a wrapper that
 * pairs a kind with a data string, and one serializable class per event kind. The event classes
 * derive from the empty BaseAnalyticEvent, so code can hold any of them through that one type.
 * AnalyticDeviceData derives from nothing. With default serializer settings, each public field's
 * name is the key written, so renaming a field changes the output.
 */
using Newtonsoft.Json;
using System;

 /// <summary>
 /// Declared outside the Server namespace. Members take the values 0 to 9 in declared order, so
 /// inserting or reordering members changes any number already written by a numeric enum
 /// serialization.
 /// </summary>
 public enum AnalyticEventType
 {
    REGISTER,
    LOGIN,
    TUTOR_STEP_COMPLETE,
    PAY_START,
    PAY_COMPLETE,
    SKIP_QUEST,
    START_MATCH,
    PURCHASE_ITEM,
    TAKE_QUEST_REWARD,
    TAKE_DAILY_REWARD
}

namespace Server
{
    [Serializable]
    public class AnalyticEventData
    {
        public AnalyticEventType action_name;
        public string data;
    }


    /// <summary>
    /// Has no members and serves only as the shared base type for the event payload classes below.
    /// </summary>
    [Serializable]
    public class BaseAnalyticEvent
    {
    }

    [Serializable]
    public class AnalyticRegisterData : BaseAnalyticEvent
    {
        public string ip;
        public string device;
        public string platform;
        public string nickname;
        public string ref_link;
        public string client_version;
    }
    [Serializable]
    public class AnalyticLoginData : BaseAnalyticEvent
    {
        public string ip;
        public string device;
        public string platform;
        public string client_version;
        public string ref_link;
        public string nickname;
        /// <summary>
        /// These DateTime fields are not nullable, so an unset one holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime last_version_update_date;
        public int match_win_count;
        public int launch_app_count;
        public DateTime last_login_date;
        public DateTime install_date;
    }

    [Serializable]
    public class AnalyticSkipQuestData : BaseAnalyticEvent
    {
        public int quest_id;
        public int s_crystals;
    }

    [Serializable]
    public class AnalyticTakeDailyRewardData : BaseAnalyticEvent
    {
        public string reward_type;
        public int day;
    }

    [Serializable]
    public class AnalyticDeviceData
    {
        public string manufacturer;
        public string model;
    }

 


    [Serializable]
    public class AnalyticPayStartData : BaseAnalyticEvent
    {
        public string shop_item_id;
        public float amount;
        public string billing;
        public string currency_code;
    }
    [Serializable]
    public class AnalyticPayCompleteData : BaseAnalyticEvent
    {
        public string shop_item_id;
        public float amount;
        public string billing;
        public string transaction_id;
        public string receipt;
        public string currency_code;
        public bool success;
        public string saleId;
    }




    [Serializable]
    public class AnalyticTutorCompleteData : BaseAnalyticEvent
    {
        public int tutorial_step;
    }
    [Serializable]
    public class AnalyticStartMatchData : BaseAnalyticEvent
    {
        public int game_type;
        public int girl_id;
        public int current_date_count;
        public int date_level;
        public int zone_id;
    }
}
