/*
 * Runs the online side of the menu, leaderboard, challenge, daily-challenge and multiplayer
 * scenes. Start seeds first-run PlayerPrefs, runs scene-specific setup chosen by sceneNum, and
 * initializes the Facebook SDK, which then leads to CheckFbInit. CheckFbInit either restores the
 * stored user or shows connect prompts. Logging in goes from fbLogin to profileCallback, which
 * stores userId and userName, registers the user with the game server and then uploads the local
 * coin count. Each list loader reads the friend ids from the Graph API and starts coroutines that
 * split the server's underscore-separated reply into '*'-separated records, instantiating one
 * prefab per record. PlayerPrefs keys such as userId, lastCheck and coins carry state between
 * calls and scenes.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;

/// <summary>
/// One component serves all scene types; which inspector references are assigned and the value of
/// sceneNum decide which branches run.
/// </summary>
public class MainOnlineScript : MonoBehaviour {

    public GameObject scoreItem, scoreItemDC;
    public Transform ScoresContainer;
    public RectTransform ScoresContainerScroll;
    public Transform globalScoresContainer;
    public RectTransform globalScoresContainerScroll;
    public Text bestScoreTxt;
    public Image leaderboardToggle;
    public Sprite leaderboardToggleFriends;
    public Sprite leaderboardToggleGlobal;
    public GameObject challengeItem;
    public Transform challengesContainer, myChallengesContainer;
    public CoinsPanel coinsPanel;
    public Sprite defaultAvatar;
    public GameObject fbConnectBtn, fbConnectRewardImg;
    public Image myAvatar;
    public Text myName, myCoins, nothingTxt;
    public GameObject menuConnectBtn;
    public int sceneNum;  // -1: menu, 0: challenge, 1: timeout, 2: crossbar, 3: DC, 4: Multi

    /// <summary>
    /// Filled from PlayerPrefs or from the Graph profile; id also names the cached avatar file.
    /// </summary>
    string id = string.Empty, userName = string.Empty;
    /// <summary>
    /// Coins granted on the first successful login only, guarded by the gotLoginReward key.
    /// </summary>
    int fbConnectReward = 50;
    /// <summary>
    /// menuScene is true when any list prefab is assigned. tapInterval is true for one second after
    /// a first Escape press in the menu.
    /// </summary>
    bool menuScene, tapInterval;
    /// <summary>
    /// Indexed by sceneNum in setUserUI, so entry 0 must stay the challenge loader, 1 timeout and 2
    /// crossbar.
    /// </summary>
    System.Action[] showScoreMethods;
    /// <summary>
    /// Set when the server returns no records, and read later by noChallenge to choose the
    /// empty-list text per tab.
    /// </summary>
    bool noChal, noMyChal;
    /// <summary>
    /// False while the friends leaderboard is on screen; toggleScores relies on it to know which
    /// way to shift.
    /// </summary>
    bool isGlobal = false;

    public Text rankDCtxt; public GameObject getRewardDCBtn;
    /// <summary>
    /// Amount derived from the player's daily-challenge rank in getDCResultFromServer and paid by
    /// onGetRewardDC.
    /// </summary>
    int rewardDC;
    public Button newDCgame;
    public Text todayDCScoreTxt, serverTime;
    public GameObject DCUIcontainer, MultiUIcontainer;
    /// <summary>
    /// DCtoday and DCyesterday are date strings from the server used as once-per-day markers;
    /// DCparams is raw text handed to the challenge scene.
    /// </summary>
    string DCtoday, DCyesterday, DCparams;
    public Text MultiLastResultsTxt;
    public GameObject updateBtn;

    // Use this for initialization
    void Start () {
        // First-run defaults are written once; the welcome key marks them done, so later launches
        // keep the player's selections and coins.
        if (!PlayerPrefs.HasKey("welcome")) {
            PlayerPrefs.SetInt("coins", 867725562);
            PlayerPrefs.SetString("players", "sigurdsson");
            PlayerPrefs.SetString("fields", "vlines");
            PlayerPrefs.SetString("balls", "classic");
            PlayerPrefs.SetString("decors", "wales");
            PlayerPrefs.SetInt("p", 0);
            PlayerPrefs.SetInt("f", 0);
            PlayerPrefs.SetInt("b", 0);
            PlayerPrefs.SetInt("d", 0);
            PlayerPrefs.SetInt("welcome", 1);
        }

        // Order matches sceneNum 0, 1 and 2.
        showScoreMethods = new System.Action[] { showChallenges, showTimeoutScores, showCrossbarScores };

        // Best scores come from local prefs, not from the server.
        if (sceneNum == 1)
            bestScoreTxt.text = PlayerPrefs.GetFloat("timeoutScore") + string.Empty;
        else if (sceneNum == 2)
            bestScoreTxt.text = PlayerPrefs.GetInt("crossbarHighscore") + string.Empty;
        else if (sceneNum == 3) {
            onDCopen();
        } else if (sceneNum == 4) {
            onMultiOpen();
        }

        // The global list starts shifted 500 units right so only the friends list shows; this
        // matches isGlobal starting false, since toggleScores moves both lists by 500 in opposite
        // directions.
        if (sceneNum == 1 || sceneNum == 2 || sceneNum == 4) {
            globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x + 500, globalScoresContainerScroll.anchoredPosition.y);
        }

        // In such list scenes CheckFbInit skips setUserUI on start.
        if (scoreItem != null || challengeItem != null || scoreItemDC != null)
            menuScene = true;

        // Gives the first challenge request a lastCheck value; each reply in
        // getChallengesFromServer overwrites it.
        if (!PlayerPrefs.HasKey("lastCheck"))
            PlayerPrefs.SetString("lastCheck", "0");
        // Init completes asynchronously; both branches end in CheckFbInit, so the rest of setup
        // waits for the SDK.
        if (!FB.IsInitialized)
            FB.Init(OnInitComplete);
        else
            StartCoroutine(CheckFbInit());
    }
	
	// Update is called once per frame
	void Update () {
        // In game scenes Escape returns home. In the menu (sceneNum -1), the first press opens a
        // one-second window, and a second press inside it quits.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (sceneNum >= 0)
                loadHome();
            else if (tapInterval) {
                // Saves prefs before quitting so values written this session are flushed.
                PlayerPrefs.Save();
                Application.Quit();
            }
            else
                StartCoroutine(tapIntervalCounter());
        }
	}
    
    IEnumerator tapIntervalCounter()
    {
        tapInterval = true;
        yield return new WaitForSeconds(1);
        tapInterval = false;
    }
    
    void OnInitComplete()
    {
        StartCoroutine(CheckFbInit());
    }

    /// <summary>
    /// Yields once before touching the SDK, then logs a scene-specific analytics event and sets up
    /// the user UI.
    /// </summary>
    IEnumerator CheckFbInit()
    {
        yield return new WaitForSeconds(0);
        if (sceneNum == -1) {
            // ActivateApp and the launch event fire only while the launch counter is positive; it
            // is then reset to 0.
            if (PlayerPrefs.GetInt("launch") > 0) {
                FB.ActivateApp();
                FB.LogAppEvent("launch");
                PlayerPrefs.SetInt("launch", 0);
            }
        } else if (sceneNum == 0) {
            FB.LogAppEvent("challengeLaunch");
        } else if (sceneNum == 1) {
            FB.LogAppEvent("timeoutLaunch");
        } else if (sceneNum == 2) {
            FB.LogAppEvent("crossbarLaunch");
        }
        if (!PlayerPrefs.HasKey("firstLaunch")) {
            FB.LogAppEvent("firstLaunch");
            PlayerPrefs.SetInt("firstLaunch", 1);
        }

        // An SDK session without a stored userId is logged out, so the code only treats as logged
        // in a user whose id profileCallback saved.
        if (FB.IsLoggedIn && !PlayerPrefs.HasKey("userId"))
            FB.LogOut();
        if (FB.IsLoggedIn && PlayerPrefs.HasKey("userId")) {
            userName = PlayerPrefs.GetString("userName");
            id = PlayerPrefs.GetString("userId");
            myName.text = userName;
            myCoins.text = PlayerPrefs.GetInt("coins") + string.Empty;
            // In non-list scenes setUserUI fills in the avatar.
            if (!menuScene)
                setUserUI();
        } else {
            myName.text = LanguageManager.lang.not_connected;
            myCoins.text = PlayerPrefs.GetInt("coins") + string.Empty;
            // Which prompt appears depends on the scene: a connect button in plain scenes, or an
            // explanation for the empty challenge list or leaderboard. The leaderboard case
            // applies only when sceneNum is below 3.
            if (!menuScene)
                fbConnectBtn.SetActive(true);
            else if (challengeItem != null) {
                nothingTxt.text = LanguageManager.lang.connect_to_see_challenges;
                menuConnectBtn.SetActive(true);
            } else if (scoreItem != null && sceneNum < 3) {
                nothingTxt.text = LanguageManager.lang.connect_to_see_leaderboard;
                menuConnectBtn.SetActive(true);
            }
            // The reward badge stays visible until the one-time login reward has been paid.
            if (!PlayerPrefs.HasKey("gotLoginReward"))
                fbConnectRewardImg.SetActive(true);
        }
    }

    /// <summary>
    /// Any existing session is logged out first, so each call asks for a fresh login with these
    /// permissions.
    /// </summary>
    public void fbLogin()
    {
        if (FB.IsLoggedIn) {
            FB.LogOut();
        }

        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, result => {
            if (string.IsNullOrEmpty(result.Error)) {
                // Profile fields are requested here; profileCallback continues the login flow.
                FB.API("me?fields=id,first_name,email,gender,age_range", HttpMethod.GET, profileCallback);
                if (fbConnectBtn != null)
                    fbConnectBtn.SetActive(false);
            } else {
                Toast.show(LanguageManager.lang.error_internet);
            }
        });
    }

    /// <summary>
    /// Reads the profile and treats email as optional, replacing it with "notAvailable".
    /// </summary>
    void profileCallback(IGraphResult result)
    {
        if (result.Error == null) {
            FB.LogAppEvent("login");
            IDictionary<string, object> dict = result.ResultDictionary;
            id = dict["id"].ToString();
            userName = dict["first_name"].ToString();
            string mail = dict.ContainsKey("email") ? dict["email"].ToString() : "notAvailable";
            string gender = dict["gender"].ToString();
            IDictionary<string, object> age_range = (Dictionary<string, object>)dict["age_range"];
            string minAge = age_range.ContainsKey("min") ? age_range["min"].ToString() : string.Empty;
            // ageRange examples: min 18 and max 20 give "18-20", and min 21 with no max gives
            // "21+".
            string maxAge = age_range.ContainsKey("max") ? "-" + age_range["max"].ToString() : "+";
            string ageRange = minAge + maxAge;
            // Stored before setUserUI and the server calls, which read userId from prefs or the id
            // field.
            PlayerPrefs.SetString("userId", id);
            PlayerPrefs.SetString("userName", userName);
            setUserUI();

            // Every value is URL-escaped before being joined into the query string.
            string url = "https://game-server.example/FreeKickKings/funcs/addUser.php?id=" + WWW.EscapeURL(id) + "&name=" + WWW.EscapeURL(userName) + "&email=" + WWW.EscapeURL(mail) + "&gender=" + WWW.EscapeURL(gender) + "&ageRange=" + WWW.EscapeURL(ageRange);
            WWW www = new WWW(url);
            // WaitForLogin waits for the addUser reply before updateServerCoins runs, so the coin
            // upload follows the registration request.
            StartCoroutine(WaitForLogin(www));

            // Paid only once; the flag is written on every login, whether or not a reward was
            // paid.
            if (!PlayerPrefs.HasKey("gotLoginReward")) {
                coinsPanel.changeCoins(fbConnectReward);
            }
            PlayerPrefs.SetInt("gotLoginReward", 1);
        }
    }

    /// <summary>
    /// With an avatar image present, it shows the cached picture or downloads it. Without one,
    /// sceneNum 3 and above reload the scene so Start re-runs its login-gated setup, and 0–2 load
    /// their list.
    /// </summary>
    void setUserUI()
    {
        myName.text = userName;
        if (myAvatar != null) {
            // Cache file sits beside the data folder, named by user id, and is written by
            // getProfilePicFromServer.
            FileInfo fi = new FileInfo(Application.dataPath + "/../avatars/" + id);
            if (fi.Exists) {
                var fileData = File.ReadAllBytes(Application.dataPath + "/../avatars/" + id);
                // LoadImage resizes the texture to the image's own size, so 128x128 is only the
                // starting size.
                Texture2D pic = new Texture2D(128, 128, TextureFormat.RGB24, false);
                pic.LoadImage(fileData);
                myAvatar.sprite = Sprite.Create(pic, new Rect(0, 0, pic.width, pic.height), Vector2.zero);
            } else
                getProfilePic();
        } else {
            if (sceneNum >= 3)
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            else {
                // Reached only for sceneNum 0–2, which index showScoreMethods.
                showScoreMethods[sceneNum]();
                nothingTxt.text = string.Empty;
                menuConnectBtn.SetActive(false);
            }
        }
    }

    void getProfilePic()
    {
        // redirect=false makes the Graph API return JSON with data.url instead of the image, which
        // is then fetched separately.
        FB.API("me/picture?redirect=false&height=32&width=32", HttpMethod.GET, (result) => {
            if (result.Error == null) {
                IDictionary pictureInfo = result.ResultDictionary["data"] as IDictionary;
                string theUrl =  pictureInfo["url"].ToString();
                WWW www = new WWW(theUrl);
                StartCoroutine(getProfilePicFromServer(www));
            }
        }, null);
    }

    /// <summary>
    /// Deleting userId makes CheckFbInit treat the next start as disconnected; userName is left in
    /// prefs.
    /// </summary>
    public void resetPlayerUI()
    {
        myName.text = LanguageManager.lang.not_connected;
        myCoins.text = PlayerPrefs.GetInt("coins").ToString();
        myAvatar.sprite = defaultAvatar;
        fbConnectBtn.SetActive(true);
        FB.LogOut();
        PlayerPrefs.DeleteKey("userId");
    }

    /// <summary>
    /// On a download error the current sprite is kept and nothing is cached; on success the image
    /// is shown and saved as JPG under the user id.
    /// </summary>
    IEnumerator getProfilePicFromServer(WWW www)
    {
        yield return www;
        if (www.error != null)
            yield break;
        Texture2D tex = new Texture2D(32, 32, TextureFormat.RGB24, false);
        www.LoadImageIntoTexture(tex);
        myAvatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        
        byte[] bytes = tex.EncodeToJPG();
        File.WriteAllBytes(Application.dataPath + "/../avatars/" + id, bytes);
    }

    IEnumerator WaitForLogin(WWW www)
    {
        yield return www;
        StartCoroutine(updateServerCoins());
    }

    /// <summary>
    /// Sends the current local coin count; the reply is not read.
    /// </summary>
    IEnumerator updateServerCoins()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/updateCoins.php?idUser=" + id + "&coins=" + PlayerPrefs.GetInt("coins");
        WWW www = new WWW(url);
        yield return www;
    }

    /// <summary>
    /// My challenges load at once; friends' challenges wait for the friend list.
    /// </summary>
    public void showChallenges()           // 0
    {
        StartCoroutine(getMyChallengesFromServer());
        FB.API("me/friends", HttpMethod.GET, (result) => {
            if (result.Error == null) {
                IDictionary<string, object> dict = result.ResultDictionary;
                List<object> friendList = (List<object>)dict["data"];
                string[] ids = new string[friendList.Count];
                int j = 0;
                foreach (object friend in friendList) {
                    var entry = (Dictionary<string, object>)friend;
                    ids[j] = entry["id"].ToString();
                    j++;
                }
                // Sends the friend ids as one comma-separated list.
                StartCoroutine(getChallengesFromServer(Facebook.Unity.Utilities.ToCommaSeparateList(ids)));
            }
        }, null);
    }

    /// <summary>
    /// The reply holds, in order, the count of new challenges, a new lastCheck value, then one
    /// '*'-separated record per challenge. Example: "2_T_a_b_c" gives newChallenges 4, so the
    /// records at i=2 and i=3 are marked new and i=4 is not.
    /// </summary>
    IEnumerator getChallengesFromServer(string ids)
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getChallenges.php?ids=" + ids + "&lastCheck=" + PlayerPrefs.GetString("lastCheck");
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            int newChallenges = int.Parse(data[0]) + 2;
            // Stored right away, so the next request sends this value.
            PlayerPrefs.SetString("lastCheck", data[1]);

            if (data.Length > 2) {
                for (int i = 2; i < data.Length; i++) {
                    string[] challenge = data[i].Split('*');
                    GameObject go = Instantiate(challengeItem);
                    go.transform.SetParent(challengesContainer);
                    go.GetComponent<ChallengeItemScript>().initializeItem(challenge);
                    if (i < newChallenges)
                        go.GetComponent<ChallengeItemScript>().setNew();
                }
            } else { // == 2
                noChal = true;
                nothingTxt.text = LanguageManager.lang.no_challenges;
            }

        } else {
            nothingTxt.text = LanguageManager.lang.connection_required_challenges;
        }
    }

    /// <summary>
    /// Called with the tab being shown, and sets the empty-list text from the flags the loaders
    /// set.
    /// </summary>
    public void noChallenge(bool mine)
    {
        if (mine)
            nothingTxt.text = noMyChal ? LanguageManager.lang.no_my_challenges : string.Empty;
        else
            nothingTxt.text = noChal ? LanguageManager.lang.no_challenges : string.Empty;
    }

    /// <summary>
    /// Same reply format as the friends' challenges, but lastCheck is not updated and a failed
    /// request leaves the text unchanged.
    /// </summary>
    IEnumerator getMyChallengesFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getMyChallenges.php?id=" + PlayerPrefs.GetString("userId") + "&lastCheck=" + PlayerPrefs.GetString("lastCheck");
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            int newChallenges = int.Parse(data[0]) + 2;
            if (data.Length > 2) {
                for (int i = 2; i < data.Length; i++) {
                    string[] challenge = data[i].Split('*');
                    GameObject go = Instantiate(challengeItem);
                    go.transform.SetParent(myChallengesContainer);
                    go.GetComponent<ChallengeItemScript>().initializeItem(challenge);
                    if (i < newChallenges)
                        go.GetComponent<ChallengeItemScript>().setNew();
                }
            } else { // == 2
                noMyChal = true;
            }
        }
    }

    /// <summary>
    /// The player's own id is placed first so the friends leaderboard includes them. The global
    /// list is fetched only after the friend list succeeds.
    /// </summary>
    public void showTimeoutScores()           // 1
    {
        FB.API("me/friends", HttpMethod.GET, (result) => {
            if (result.Error == null) {
                IDictionary<string, object> dict = result.ResultDictionary;
                List<object> friendList = (List<object>)dict["data"];
                string[] ids = new string[friendList.Count];
                int j = 0;
                foreach (object friend in friendList) {
                    var entry = (Dictionary<string, object>)friend;
                    ids[j] = entry["id"].ToString();
                    j++;
                }
                StartCoroutine(getTimeoutScoresFromServer(PlayerPrefs.GetString("userId") + "," +
                    Facebook.Unity.Utilities.ToCommaSeparateList(ids)));
                StartCoroutine(getTimeoutGlobalScoresFromServer());
            }
        }, null);
    }

    /// <summary>
    /// Field 0 is skipped, and each later field is a '*'-separated record. The loop index becomes
    /// the rank, so "x_a*1_b*2" yields rank 1 for a and rank 2 for b.
    /// </summary>
    IEnumerator getTimeoutScoresFromServer(string ids)
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getTimeoutScores.php?ids=" + ids;
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            if (data.Length > 0) {
                for (int i = 1; i < data.Length; i++) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(ScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeTimeoutItem(i, score);
                }
            }
        } else {
            nothingTxt.text = LanguageManager.lang.connection_required_leaderboard;
        }
    }

    /// <summary>
    /// Same format as the friends' list; a failure shows no message.
    /// </summary>
    IEnumerator getTimeoutGlobalScoresFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getTimeoutGlobalScores.php";
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            if (data.Length > 0) {
                for (int i = 1; i < data.Length; i++) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(globalScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeTimeoutItem(i, score);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as showTimeoutScores but for crossbar scores.
    /// </summary>
    public void showCrossbarScores()           // 2
    {
        FB.API("me/friends", HttpMethod.GET, (result) => {
            if (result.Error == null) {
                IDictionary<string, object> dict = result.ResultDictionary;
                List<object> friendList = (List<object>)dict["data"];
                string[] ids = new string[friendList.Count];
                int j = 0;
                foreach (object friend in friendList) {
                    var entry = (Dictionary<string, object>)friend;
                    ids[j] = entry["id"].ToString();
                    j++;
                }
                StartCoroutine(getCrossbarScoresFromServer(PlayerPrefs.GetString("userId") + "," + 
                    Facebook.Unity.Utilities.ToCommaSeparateList(ids)));
                StartCoroutine(getCrossbarGlobalScoresFromServer());
            }
        }, null);
    }

    /// <summary>
    /// Same parsing as the timeout list, using the crossbar item layout.
    /// </summary>
    IEnumerator getCrossbarScoresFromServer(string ids)
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getCrossbarScores.php?ids=" + ids;
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            if (data.Length > 0) {
                for (int i = 1; i < data.Length; i++) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(ScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeCrossbarItem(i, score);
                }
            }
        } else {
            nothingTxt.text = LanguageManager.lang.connection_required_leaderboard;
        }
    }
    
    IEnumerator getCrossbarGlobalScoresFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/getCrossbarGlobalScores.php";
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            string[] data = www.text.Split('_');
            if (data.Length > 0) {
                for (int i = 1; i < data.Length; i++) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(globalScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeCrossbarItem(i, score);
                }
            }
        }
    }

    // Exception for DC Scene
    public void onDCopen()           // 3
    {
        // Needs both a stored userId and an active SDK session; the result and params requests
        // then run in parallel.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("userId")) && FB.IsLoggedIn) {
            StartCoroutine(getDCResultFromServer());
            StartCoroutine(getDCDataFromServer());
        } else {
            nothingTxt.text = LanguageManager.lang.facebook_required_DC;
            menuConnectBtn.SetActive(true);
            DCUIcontainer.SetActive(false);
        }
    }
    
    /// <summary>
    /// Reply fields are server time, today's date, yesterday's date, the player's rank, then one
    /// record per entry. The record at i=4 is shown as rank 1 (i-3).
    /// </summary>
    IEnumerator getDCResultFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/DC.php?op=result&userId=" + PlayerPrefs.GetString("userId");
        WWW www = new WWW(url);

        yield return www;

        if (String.IsNullOrEmpty (www.error)) {
            string[] data = www.text.Split('_');
            serverTime.text = "Server Time: " + data[0];

            DCtoday = data[1];
            DCyesterday = data[2];

            int rank = int.Parse(data[3]);

            rankDCtxt.text = rank.ToString();
            bool rewardable = false;
            // Reward tiers: rank 1 gives 2000, rank 2 gives 1500, ranks 3–10 give 1000 and ranks
            // 11–20 give 500. Above 20 there is no reward button.
            if (rank == 1) {
                rewardDC = 2000;
                rewardable = true;
            } else if (rank == 2) {
                rewardDC = 1500;
                rewardable = true;
            } else if (rank <= 10) {
                rewardDC = 1000;
                rewardable = true;
            } else if (rank <= 20) {
                rewardDC = 500;
                rewardable = true;
            }
            // The button shows only if yesterday's reward has not been claimed; onGetRewardDC
            // records the claimed date in lastDCRewardDate.
            if (!DCyesterday.Equals(PlayerPrefs.GetString("lastDCRewardDate")) && rewardable)
                getRewardDCBtn.SetActive(true);
            // A stored lastDCGame equal to today keeps the new-game button as it is and shows the
            // stored DCScore instead.
            if (!DCtoday.Equals(PlayerPrefs.GetString("lastDCGame")))
                newDCgame.interactable = true;
            else {
                todayDCScoreTxt.text = "Your Score Today: " + PlayerPrefs.GetFloat("DCScore");
            }
            if (data.Length > 4) {
                for (int i = 4; i < data.Length; ++i) {
                    string[] record = data[i].Split('*');
                    GameObject go = Instantiate(scoreItemDC);
                    go.transform.SetParent(ScoresContainer);
                    go.GetComponent<DCScoreItemScript>().initializeItem(i-3, record);
                }
            }

        } else {
            nothingTxt.text = LanguageManager.lang.connection_required_DC;
            DCUIcontainer.SetActive(false);
        }
    }

    /// <summary>
    /// Kept raw for onNewDCgame; if the request fails DCparams stays unset.
    /// </summary>
    IEnumerator getDCDataFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/DC.php?op=params";
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
            DCparams = www.text;
    }

    /// <summary>
    /// Multiplayer setup starts with the version check.
    /// </summary>
    public void onMultiOpen()           // 4
    {
        Debug.Log("application version: " + Application.version);
        StartCoroutine(checkVersion());
    }

    /// <summary>
    /// The server's version string must equal Application.version exactly. On a mismatch the update
    /// button is shown. After a match, the same login gate as the daily challenge applies.
    /// </summary>
    IEnumerator checkVersion()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/Multiplayer.php?op=getCurrentVersion";
        WWW www = new WWW(url);
        yield return www;
        
        if (www.error == null) {
            if (www.text.Equals(Application.version)) {
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString("userId")) && FB.IsLoggedIn)
                    showMultiScores();
                else {
                    nothingTxt.text = LanguageManager.lang.facebook_required_Multi;
                    menuConnectBtn.SetActive(true);
                    MultiUIcontainer.SetActive(false);
                }
            } else {
                nothingTxt.text = LanguageManager.lang.update_required;
                updateBtn.SetActive(true);
                MultiUIcontainer.SetActive(false);
            }
        } else {
            nothingTxt.text = LanguageManager.lang.connection_required_DC;
            MultiUIcontainer.SetActive(false);
        }
        
    }

    public void showMultiScores()
    {
        // Global scores and last results start at once; friends' scores wait for the friend list.
        // All lists use the crossbar item layout.
        StartCoroutine(getMultiGlobalScoresFromServer());
        StartCoroutine(getMultiLastResultsFromServer());
        FB.API("me/friends", HttpMethod.GET, (result) => {
            if (result.Error == null) {
                IDictionary<string, object> dict = result.ResultDictionary;
                List<object> friendList = (List<object>)dict["data"];
                string[] ids = new string[friendList.Count];
                int j = 0;
                foreach (object friend in friendList) {
                    var entry = (Dictionary<string, object>)friend;
                    ids[j] = entry["id"].ToString();
                    j++;
                }
                StartCoroutine(getMultiScoresFromServer(PlayerPrefs.GetString("userId") + "," + Facebook.Unity.Utilities.ToCommaSeparateList(ids)));
            }
        }, null);
    }
    
    /// <summary>
    /// Same parsing as the other leaderboards, but a failure shows a toast instead of setting
    /// nothingTxt.
    /// </summary>
    IEnumerator getMultiScoresFromServer(string ids)
    {
        string url = "http://game-server.example/FreeKickKings/funcs/Multiplayer.php?op=getScores&ids=" + ids;
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null) {
            string[] data = www.text.Split('_');

            if (data.Length > 0) {
                for (int i = 1; i < data.Length; ++i) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(ScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeCrossbarItem(i, score);
                }
            }
        } else {
            Toast.show(LanguageManager.lang.connection_required_leaderboard);
        }
    }
    
    IEnumerator getMultiGlobalScoresFromServer()
    {
        string url = "http://game-server.example/FreeKickKings/funcs/Multiplayer.php?op=getGlobalScores";
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null) {
            string[] data = www.text.Split('_');
            if (data.Length > 0) {
                for (int i = 1; i < data.Length; ++i) {
                    string[] score = data[i].Split('*');
                    GameObject go = Instantiate(scoreItem);
                    go.transform.SetParent(globalScoresContainer);
                    go.GetComponent<ScoreItemScript>().initializeCrossbarItem(i, score);
                }
            }
        }
    }
    // End Exception
    
    IEnumerator getMultiLastResultsFromServer()
    {
        Debug.Log("userID: " + PlayerPrefs.GetString("userId"));
        // The reply text is shown as it arrives, without parsing.
        string url = "http://game-server.example/FreeKickKings/funcs/Multiplayer.php?op=getLastResults&id=" + PlayerPrefs.GetString("userId");
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            Debug.Log("getMultiLastResultsFromServer: " + www.text);
            MultiLastResultsTxt.text = www.text;
        } else {
            Debug.Log("getMultiLastResultsFromServer ERROR: " + www.error);
        }
    }
    
    /// <summary>
    /// Only waits for the request; no result is read.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
    }

    public void loadHome()
    {
        SceneManager.LoadScene("home");
    }

    /// <summary>
    /// Pays the computed reward and stores DCyesterday, so the check in getDCResultFromServer hides
    /// the button on later opens that day.
    /// </summary>
    public void onGetRewardDC()
    {
        coinsPanel.changeCoins(rewardDC);
        PlayerPrefs.SetString("lastDCRewardDate", DCyesterday);
        getRewardDCBtn.SetActive(false);
    }

    /// <summary>
    /// Passes today's date and the raw params to the challenge scene through PlayerPrefs, with
    /// three retries, before loading it.
    /// </summary>
    public void onNewDCgame()
    {
        PlayerPrefs.SetString("currentDCRewardDate", DCtoday);
        PlayerPrefs.SetString("currentDCparams", DCparams);
        PlayerPrefs.SetInt("tryAgainLeft", 3);
        SceneManager.LoadScene("DCScene");
    }

    /// <summary>
    /// Moves both lists 500 units in opposite directions. Starting with friends at x and global at
    /// x+500, one toggle puts friends at x+500 and global at x; a second toggle restores them.
    /// </summary>
    public void toggleScores()
    {
        if (isGlobal) {
            ScoresContainerScroll.anchoredPosition = new Vector2(ScoresContainerScroll.anchoredPosition.x - 500, ScoresContainerScroll.anchoredPosition.y);
            globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x + 500, globalScoresContainerScroll.anchoredPosition.y);
            leaderboardToggle.sprite = leaderboardToggleFriends;
        } else {
            ScoresContainerScroll.anchoredPosition = new Vector2(ScoresContainerScroll.anchoredPosition.x + 500, ScoresContainerScroll.anchoredPosition.y);
            globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x - 500, globalScoresContainerScroll.anchoredPosition.y);
            leaderboardToggle.sprite = leaderboardToggleGlobal;
        }
        isGlobal = !isGlobal;
    }
}
