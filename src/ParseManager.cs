/*
 * Keeps the game's player data in step with a Parse backend through one persistent Unity object.
 * At startup it logs in anonymously, using the device identifier as the username and signing up
 * when the login fails, and retries every ten seconds until it succeeds. A Facebook login can
 * replace that session. After login it merges server and local progress (guns, level, best score,
 * pay state) into DataManager and saves the user back. It also downloads a newer levels file when
 * the server holds a higher version, and fetches server config whose values overwrite DataManager
 * settings. Bool flags shared by the coroutines stop duplicate work and end the retry loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System;
using DG.Tweening;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.UI;
using UnityEngine.Events;
using ParseObject = Parse.ParseObject;

public class ParseManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Start, so a method that reads dm before Start has run sees null.
    /// </summary>
    DataManager dm;
    const string ParseConfigTable = "ServerConfig";
    const string kGunsSave = "UserGuns";
    const string kLootBoxSave = "UserLootBox";

    /// <summary>
    /// Field names on the user object. kPurchasesParseKey is used both as the class name of
    /// purchase records and as the list field on the user that holds them.
    /// </summary>
    const string kFBIDParseKey = "FBID";
    const string kGunsParseKey = "Guns";
    const string kLvlParseKey = "Level";
    const string ParseTableID = "User";
    const string kNickParseKey = "Nickname";
    const string kPushTokenParseKey = "PushToken";
    const string kOneSignalUserIDParseKey = "OneSignalUserID";
    const string kScoreParseKey = "GlobalScore";
    const string kDeviceParseKey = "Device";
    const string kPayStateParseKey = "UserPayState";
    const string kPurchasesParseKey = "Purchases";

    const string kPayStateSubscription = "Subscription";
    const string kPayStatePaying = "Paying";
    const string kPayStateNotPaying = "NotPaying";

    /// <summary>
    /// All anonymous accounts share this fixed password, so the device-based username alone tells
    /// them apart.
    /// </summary>
    const string kParseAnonPass = "ANON_USER_PASSWORD";
    [HideInInspector]
    public string oneSignalUserID;
    [HideInInspector]
    public string oneSignalPushToken;
    [HideInInspector]
    public string gameNickname;
    /// <summary>
    /// Set by the first instance in Awake and kept across scene loads.
    /// </summary>
    public static ParseManager instance = null;

    [Header("Notify update")]
    public UnityEvent onScoreUpdated;

    /// <summary>
    /// Object ID of the row in the "Levels" class that LoadLevelsFileFromServerCoroutine reads.
    /// </summary>
    public string levelsFileObjectID = "VbeiZfwoSY";

    /// <summary>
    /// Starts as the cached ParseConfig.CurrentConfig from Awake and is replaced when a fetch
    /// succeeds; every Get*Value helper reads from it.
    /// </summary>
    [HideInInspector]
    public ParseConfig config;
    /// <summary>
    /// Raised by UpdUserProgress after the merged values are written to the user, before the save
    /// has finished.
    /// </summary>
    public static event Action OnUserProgressUpdated;

    public bool trackAppOpen = true;
    private bool _loggedAsFB;
    public bool LoggedAsFB { get { return _loggedAsFB; } }
    private bool _loggedAsAnon;
    public bool LoggedAsAnon { get { return _loggedAsAnon; } }

    private bool _savingProgress;
    private bool _updatingPageNumbers;
    private bool _fetchingProgress;
    /// <summary>
    /// Stops UpdateParseConfigFromServer from starting a second fetch, and is the loop condition of
    /// FetchParseConfigRoutine; only a successful fetch clears it.
    /// </summary>
    private bool _fetchingConfig;

    private bool _updatingFriendsData;
    public const string kParseFBFriendsInfoUpdated = "ParseFBFriendsInfoUpdated";

    private bool _updatingStatData;
    /// <summary>
    /// While true, the anonymous login loop stops at its next condition check. The Facebook loop
    /// keeps retrying until a login succeeds and clears it.
    /// </summary>
    private bool _tryingToLoginWithFB;
    /// <summary>
    /// Kept so AddNewUserData and UpdateExistingUserScoreData can write the Facebook ID onto the
    /// user after login.
    /// </summary>
    private string _fbID;
    
    private const string kParseGlobalDataCacheKey = "ParseGlobalDataCache";
    private const string kParseFriendsDataCacheKey = "ParseFriendsDataCache";
    
    private bool _gotProgress;
    public bool GotProgress { get { return _gotProgress; } }
    private int[] _playersByPage;
    /// <summary>
    /// Lets the Facebook login path skip the config fetch when an earlier fetch already succeeded.
    /// </summary>
    private bool _gotConfig = false;
    /// <summary>
    /// Lets only one purchase record save at a time; SavePurchaseObjectToUser waits while it is
    /// set.
    /// </summary>
    private bool _savingPurchaseObject;

    #region Unity
    /// <summary>
    /// Only the first instance survives: later copies destroy themselves before DontDestroyOnLoad,
    /// so instance stays the same across scenes. The device ID and model are read once here and
    /// used later as the anonymous username and the user's Device field.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        config = ParseConfig.CurrentConfig;

        DeviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        DeviceModel = SystemInfo.deviceModel;
    }

    void Start()
    {
        dm = DataManager.instance;

        // Sends the app-open analytics event without waiting for its result.
        if (trackAppOpen)
            ParseAnalytics.TrackAppOpenedAsync();
    }

    public void LoginAnon()
    {
        LoginAsAnonUser();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
    #endregion

    #region Log
    public void LoginAsAnonUser()
    {
        Log.Green("PM: Trying to login anonymously");
        StartCoroutine(LoginAsAnonUserRoutine());
    }

    /// <summary>
    /// Each pass first tries to log in. On any fault it treats the account as missing, signs up
    /// with the same credentials and logs in again. On success it merges progress and checks for a
    /// new levels file. A failed pass waits ten seconds and repeats. The loop ends when a login of
    /// either kind succeeds or a Facebook login has started.
    /// </summary>
    IEnumerator LoginAsAnonUserRoutine()
    {
        while (!_loggedAsAnon && !_loggedAsFB && !_tryingToLoginWithFB)
        {
            Log.Green("PM: Starting login async task");
            var loginTask = ParseUser.LogInAsync(GetAnonUserName(), kParseAnonPass);
            // Polling once per frame keeps the code after the task on Unity's main thread, where
            // the DataManager and coroutine calls below run.
            while (!loginTask.IsCompleted)
            {
                yield return null;
            }
            Log.Green("PM: Ended login async task");

            if (loginTask != null && !loginTask.IsFaulted)
            {
                Log.Green("PM: Logged as Anonymous user");
                _loggedAsAnon = true;
                UpdUserProgress();
                LoadLevelsFileFromServer();
            }
            else
            {
                // Any login fault lands here, including network errors, not only a missing
                // account.
                Log.Green("PM: Canonnot login with Anonymous user, trying SignUp");
                ParseUser user = new ParseUser()
                {
                    Username = GetAnonUserName(),
                    Password = kParseAnonPass
                };
                var signUpTask = user.SignUpAsync();

                while (!signUpTask.IsCompleted)
                {
                    yield return null;
                }

                if (!signUpTask.IsFaulted)
                {
                    Log.Green("PM: Signed up as Anonymous user");
                    var loginTask2 = ParseUser.LogInAsync(GetAnonUserName(), kParseAnonPass);
                    while (!loginTask2.IsCompleted)
                    {
                        yield return null;
                    }
                    if (!loginTask2.IsFaulted)
                    {
                        Log.Green("PM: Logged as Anonymous user after signup");
                        _loggedAsAnon = true;
                        UpdUserProgress();
                        LoadLevelsFileFromServer();
                    }
                    else
                        Debug.Log("PM: Cannot login with Anonymous user after signup,- " + loginTask2.Exception.ToString());
                }
                else
                    Debug.Log("PM: Cannot sign up with Anonymous user - " + signUpTask.Exception.ToString());
            }
            if (!_loggedAsAnon && !_loggedAsFB)
            {
                Log.Green("PM: Cant login as anonimous, will retry in 10 sec");
                yield return new WaitForSeconds(10f);
            }
        }
        // Config is fetched here only when the loop ended through anonymous login; the Facebook
        // path fetches its own.
        if (_loggedAsAnon)
        {
            UpdateParseConfigFromServer();
        }
    }

    public void LoginWithFacebookUser(string fbID, string accessToken)
    {
        // The log-out is fired without waiting; clearing the flag plus setting
        // _tryingToLoginWithFB below stops the anonymous retry loop.
        if (LoggedAsAnon)
        {
            Log.Green("PM: Already logged as Anonymous user - logging out");
            ParseUser.LogOutAsync();
            _loggedAsAnon = false;
        }

        _fbID = fbID;
        _tryingToLoginWithFB = true;
        StartCoroutine(LoginWithFacebookUserRoutine(fbID, accessToken));
    }

    /// <summary>
    /// Retries every ten seconds until the Facebook login succeeds, asking for a session that
    /// expires seven days from now. On success the presence of the FBID field decides whether the
    /// account is treated as returning or new; either branch ends by merging progress and saving
    /// the user.
    /// </summary>
    IEnumerator LoginWithFacebookUserRoutine(string fbID, string accessToken)
    {
        while (!_loggedAsFB && _tryingToLoginWithFB)
        {
            var loginTask = ParseFacebookUtils.LogInAsync(fbID, accessToken, DateTime.Now.AddDays(7));
            yield return new WaitUntil(() => loginTask.IsCompleted);
            if (!loginTask.IsFaulted)
            {
                Log.Green("PM: Logged in with FB");
                _loggedAsFB = true;
                dm.userFBLogged = true;
                _tryingToLoginWithFB = false;
                ParseUser user = loginTask.Result;

                if (user != null)
                {
                    // An FBID field means the account was set up by an earlier Facebook login;
                    // without it the account gets its initial fields.
                    if (user.ContainsKey(kFBIDParseKey))
                    {
                        Log.Green("PM: Existing FB user detected");
                        yield return StartCoroutine(UpdateExistingUserScoreData());
                    }
                    else
                    {
                        Log.Green("PM: New FB user created");
                        yield return StartCoroutine(AddNewUserData());
                    }
                }
            }
            else
            {
                ParseException e = (ParseException)loginTask.Exception.InnerExceptions[0];
                Log.Green("PM: FB login error: " + e.Message + " code:" + e.Code);
            }
            if (!_loggedAsFB && _tryingToLoginWithFB)
            {
                Log.Green("PM: Cant login as FB, will retry in 10 sec");
                yield return new WaitForSeconds(10f);
            }
        }
        yield return null;

        // The levels-file check runs after every Facebook login, while the config fetch runs only
        // if none has succeeded yet.
        if(!_gotConfig)
        {
            UpdateParseConfigFromServer();
        }

        LoadLevelsFileFromServer();
    }

    /// <summary>
    /// Fills the new account with the Facebook ID, the local pay state, the device model and any
    /// push identifiers already known. It then saves with retries and runs UpdUserProgress, which
    /// merges progress and saves a second time.
    /// </summary>
    IEnumerator AddNewUserData()
    {
        ParseUser user = ParseUser.CurrentUser;
        user[kFBIDParseKey] = _fbID;
        user[kPayStateParseKey] = dm.userPaying;
        user[kDeviceParseKey] = DeviceModel;
        if (oneSignalUserID != null)
        {
            user[kOneSignalUserIDParseKey] = oneSignalUserID;
        }
        if (oneSignalPushToken != null)
        {
            user[kPushTokenParseKey] = oneSignalPushToken;
        }
        Log.Green("PM: AddNewUserData()");

        yield return StartCoroutine(CreateNewParseObjectCoroutine(user));
        user[kFBIDParseKey] = _fbID;

        UpdUserProgress();
        yield return null;
    }

    /// <summary>
    /// Nothing is saved here; UpdUserProgress saves the user. Example: local 120, server 150 sets
    /// the local best to 150; local 200, server 150 writes 200 and the push identifiers to the
    /// user; equal scores change nothing.
    /// </summary>
    IEnumerator UpdateExistingUserScoreData()
    {
        ParseUser user = ParseUser.CurrentUser;

        user[kFBIDParseKey] = _fbID;

        int localScore = dm.bestScore;
        int serverScore = user.ContainsKey(kScoreParseKey) ? user.Get<int>(kScoreParseKey) : 0;

        if (serverScore > localScore)
        {
            dm.UpdateBestScore(serverScore);
            Log.Green("PM: Local score updated from server");
        }
        else if (localScore > serverScore)
        {
            user[kScoreParseKey] = localScore;
            if (oneSignalUserID != null)
            {
                user[kOneSignalUserIDParseKey] = oneSignalUserID;
            }
            if (oneSignalPushToken != null)
            {
                user[kPushTokenParseKey] = oneSignalPushToken;
            }
        }

        UpdUserProgress();

        yield return null;
    }

    /// <summary>
    /// Saves the user, retrying every ten seconds until it succeeds; _fetchingProgress stays true
    /// meanwhile. A null or unauthenticated user returns at once without touching either flag.
    /// </summary>
    IEnumerator CreateNewParseObjectCoroutine(ParseUser user)
    {
        Log.Green("PM: New");
        if (user != null && user.IsAuthenticated)
        {
            _gotProgress = false;
            _fetchingProgress = true;
            bool allSaved = false;
            do
            {
                Task userSaveTask = user.SaveAsync();
                yield return new WaitUntil(() => userSaveTask.IsCompleted);
                if (!userSaveTask.IsFaulted)
                {
                    _gotProgress = true;
                    _fetchingProgress = false;
                    allSaved = true;
                    Log.Green("PM: New progress object saved with user");
                }
                else
                {
                    Log.Red("PM: User with new progress object save error, will retry: " + userSaveTask.Exception.InnerExceptions[0].Message);
                }
                if (!allSaved)
                {
                    yield return new WaitForSeconds(10f);
                }
            }
            while (!allSaved);
        }
    }


    /// <summary>
    /// Merges the user's stored progress with DataManager and saves the result. The higher level is
    /// written to both sides. The higher score is written only to the user, since dm.bestScore is
    /// left unchanged here. Pay state, once true on either side, becomes true on both. Example:
    /// server level 5, local 3 gives curLvl 5 and Level 5. With no authenticated user nothing
    /// happens.
    /// </summary>
    public void UpdUserProgress()
    {
        ParseUser user = ParseUser.CurrentUser;

        if (user != null && user.IsAuthenticated)
        {

            string serverGuns = user.ContainsKey(kGunsParseKey) ? user.Get<string>(kGunsParseKey) : string.Empty;
            string newGuns = MergeGuns(serverGuns);
            int lvl = user.ContainsKey(kLvlParseKey) ? user.Get<int>(kLvlParseKey) : 0;
            int score = user.ContainsKey(kScoreParseKey) ? user.Get<int>(kScoreParseKey) : 0;
            bool paying = user.ContainsKey(kPayStateParseKey) ? user.Get<bool>(kPayStateParseKey) : false;

            if (lvl > dm.curLvl)
            {
                dm.curLvl = lvl;
            };

            user[kGunsParseKey] = newGuns;
            user[kLvlParseKey] = dm.curLvl;
            user[kScoreParseKey] = score > dm.bestScore ? score : dm.bestScore;

            if (paying || dm.userPaying)
            {
                user[kPayStateParseKey] = true;
                dm.userPaying = true;
            }
            else
            {
                user[kPayStateParseKey] = false;
            };

            if (OnUserProgressUpdated != null)
            {
                OnUserProgressUpdated.Invoke();
            }

            // The save retries in the background; the event above has already fired before it
            // completes.
            StartCoroutine(SaveUserRoutine(user));
        }

    }

    /// <summary>
    /// Builds the merged list as an element-wise max. Its length always follows dm.allGuns: extra
    /// server entries are dropped and missing ones count as 0. Example: server "1,0,3" with local
    /// [0,2,1,0] gives [1,2,3,0] and returns "1,2,3,0". A non-numeric entry makes int.Parse throw.
    /// </summary>
    string MergeGuns(string server)
    {
        string[] serverGuns = server.Split(new[] { ',' });
        // A split of length one is discarded, so an empty string, or a single value with no comma
        // such as "4", counts as no server data.
        if (serverGuns.Length == 1)
            serverGuns = new string[0];

        List<int> newGuns = new List<int>();
        for (int i = 0; i < dm.allGuns.Count; i++) //merge, choose bigger
        {
            int localGun = dm.allGuns[i];
            int serverGun = i < serverGuns.Length ? int.Parse(serverGuns[i]) : 0;
            if (localGun > serverGun)
            {
                newGuns.Add(localGun);
            }
            else
            {
                newGuns.Add(serverGun);
            }
        }
        var gunsStr = newGuns.Select(i => i.ToString()).ToArray();

        dm.allGuns = newGuns;
        return string.Join(",", gunsStr);
    }
    
    /// <summary>
    /// Same merge as MergeGuns, except that a missing server entry counts as -1, so a local -1 is
    /// kept. Example: server "3,0" with local [2,5,-1] gives [3,5,-1].
    /// </summary>
    string MergeLvls(string server)
    {
        string[] serverLvls = server.Split(new[] { ',' });
        if (serverLvls.Length == 1)
            serverLvls = new string[0];

        List<int> newLvls = new List<int>();
        for (int i = 0; i < dm.allLvls.Count; i++) //merge, choose bigger
        {
            int localLvl = dm.allLvls[i];
            int serverLvl = i < serverLvls.Length ? int.Parse(serverLvls[i]) : -1;
            if (localLvl > serverLvl)
            {
                newLvls.Add(localLvl);
            }
            else
            {
                newLvls.Add(serverLvl);
            }
        }
        var lvlsStr = newLvls.Select(i => i.ToString()).ToArray();
        dm.allLvls = newLvls;
        return string.Join(",", lvlsStr);
    }

    /// <summary>
    /// Makes one save attempt and only logs the outcome; there is no retry.
    /// </summary>
    IEnumerator SaveObjectRoutine(ParseObject obj)
    {
        Task pObjSaveTask = obj.SaveAsync();
        yield return new WaitUntil(() => pObjSaveTask.IsCompleted);
        if (!pObjSaveTask.IsFaulted)
        {
            Log.Green("PM: OBJSaved ");
        }
        else
        {
            Log.Green("PM: OBJNotSaved ");
        }
    }

    /// <summary>
    /// Saves the user, retrying every ten seconds until it succeeds; a null user ends at once.
    /// Nothing guards against several of these running at the same time for the same user.
    /// </summary>
    IEnumerator SaveUserRoutine(ParseUser obj)
    {
        bool updated = false;
        if (obj == null)
            updated = true;
        while (!updated)
        {
            Task userSaveTask = obj.SaveAsync();
            yield return new WaitUntil(() => userSaveTask.IsCompleted);
            if (!userSaveTask.IsFaulted)
            {
                updated = true;
            }
            if (!updated)
                yield return new WaitForSeconds(10f);
        }
    }

    #endregion

    #region Levels
    void LoadLevelsFileFromServer()
    {
        ParseUser user = ParseUser.CurrentUser;

        // The levels row is read only with an authenticated session.
        if (user != null && user.IsAuthenticated)
        {
            StartCoroutine(LoadLevelsFileFromServerCoroutine());
        }
    }

    /// <summary>
    /// Downloads the levels file only when the row has a Version field greater than
    /// dm.levelsFileIndex and a LevelsFile attachment. A query fault or a missing field ends the
    /// routine silently.
    /// </summary>
    IEnumerator LoadLevelsFileFromServerCoroutine()
    {
        var query = ParseObject.GetQuery("Levels");
        var task = query.GetAsync(levelsFileObjectID);
        yield return new WaitUntil(() => task.IsCompleted);

        if (!task.IsFaulted)
        {
            ParseObject levelFile = task.Result;

            int v;
            var verSuccess = levelFile.TryGetValue<int>("Version", out v);
            if (verSuccess && v > DataManager.instance.levelsFileIndex)
            {
                Debug.Log("FILE!");
                ParseFile f;
                var fileSuccess = levelFile.TryGetValue<ParseFile>("LevelsFile", out f);
                if (fileSuccess)
                {
                    string url = f.Url.AbsoluteUri;
                    StartCoroutine(ProcessLevelsFileURL(url, v));
                }
            }
        }
    }
    /// <summary>
    /// The stored index advances only after a successful download, so a failed download is tried
    /// again the next time the version check runs.
    /// </summary>
    IEnumerator ProcessLevelsFileURL(string url, int ver)
    {
        WWW textRequest = new WWW(url);
        yield return textRequest;

        if (textRequest.isDone && string.IsNullOrEmpty(textRequest.error))
        {
            dm.levelsFileIndex = ver;
            dm.UpdateLevels(textRequest.text);
        }
        else {
            Log.Green("PM: Error loading new levels file");
        }
        textRequest.Dispose();

    }
    #endregion
    #region Config

    /// <summary>
    /// Starts a fetch only when a session exists and no fetch is running.
    /// </summary>
    public void UpdateParseConfigFromServer()
    {
        if(!_fetchingConfig)
        {
            if (LoggedAsAnon || LoggedAsFB)
            {
                _fetchingConfig = true;
                Log.Green("PM: Trying to fetch config");
                StartCoroutine(FetchParseConfigRoutine());
            }
        }
    }
    #endregion

    /// <summary>
    /// Marks the user as paying on the user object, which is saved later by
    /// SavePurchaseObjectToUser. It then records the amount, currency code, product ID, current
    /// coins, OS and local time as a separate object. dm.userPaying is not changed here. With no
    /// current user nothing is recorded.
    /// </summary>
    public void RegisterPurchase(float sum, string code, string inappid)
    {

        ParseUser user = ParseUser.CurrentUser;
        if (user != null)
        {
            user[kPayStateParseKey] = true;
            ParseObject purchaseObj = new ParseObject(kPurchasesParseKey);
            purchaseObj["sum"] = sum;
            purchaseObj["currency"] = code;
            purchaseObj["inappid"] = inappid;
            purchaseObj["coins"] = dm.curCoins;
            purchaseObj["OS"] = SystemInfo.operatingSystem;
            purchaseObj["localdate"] = DateTime.Now;
            StartCoroutine(SavePurchaseObjectToUser(user, purchaseObj));
        }
    }

    /// <summary>
    /// Waits in ten-second steps while another purchase is saving. The flag is tested and set with
    /// no yield in between, so two coroutines can't both pass. The purchase object is saved first
    /// so it has an ObjectId. Only then is it added to the user's list and the user saved, which
    /// also stores the pay state. Neither save is retried.
    /// </summary>
    IEnumerator SavePurchaseObjectToUser(ParseUser user, ParseObject purchaseObject)
    {
        while (_savingPurchaseObject)
        {
            yield return new WaitForSeconds(10);
        }
        _savingPurchaseObject = true;
        Task pObjSaveTask = purchaseObject.SaveAsync();
        yield return new WaitUntil(() => pObjSaveTask.IsCompleted);
        _savingPurchaseObject = false;
        if (!pObjSaveTask.IsFaulted)
        {
            Log.Green("PM: Purchase object saved " + purchaseObject.ObjectId);
            user.AddToList(kPurchasesParseKey, purchaseObject);
            Task userWithPurchaseSaved = user.SaveAsync();
            yield return new WaitUntil(() => userWithPurchaseSaved.IsCompleted);
            if (!userWithPurchaseSaved.IsFaulted)
            {
                Log.Green("PM: User with purchase saved");
            }
            else
            {
                Log.Green("PM: User with purchase save error");
            }
        }
        else
        {
            Log.Green("PM: Purchase object not saved " + pObjSaveTask.Exception.InnerExceptions[0].Message);
        }
    }

    /// <summary>
    /// On success it clears the flag, keeps the result and applies it; the loop still waits ten
    /// seconds once more before it exits. On failure it falls back to the cached config and tries
    /// again after ten seconds.
    /// </summary>
    IEnumerator FetchParseConfigRoutine()
    {
        while (_fetchingConfig)
        {
            var t = ParseConfig.GetAsync();
            while (!t.IsCompleted)
            {
                yield return null;
            }
            if (!t.IsFaulted)
            {
                _fetchingConfig = false;
                Log.Green("PM: Game config object loaded");
                config = t.Result;
                _gotConfig = true;
                UseConfig();
            }
            else
            {
                Log.Red("PM: Game config object load error! ");
                config = ParseConfig.CurrentConfig;
            }
            yield return new WaitForSeconds(10f);
        }
    }

    /// <summary>
    /// Each setting takes the server value when present and otherwise the listed default; a
    /// malformed number in the config makes int.Parse throw.
    /// </summary>
    void UseConfig()
    {
        dm.allCoinsAmmount = GetListValue("CoinsShopAmmount", DefaultSettings.CoinsCostAmmount);
        dm.freeGiftAmmount = GetIntValue("FreeGiftAmmount", DefaultSettings.FreeGiftAmmount);
        dm.videoRewardAmmount = GetIntValue("VideoRewardAmmount", DefaultSettings.VideoRewardAmmount);
        dm.skipCost = GetIntValue("SkipCost", DefaultSettings.SkipCost);
        dm.GUN_COST = GetStringValue("GUN_COST", DefaultSettings.GUN_COST);
        dm.IAPCheckStrengthIOS = GetIntValue("kngcsi", 2);
        dm.IAPCheckStrengthDroid = GetIntValue("kngcsa", 2);

        dm.reviewLevel1 = GetIntValue("NotifLevel1", 19);
        dm.reviewLevel2 = GetIntValue("NotifLevel2", 39);
    }

    /// <summary>
    /// Reads a comma-separated string and passes non-empty values through dm.Decr. Any exception
    /// from Decr falls back to defVal. The result is split and parsed to ints, and parse errors are
    /// not caught.
    /// </summary>
    List<int> GetListEncrValue(string key, string defVal)
    {
        string tVal;
        config.TryGetValue<string>(key, out tVal);

        try
        {
            if (String.IsNullOrEmpty(tVal))
            {
                tVal = defVal;
            }
            else
            {
                tVal = dm.Decr(tVal);
            }
        }
        catch
        {
            tVal = defVal;
        };

        string[] t1 = tVal.Split(new[] { ',' });
        List<int> toReturn = new List<int>();

        for (int i = 0; i < t1.Length; i++)
        {
            toReturn.Add(int.Parse(t1[i]));
        }
        Log.White("key: " + key + " val: " + tVal);
        return toReturn;
    }
    
    /// <summary>
    /// Example: "100,250,500" gives [100, 250, 500]; a missing or empty value parses defVal
    /// instead.
    /// </summary>
    List<int> GetListValue(string key, string defVal)
    {
        string tVal;
        config.TryGetValue<string>(key, out tVal);

        if (String.IsNullOrEmpty(tVal))
        {
            tVal = defVal;
        };

        string[] t1 = tVal.Split(new[] { ',' });
        List<int> toReturn = new List<int>();

        for (int i = 0; i < t1.Length; i++)
        {
            toReturn.Add(int.Parse(t1[i]));
        }
        Log.White("key: " + key + " val: " + tVal);
        return toReturn;
    }

    /// <summary>
    /// String form of GetListEncrValue: dm.Decr is applied to a non-empty value, and any exception
    /// yields defVal.
    /// </summary>
    string GetStringEncrValue(string key, string defVal)
    {
        string tVal;
        config.TryGetValue<string>(key, out tVal);

        try
        {
            if (String.IsNullOrEmpty(tVal))
            {
                tVal = defVal;
            }
            else
            {
                tVal = dm.Decr(tVal);
            }
        }
        catch
        {
            tVal = defVal;
        };

        Log.White("key: " + key + " val: " + tVal);
        return tVal;
    }
    
    /// <summary>
    /// Decoded text must be an integer, or the final int.Parse throws; only exceptions from Decr
    /// fall back to defVal.
    /// </summary>
    int GetIntEncrValue(string key, int defVal)
    {
        string tVal;
        config.TryGetValue<string>(key, out tVal);

        try
        {
            if (String.IsNullOrEmpty(tVal))
            {
                tVal = defVal.ToString();
            }
            else
            {
                tVal = dm.Decr(tVal);
            }
        }
        catch
        {
            tVal = defVal.ToString();
        };
        Log.White("key: " + key + " val: " + tVal);
        return int.Parse(tVal);
    }

    string GetStringValue(string key, string defVal)
    {
        string tVal;
        config.TryGetValue<string>(key, out tVal);

        if (String.IsNullOrEmpty(tVal))
        {
            tVal = defVal;
        };
        Log.White("key: " + key + " val: " + tVal);
        return tVal;
    }
    
    /// <summary>
    /// A missing or empty value returns defVal directly; unlike the other helpers, nothing is
    /// logged.
    /// </summary>
    int GetIntValue(string key, int defVal)
    {
        string tVal = string.Empty;
        config.TryGetValue<string>(key, out tVal);

        if (String.IsNullOrEmpty(tVal))
        {
            return defVal;
        };
        return int.Parse(tVal);
    }

    /// <summary>
    /// Using the device identifier means the same device always logs into the same anonymous
    /// account.
    /// </summary>
    string GetAnonUserName()
    {
        return DeviceUniqueIdentifier;
    }

    string DeviceUniqueIdentifier;
    string DeviceModel;
}
