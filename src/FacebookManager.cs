using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Facebook;
using Twitchy;

/// <summary>
/// Singleton over the Facebook SDK that handles init and login with the configured permissions. It
/// caches profile pictures as sprites per user id.
/// </summary>
public class FacebookManager : TwitchySingleton<FacebookManager>
{
    [SerializeField]
    private string[] loginPermissions = null;
    [SerializeField]
    private string publishPermission = "publish_actions";

    private string permissions = string.Empty;

    private Dictionary<string, Sprite> profilePictures = new Dictionary<string, Sprite>();

    protected void Awake()
    {        
        EstablishTwitchySingleton(this);

        profilePictures = new Dictionary<string, Sprite>();
        SetLoginPermissions();        

        // Activation happens here only when the SDK is already up; otherwise OnInitCallback does
        // it after Init.
        if(FB.IsInitialized)
			FB.ActivateApp();
		else
			FB.Init(OnInitCallback);
    }

    /// <summary>
    /// Joins with commas: {"email","public_profile"} gives "email,public_profile", and an empty
    /// array gives an empty string.
    /// </summary>
    private void SetLoginPermissions()
    {
        permissions = string.Empty;

        for (int i = 0; i < loginPermissions.Length; i++)
        {
            permissions += loginPermissions[i];

            if (i < loginPermissions.Length - 1)
            {
                permissions += ",";
            }
        }
    }    

	public static bool IsLoggedIn {
		get
		{
			return FB.IsLoggedIn;
		}
	}

    public static void Logout()
    {
        FB.Logout();
    }

	/// <summary>
	/// SUCCESSFUL / CANCELLED / ERROR
	/// </summary>
	/// <param name="callbackWithUserIDAndAccessToken">Callback.</param>
    public static void Login(System.Action<string, string, string> callbackWithUserIDAndAccessToken)
    {
		// Reports "ERROR" when the result has an error and "CANCELLED" when the dialog closed
		// without a login. Otherwise it reports "SUCCESSFUL" with the user id and token. An
		// existing session skips the dialog, and the callback may be null.
		if (!FB.IsLoggedIn) {
			FB.Login (instance.permissions, delegate(FBResult result) {
				TwitchyDebug.Log("FB.Login UserId="+FB.UserId);
				if (result.Error != null){
					if (callbackWithUserIDAndAccessToken != null)
						callbackWithUserIDAndAccessToken("ERROR", string.Empty, string.Empty);
				}
				else if (!FB.IsLoggedIn) {
					if (callbackWithUserIDAndAccessToken != null)
						callbackWithUserIDAndAccessToken("CANCELLED", string.Empty, string.Empty);
				} else {
					// Starts the profile request without waiting, so the callback runs before its
					// result arrives.
					LoadCurrentUserData();
					if (callbackWithUserIDAndAccessToken != null)
						callbackWithUserIDAndAccessToken("SUCCESSFUL", FB.UserId, FB.AccessToken);
				}
			});
		} else {			
			TwitchyDebug.Log("FB.Login UserId="+FB.UserId);
			if (callbackWithUserIDAndAccessToken != null)
				callbackWithUserIDAndAccessToken("SUCCESSFUL", FB.UserId, FB.AccessToken);
		}
    }

	/// <summary>
	/// Both outputs are empty strings when no session exists.
	/// </summary>
	public static bool GetFBSessionDetail(out string userID, out string accessToken)
	{
		userID = string.Empty;
		accessToken = string.Empty;

		if(FB.IsLoggedIn)
		{
			userID = FB.UserId;
			accessToken = FB.AccessToken;
			return true;
		}

		return false;
	}

