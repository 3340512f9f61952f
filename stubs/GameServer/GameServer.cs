// Stand-in for the game's backend server (the game server): answers NewServerManager's requests in
// process, from its own data files in ServerData/ (content, a new and a returning player's profile,
// the localisation strings). No network: UnityWebRequest hands each request to Handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// Answers the paths the game calls: /api/version/, /api/session/, /api/content/, /api/profile/,
    /// /api/localization/, /api/action/ and /api/log/. It applies no game rules: every action
    /// but RefusedAction answers error_code 0 with the reply shape the client reads, and the data
    /// the client shows from a reply (a match's rewards, gacha rewards, a video reward, the next
    /// quest id) comes from content.json. The profile does not change by itself; a test may
    /// change Profile.
    /// </summary>
    public static class GameServer
    {
        private const string DataFolder = "ServerData";
        private const string ContentFile = "content.json";
        private const string NewProfileFile = "profile_new.json";
        private const string ReturningProfileFile = "profile_returning.json";
        private const string LocalizationFile = "localization.json";

        /// <summary>
        /// Content keys that only the stand-in reads (the data of its replies); they are not sent
        /// with the content.
        /// </summary>
        private const string RepliesKey = "replies";

        /// <summary>
        /// Which profile the server serves: false, a new player (first scenario not done); true, a
        /// returning player (first scenario done). Starts from the environment variable
        /// GAME_PLAYER=returning; a test may change it. Reset keeps it.
        /// </summary>
        public static bool ReturningPlayer = string.Equals(Environment.GetEnvironmentVariable("GAME_PLAYER"), "returning", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The lowest client version the server accepts; null answers UnityEngine.Application.version,
        /// so the client is never older. Starts from the environment variable GAME_CLIENT_VERSION; a
        /// test may set an older or newer one. Reset restores it.
        /// </summary>
        public static string ClientVersion = Environment.GetEnvironmentVariable("GAME_CLIENT_VERSION");

        /// <summary>
        /// The action type (item.type) that the server refuses with error_code 1; null refuses
        /// none. Tests only; Reset clears it.
        /// </summary>
        public static string RefusedAction;

        /// <summary>What the server was sent, one entry a request: "POST /api/action/ {json}".</summary>
        public static List<string> Requests = new List<string>();

        private static JObject content;
        private static JObject profile;
        private static bool profileIsReturning;
        private static int sessions;
        private static int gachaCursor;

        static GameServer()
        {
            UnityEngine.Engine.OnReset += Reset;
        }

        /// <summary>
        /// The profile the server answers with: the file of the player chosen by ReturningPlayer,
        /// read afresh after Reset or when the choice changes.
        /// </summary>
        public static JObject Profile
        {
            get
            {
                if (profile == null || profileIsReturning != ReturningPlayer)
                {
                    profileIsReturning = ReturningPlayer;
                    profile = JObject.Parse(ReadData(ReturningPlayer ? ReturningProfileFile : NewProfileFile));
                }
                return profile;
            }
        }

        /// <summary>
        /// Forgets the requests, the sessions, the changes to the profile and the refused action;
        /// the choice of player (ReturningPlayer) stays.
        /// </summary>
        public static void Reset()
        {
            Requests.Clear();
            profile = null;
            ClientVersion = Environment.GetEnvironmentVariable("GAME_CLIENT_VERSION");
            RefusedAction = null;
            sessions = 0;
            gachaCursor = 0;
        }

        /// <summary>
        /// Answers one request: the reply body, and the HTTP status in responseCode. The url may
        /// carry any host and the session key in its query ("?key=..."); only the path counts.
        /// </summary>
        public static string Handle(string method, string url, string body, out long responseCode)
        {
            method = (method ?? "GET").ToUpperInvariant();
            string path = PathOf(url);
            Requests.Add(string.IsNullOrEmpty(body) ? method + " " + path : method + " " + path + " " + body);

            JObject reply;
            string note = string.Empty;
            responseCode = 200;
            try
            {
                switch (path)
                {
                    case "/api/version/":
                        reply = Ok(new JObject { ["client_version"] = ClientVersion ?? UnityEngine.Application.version });
                        break;
                    case "/api/session/":
                        reply = Session();
                        break;
                    case "/api/content/":
                        reply = Ok(ClientContent());
                        break;
                    case "/api/profile/":
                        reply = Ok(Profile.DeepClone());
                        reply["profile_version"] = "1";
                        break;
                    case "/api/localization/":
                        reply = Ok(new JObject { ["content"] = ReadData(LocalizationFile) });
                        break;
                    case "/api/action/":
                        reply = Action(ParseBody(body), out note);
                        break;
                    case "/api/log/":
                        JObject logItem = ParseBody(body)["item"] as JObject;
                        note = logItem != null ? (string)logItem["type"] : null;
                        reply = new JObject { ["error_code"] = 0 };
                        break;
                    default:
                        responseCode = 404;
                        reply = new JObject { ["error_code"] = 1 };
                        break;
                }
            }
            catch (JsonException e)
            {
                responseCode = 400;
                note = e.Message;
                reply = new JObject { ["error_code"] = 1 };
            }

            Console.WriteLine("[server] " + method + " " + path + (string.IsNullOrEmpty(note) ? string.Empty : " " + note) + " -> " + responseCode);
            return reply.ToString(Formatting.None);
        }

        /// <summary>
        /// "https://host//api/version/?key=x" gives "/api/version/": doubled slashes are merged, the
        /// query (started by '?' or '&amp;') is dropped, and the path ends with '/'.
        /// </summary>
        private static string PathOf(string url)
        {
            string path = url ?? string.Empty;
            int scheme = path.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                int hostEnd = path.IndexOf('/', scheme + 3);
                path = hostEnd >= 0 ? path.Substring(hostEnd) : "/";
            }
            int query = path.IndexOfAny(new[] { '?', '&' });
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            if (!path.StartsWith("/", StringComparison.Ordinal))
            {
                path = "/" + path;
            }
            if (!path.EndsWith("/", StringComparison.Ordinal))
            {
                path += "/";
            }
            return path;
        }

        private static JObject Ok(JToken item)
        {
            return new JObject { ["error_code"] = 0, ["item"] = item };
        }

        private static JObject ParseBody(string body)
        {
            return string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
        }

        /// <summary>A new session key each time; is_new_user follows the chosen profile.</summary>
        private static JObject Session()
        {
            sessions++;
            return Ok(new JObject
            {
                ["key"] = "stand-in-session-" + sessions,
                ["is_new_user"] = !ReturningPlayer,
                ["player_id"] = Profile.Value<int?>("id") ?? 1,
                ["ab_group_id"] = 0,
            });
        }

        /// <summary>
        /// Answers an action by its item.type. Only the actions whose reply the client reads get an
        /// item; the others answer error_code 0 alone.
        /// </summary>
        private static JObject Action(JObject request, out string type)
        {
            JObject item = request["item"] as JObject ?? new JObject();
            type = (string)item["type"];
            JObject data = item["data"] as JObject ?? new JObject();

            if (type != null && type == RefusedAction)
            {
                return new JObject { ["error_code"] = 1 };
            }

            switch (type)
            {
                case "complete_game":
                    return Ok(CompleteGame(data));
                case "roll_gacha":
                    return Ok(new JObject { ["rewards"] = RollGacha(data.Value<int?>("times") ?? 1) });
                case "take_quest_reward":
                    return Ok(new JObject { ["new_quest_id"] = NextQuestId(data.Value<int?>("quest_id")) });
                case "take_video_reward":
                    return Ok(new JObject { ["reward"] = Replies()["video_rewards"]?[(data.Value<int?>("reward_group") ?? 0).ToString()]?.DeepClone() });
                case "check_google_purchase":
                case "check_ios_purchase":
                    return Ok(new JObject { ["is_test"] = false });
                case "add_energy":
                case "refill_girl_energy":
                    return Ok(new JObject());
                default:
                    return new JObject { ["error_code"] = 0 };
            }
        }

        /// <summary>
        /// A win answers the win's soft currency, each reward item of the zone (item_count of each)
        /// and the girl's photo message with its photo, all from replies.match_result; a loss
        /// answers the loss's soft currency alone.
        /// </summary>
        private static JObject CompleteGame(JObject data)
        {
            JObject result = Replies()["match_result"] as JObject ?? new JObject();
            bool isWin = data.Value<bool?>("is_win") ?? false;
            var reply = new JObject
            {
                ["soft"] = result[isWin ? "win" : "lose"]?["soft"] ?? 0,
                ["items"] = new JArray(),
                ["messages"] = new JArray(),
                ["photos"] = new JArray(),
            };
            if (!isWin)
            {
                return reply;
            }

            int itemCount = result["win"]?.Value<int?>("item_count") ?? 1;
            JToken zone = Content()["zone"]?[(data.Value<int?>("zone_id") ?? -1).ToString()];
            if (zone?["rewards"] is JArray rewards)
            {
                foreach (JToken itemId in rewards)
                {
                    ((JArray)reply["items"]).Add(new JObject { ["item_id"] = itemId, ["count"] = itemCount });
                }
            }

            int? messageId = result["photo_messages"]?.Value<int?>((data.Value<int?>("girl_id") ?? -1).ToString());
            JToken message = messageId.HasValue ? Content()["message"]?[messageId.Value.ToString()] : null;
            if (message != null)
            {
                ((JArray)reply["messages"]).Add(new JObject { ["message_id"] = messageId.Value });
                if (message["photo_id"] != null && message["photo_id"].Type != JTokenType.Null)
                {
                    ((JArray)reply["photos"]).Add(new JObject { ["photo_id"] = message["photo_id"] });
                }
            }
            return reply;
        }

        /// <summary>
        /// Hands out the content's gacha rewards in their order, going round, one a roll. A photo or
        /// animation reward carries its photo and the message that holds that photo.
        /// </summary>
        private static JArray RollGacha(int times)
        {
            var rewards = new JArray();
            List<JProperty> table = (Content()["gacha_rewards"] as JObject)?.Properties().ToList() ?? new List<JProperty>();
            for (int i = 0; i < times && table.Count > 0; i++)
            {
                JProperty row = table[gachaCursor % table.Count];
                gachaCursor++;
                int type = row.Value.Value<int?>("type") ?? 0;
                int parameter = row.Value.Value<int?>("parameter") ?? 0;
                int photoId = type == 2 || type == 4 ? parameter : 0;
                int messageId = 0;
                if (photoId != 0 && Content()["message"] is JObject messages)
                {
                    JProperty message = messages.Properties().FirstOrDefault(m => m.Value.Value<int?>("photo_id") == photoId);
                    messageId = message != null ? int.Parse(message.Name) : 0;
                }
                rewards.Add(new JObject
                {
                    ["reward_id"] = int.Parse(row.Name),
                    ["photo_id"] = photoId,
                    ["message_id"] = messageId,
                });
            }
            return rewards;
        }

        /// <summary>The quest's next_quest_id in the content (-1 ends the chain), or null when unknown.</summary>
        private static JToken NextQuestId(int? questId)
        {
            JToken quest = questId.HasValue ? Content()["quest"]?[questId.Value.ToString()] : null;
            return quest?["next_quest_id"]?.DeepClone() ?? JValue.CreateNull();
        }

        private static JObject Content()
        {
            if (content == null)
            {
                content = JObject.Parse(ReadData(ContentFile));
            }
            return content;
        }

        private static JObject Replies()
        {
            return Content()[RepliesKey] as JObject ?? new JObject();
        }

        private static JObject ClientContent()
        {
            var sent = (JObject)Content().DeepClone();
            sent.Remove(RepliesKey);
            return sent;
        }

        private static string ReadData(string file)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DataFolder, file));
        }
    }
}
