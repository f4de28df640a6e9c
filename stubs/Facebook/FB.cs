// Stand-in for the Facebook SDK's FB: signs in one local user named by FACEBOOK_USER, keeps the login across starts until LogOut, and answers Graph calls for that user; prints each call.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        const string kUserVariable = "FACEBOOK_USER";
        const string kDefaultUser = "Local Player";
        const string kSessionKey = "FacebookStandIn.User";

        static bool s_IsInitialized;

        static FB()
        {
            Engine.OnReset += () =>
            {
                s_IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized
        {
            get { return s_IsInitialized; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            Print("Init");
            s_IsInitialized = true;
            // The SDK keeps its login on the device, so the user signed in last start is signed in again.
            string saved = PlayerPrefs.GetString(kSessionKey);
            if (saved.Length > 0)
            {
                SignIn(saved);
                Print("Init: still signed in as " + saved + " (" + AccessToken.CurrentAccessToken.UserId + ")");
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Signs in the user named by FACEBOOK_USER ("Local Player" when unset) with an id and token
        /// made from the name; an empty name cancels the login.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string name = UserName;
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(name))
            {
                Print("LogInWithReadPermissions " + Join(permissions) + ": cancelled");
                result["cancelled"] = true;
                Deliver(callback, new LoginResult(result, null, true));
                return;
            }
            SignIn(name);
            PlayerPrefs.SetString(kSessionKey, name);
            string userId = AccessToken.CurrentAccessToken.UserId;
            Print("LogInWithReadPermissions " + Join(permissions) + ": signed in as " + name + " (" + userId + ")");
            result["user_id"] = userId;
            result["access_token"] = AccessToken.CurrentAccessToken.TokenString;
            result["permissions"] = Join(permissions);
            Deliver(callback, new LoginResult(result, null, false));
        }

        public static void LogOut()
        {
            Print("LogOut");
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(kSessionKey);
        }

        /// <summary>
        /// Answers "me" or the user's own id with its id and name, "&lt;id&gt;/picture" with a blank
        /// picture and "&lt;id&gt;/friends" with an empty list; needs a signed-in user.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Print("API " + method + " " + query);
            if (!IsLoggedIn)
            {
                Deliver(callback, new GraphResult(null, "An active access token must be used to query information about the current user.", null));
                return;
            }
            string path = query ?? string.Empty;
            int queryStart = path.IndexOf('?');
            if (queryStart >= 0)
            {
                path = path.Substring(0, queryStart);
            }
            string[] parts = path.Trim('/').Split('/');
            string userId = AccessToken.CurrentAccessToken.UserId;
            bool isMe = parts[0] == "me" || parts[0] == userId;
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (parts.Length == 1 && isMe)
            {
                result["id"] = userId;
                result["name"] = UserName;
                Deliver(callback, new GraphResult(result, null, null));
            }
            else if (parts.Length == 2 && parts[1] == "picture")
            {
                Texture2D picture = new Texture2D(50, 50);
                picture.name = "facebook_picture_" + parts[0];
                Deliver(callback, new GraphResult(result, null, picture));
            }
            else if (parts.Length == 2 && parts[1] == "friends" && isMe)
            {
                result["data"] = new List<object>();
                Deliver(callback, new GraphResult(result, null, null));
            }
            else
            {
                Deliver(callback, new GraphResult(null, "Unsupported get request: " + path, null));
            }
        }

        /// <summary>The app was not opened from a link here, so the result has no url.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Print("GetAppLink: none");
            Deliver(callback, new AppLinkResult());
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Print("LogPurchase " + logPurchase + " " + currency + " " + global::MiniJSON.Json.Serialize(parameters));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                Print("FetchDeferredAppLinkData: none");
                Deliver(callback, new AppLinkResult());
            }
        }

        static string UserName
        {
            get
            {
                string name = Environment.GetEnvironmentVariable(kUserVariable);
                return name ?? kDefaultUser;
            }
        }

        static void SignIn(string name)
        {
            AccessToken.CurrentAccessToken = new AccessToken("local-" + Hash("token:" + name).ToString("x16"), UserIdFor(name), DateTime.UtcNow.AddDays(60));
        }

        /// <summary>A numeric id that stays the same for the same name, run after run.</summary>
        static string UserIdFor(string name)
        {
            return "10" + (Hash("user:" + name) % 10000000000000UL).ToString("D13");
        }

        static ulong Hash(string text)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                hash = (hash ^ b) * 1099511628211UL;
            }
            return hash;
        }

        static string Join(IEnumerable<string> items)
        {
            return items == null ? string.Empty : string.Join(",", items);
        }

        static void Deliver<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        static void Print(string message)
        {
            Console.WriteLine("[Facebook] " + message);
        }
    }
}
