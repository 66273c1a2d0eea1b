/*
 * Drives ParseManager against the in-memory backend with xUnit. Each test gets a new instance, so
 * the field initializer builds a fresh Scene. The constructor's short Engine.Run then gives every
 * active behaviour its Start before the test body. Tests arrange backend or local state, call a
 * login or progress method, and run the clock so the login coroutines finish. They then check
 * DataManager or the backend's stored copy read back by query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Parse;
using UnityEngine;
using Xunit;

public class BackendTests {
	readonly Scene s = Scene.Build();

	public BackendTests(){
		Engine.Run(0.1f);
	}

	static ParseObject Stored(string className, string objectId){
		// ParseQuery's tasks are already finished, so Result returns at once; a missing object
		// throws an AggregateException wrapping the ParseException.
		return ParseObject.GetQuery(className).GetAsync(objectId).Result;
	}

	static ParseObject StoredUser(){
		// Reads what was saved on the backend, not the in-memory CurrentUser, so unsaved changes
		// do not count.
		return Stored("_User", ParseUser.CurrentUser.ObjectId);
	}

	// A user of this device's name already on the backend, as from an earlier run of the game.
	static void DeviceUserOnBackend(string password){
		// SignUpAsync makes this the current user, so it is logged out again and the game starts
		// logged out.
		new ParseUser { Username = SystemInfo.deviceUniqueIdentifier, Password = password }.SignUpAsync();
		ParseUser.LogOutAsync();
	}

	void LoginAnon(){
		s.pm.LoginAnon();
		Engine.Run(1f);
	}

	[Fact]
	public void Start_TracksAppOpen(){
		// The constructor's Run is the only one before this check.
		Assert.Equal(1, ParseBackend.appOpens);
	}

	[Fact]
	public void LoginAnon_NewDevice_SignsUpLogsInSyncsAndFetchesConfigAndLevels(){
		LoginAnon();

		Assert.True(s.pm.LoggedAsAnon);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser.Username);
		Assert.Equal("1,0,0", StoredUser().Get<string>("Guns"));
		// 75 comes from Scene's SkipCost config string, converted to int.
		Assert.Equal(75, s.dm.skipCost);
		Assert.Equal(2, s.dm.levelsFileIndex);
	}

	[Fact]
	public void LoginAnon_NameTakenWithAnotherPassword_StaysLoggedOutAcrossRetries(){
		DeviceUserOnBackend("another password");
		LoginAnon();
		Assert.False(s.pm.LoggedAsAnon);
		// Eleven more seconds give any retry time to run and fail again.
		Engine.Run(11f);
		Assert.False(s.pm.LoggedAsAnon);
		Assert.Null(ParseUser.CurrentUser);
	}

	[Fact]
	public void LevelsFile_NewerVersion_IsDownloadedForAnExistingUser(){
		DeviceUserOnBackend("ANON_USER_PASSWORD");
		LoginAnon();

		Assert.True(s.pm.LoggedAsAnon);
		Assert.Equal(2, s.dm.levelsFileIndex);
		Assert.StartsWith("1;3;coin,stone\n", s.dm.levelsFile);
	}

	[Fact]
	public void LevelsFile_VersionNotAboveLocal_DownloadsNothing(){
		// This equals the backend's Version 2, so the file is not fetched.
		s.dm.levelsFileIndex = 2;
		DeviceUserOnBackend("ANON_USER_PASSWORD");
		LoginAnon();

		Assert.True(s.pm.LoggedAsAnon);
		Assert.Null(s.dm.levelsFile);
	}

	[Fact]
	public void LevelsFile_DownloadFails_KeepsVersionAndLevels(){
		// Deleting the file behind the ParseFile's Url makes WWW's read throw an IOException,
		// which WWW keeps as a failed request.
		File.Delete(Stored("Levels", s.pm.levelsFileObjectID).Get<ParseFile>("LevelsFile").Url.LocalPath);
		DeviceUserOnBackend("ANON_USER_PASSWORD");
		LoginAnon();

		Assert.Equal(0, s.dm.levelsFileIndex);
		Assert.Null(s.dm.levelsFile);
	}

	[Fact]
	public void UpdUserProgress_MergesGunsLevelScoreAndPayState_SavesAndNotifies(){
		LoginAnon();
		ParseUser user = ParseUser.CurrentUser;
		// The expected result against local {1, 0, 0} is {1, 2, 0}: it keeps the larger value of
		// each of the first three entries and drops the fourth.
		user["Guns"] = "0,2,0,5";
		user["Level"] = 7;
		user["GlobalScore"] = 12;
		user["UserPayState"] = true;
		int notified = 0;
		Action onUpdated = () => notified++;
		// The static event keeps its handlers across tests, so this one is removed right after the
		// call.
		ParseManager.OnUserProgressUpdated += onUpdated;
		s.pm.UpdUserProgress();
		ParseManager.OnUserProgressUpdated -= onUpdated;

		Assert.Equal(1, notified);
		Assert.Equal(new List<int> { 1, 2, 0 }, s.dm.allGuns);
		Assert.Equal(7, s.dm.curLvl);
		Assert.True(s.dm.userPaying);
		ParseObject stored = StoredUser();
		Assert.Equal("1,2,0", stored.Get<string>("Guns"));
		Assert.Equal(7, stored.Get<int>("Level"));
		Assert.Equal(12, stored.Get<int>("GlobalScore"));
		Assert.True(stored.Get<bool>("UserPayState"));
	}

	[Fact]
	public void UpdUserProgress_ShorterOrSingleEntryGunLists(){
		LoginAnon();
		ParseUser.CurrentUser["Guns"] = "0,3";
		s.pm.UpdUserProgress();
		Assert.Equal(new List<int> { 1, 3, 0 }, s.dm.allGuns);

		ParseUser.CurrentUser["Guns"] = "4";
		s.pm.UpdUserProgress();
		// The single entry "4" changes nothing, even though 4 is above the local 1.
		Assert.Equal(new List<int> { 1, 3, 0 }, s.dm.allGuns);
	}

	[Fact]
	public void UpdUserProgress_LevelOnlyRises_LocalPayingMarksUserPaying(){
		LoginAnon();
		// The local level 5 is above the backend's 3, and local paying is true while the backend
		// says false; both local values must win and be saved.
		s.dm.curLvl = 5;
		s.dm.userPaying = true;
		ParseUser.CurrentUser["Level"] = 3;
		ParseUser.CurrentUser["UserPayState"] = false;
		s.pm.UpdUserProgress();

		Assert.Equal(5, s.dm.curLvl);
		Assert.Equal(5, StoredUser().Get<int>("Level"));
		Assert.True(StoredUser().Get<bool>("UserPayState"));
	}

	[Fact]
	public void LoginWithFacebook_NewUser_SavesIdPayStateAndDevice_ThenConfigAndLevels(){
		LoginAnon();
		s.pm.LoginWithFacebookUser("1000001", "token");
		Engine.Run(1f);

		Assert.True(s.pm.LoggedAsFB);
		Assert.False(s.pm.LoggedAsAnon);
		Assert.True(s.dm.userFBLogged);
		ParseObject stored = StoredUser();
		Assert.Equal("1000001", stored.Get<string>("FBID"));
		Assert.False(stored.Get<bool>("UserPayState"));
		Assert.Equal(SystemInfo.deviceModel, stored.Get<string>("Device"));
		Assert.Equal("1,0,0", stored.Get<string>("Guns"));
		Assert.Equal(2, s.dm.levelsFileIndex);
	}

	[Fact]
	public void LoginWithFacebook_ExistingUser_MergesBestScoreBothWays(){
		s.pm.LoginWithFacebookUser("1000001", "token");
		Engine.Run(1f);
		// Raised on the backend after the first login.
		ParseUser.CurrentUser["GlobalScore"] = 40;
		ParseUser.CurrentUser.SaveAsync();

		// The same player on a second device, then a third.
		ParseManager.instance = null;
		var pm2 = new GameObject("ParseManager2").AddComponent<ParseManager>();
		// A tenth of a second gives the new manager its Start before it logs in.
		Engine.Run(0.1f);
		pm2.LoginWithFacebookUser("1000001", "token");
		Engine.Run(1f);
		// The backend's 40 beats the local 0.
		Assert.Equal(40, s.dm.bestScore);

		s.dm.bestScore = 90;
		ParseManager.instance = null;
		var pm3 = new GameObject("ParseManager3").AddComponent<ParseManager>();
		Engine.Run(0.1f);
		pm3.LoginWithFacebookUser("1000001", "token");
		Engine.Run(1f);
		// Now the local 90 beats the backend's 40 and is saved.
		Assert.Equal(90, StoredUser().Get<int>("GlobalScore"));
	}

	[Fact]
	public void Config_BackendValuesGoIntoDataManager(){
		ParseBackend.config["FreeGiftAmmount"] = "30";
		ParseBackend.config["GUN_COST"] = "400";
		LoginAnon();

		// Parsed from Scene's CoinsShopAmmount string "120,400,1500".
		Assert.Equal(new List<int> { 120, 400, 1500 }, s.dm.allCoinsAmmount);
		Assert.Equal(30, s.dm.freeGiftAmmount);
		Assert.Equal("400", s.dm.GUN_COST);
	}

	[Fact]
	public void Config_MissingKeys_GiveDefaultSettings(){
		ParseBackend.config.Clear();
		LoginAnon();

		Assert.Equal(DefaultSettings.SkipCost, s.dm.skipCost);
		Assert.Equal(DefaultSettings.CoinsCostAmmount, string.Join(",", s.dm.allCoinsAmmount));
		Assert.Equal(DefaultSettings.VideoRewardAmmount, s.dm.videoRewardAmmount);
		Assert.Equal(DefaultSettings.GUN_COST, s.dm.GUN_COST);
		// 19 is not among DefaultSettings' constants.
		Assert.Equal(19, s.dm.reviewLevel1);
	}

	[Fact]
	public void RegisterPurchase_SavesPurchaseOnUser_AndMarksUserPaying(){
		LoginAnon();
		s.pm.RegisterPurchase(4.99f, "USD", "coins_pack_1");
		Engine.Run(0.5f);

		ParseObject user = StoredUser();
		Assert.True(user.Get<bool>("UserPayState"));
		// Assert.Single also checks that exactly one purchase was added to the user's list.
		var purchase = (ParseObject)Assert.Single((List<object>)user["Purchases"]);
		ParseObject stored = Stored("Purchases", purchase.ObjectId);
		Assert.Equal(4.99f, stored.Get<float>("sum"));
		Assert.Equal("USD", stored.Get<string>("currency"));
		Assert.Equal("coins_pack_1", stored.Get<string>("inappid"));
	}
}

public class MoPubMediationSettingTests {
	[Fact]
	public void SeededWithVendor_AddingTheKeyAgainThrows(){
		var setting = new MoPubMediationSetting("AdMob");

		Assert.Equal("AdMob", setting["adVendor"]);
		// The constructor already set adVendor, so adding it again throws.
		Assert.Throws<ArgumentException>(() => setting.Add("adVendor", "Unity"));
	}
}