    protected void OnInitCallback()
    {
        if (FB.IsInitialized)
        {
			FB.ActivateApp();
            if (FB.IsLoggedIn)
            {}
        }
        else
        {
            TwitchyDebug.LogError("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Id "123" at 64 by 64 gives "/123/picture?g&amp;width=64&amp;height=64&amp;redirect=false".
    /// The leading "g" lets every parameter start with "&amp;". Because redirect is always
    /// appended, the query is never empty. redirect=false makes the Graph API answer with JSON
    /// holding data.url instead of the image itself.
    /// </summary>
    private static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        string url = string.Format("/{0}/picture", facebookID);
        string query = width != null ? "&width=" + width.ToString() : string.Empty;
        query += height != null ? "&height=" + height.ToString() : string.Empty;
        query += type != null ? "&type=" + type : string.Empty;
        query += "&redirect=false";

        if (query != string.Empty)
        {
            url += "?g" + query;
        }
        TwitchyDebug.Log("GetPictureURL:"+url);

        return url;
    }

    /// <summary>
    /// Expects {"data":{"url":...}}; returns null when no url is present.
    /// </summary>
    private static string DeserializePictureURLString(string response)
    {
        IDictionary<string, object> dictionary = (IDictionary<string, object>)MiniJsonTools.JsonToDictionary(response)["data"];
        object urlH = null;

        if (dictionary.TryGetValue("url", out urlH))
        {
            TwitchyDebug.Log("DeserializePictureURLString:" + urlH.ToString());
            return (string)urlH;
        }
        return null;
    }

    IEnumerator LoadPictureEnumerator(string url, System.Action<Texture2D> callback)
    {
        TwitchyDebug.Log("LoadPictureEnumerator:" + url.ToString());

        WWW www = new WWW(url);
        yield return www;

        if (Util.IsNullOrEmpty(www.error) && www.texture != null)
        {
            callback(www.texture);
        }
        else
        {
            TwitchyDebug.Log("LoadPictureEnumerator error:" + www.error);
            callback(null);
        }
		www.Dispose();
    }

    static void LoadPicture(string url, System.Action<Texture2D> callback)
    {
        instance.StartCoroutine(instance.LoadPictureEnumerator(url, callback));
    }

    static void LoadProfilePicture(string url, System.Action<Texture2D> callback)
    {
        FB.API(url, HttpMethod.GET, (result =>
        {
            if (result.Error != null)
            {
                callback(null);
                return;
            }

            TwitchyDebug.Log("LoadProfilePicture:"+result.ToString());
            LoadPicture(DeserializePictureURLString(result.Text), callback);
        }));
    }

    /// <summary>
	/// Gets the profile picture.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="callback">Callback.</param>
    public static void GetProfilePicture(string userId, System.Action<Sprite> callback)
    {
        // Only successful loads are cached, so a failed picture is fetched again next time. If two
        // requests for the same user start before the first returns, both load and the later one
        // overwrites the cache entry.
        if (instance.profilePictures.ContainsKey(userId))
        {
            callback(instance.profilePictures[userId]);
        }
        else
        {
            LoadProfilePicture(GetPictureURL(userId, 64, 64), texture =>
            {
                if (texture != null)
                {
                    // Pivot at the centre, 100 pixels per unit.
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100);
                    instance.profilePictures[userId] = sprite;
                    callback(sprite);
                }
                else
                {
                    callback(null);
                }
            });    
        }
    }

	/// <summary>
	/// Gets the player profile picture.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerProfilePicture(System.Action<Sprite> callback)
    {
        GetProfilePicture(FB.UserId, callback);
    }

    public static void SetProfilePicture(string userId, Image targetImg)
    {
        GetProfilePicture(userId, profilePicture =>
        {
            // The image may have been destroyed while the picture loaded; a destroyed Unity object
            // compares equal to null.
            if (profilePicture != null && targetImg != null)
            {
                targetImg.sprite = profilePicture;
            }
        });
    }


    public static void LoadCurrentUserData()
    {
        FB.API("/me", HttpMethod.GET, delegate (FBResult result)
        {
            if (result.Error != null)
            {
                return;
            }
            TwitchyDebug.Log("LoadCurrentUserData:" + result.Text);
        });
    }
}
