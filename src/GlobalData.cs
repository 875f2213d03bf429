/*
 * Keeps the player's progress, scores, proverb and bottle levels, super flower count and per-IAP
 * ad-watch counts in static fields of GlobalData, so any code can read them without an instance.
 * On Start it loads the static data first, then reads every value from CryptoPrefs and writes them
 * back at once. Later saves happen on scene change, focus loss, destroy and several progress
 * methods, and changes are announced through EventMgr. Small components sit alongside it: a super
 * flower counter that refreshes on those events, a character walker that follows a list of points
 * with turn and walk or stairs animations, step-sound hooks and a looping loading animation.
 */
using UnityEngine;
using StaticData;
using StaticData.Data;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows GlobalData.SuperFlowerCount, refreshed on Start and on each "SuperFlowerCountChanged"
/// event while enabled.
/// </summary>
public class SuperFlowerCountText : MonoBehaviour {

	public UnityEngine.UI.Text m_CountText = null;
	public GameObject m_AddBtn = null;

	void Start () {
		UpdateSuperFlowerCount();
	}

	void OnEnable () {
		EventMgr.AddEventHandler("SuperFlowerCountChanged", UpdateSuperFlowerCount);
	}

	void OnDisable () {
		EventMgr.RemoveEventHandler("SuperFlowerCountChanged", UpdateSuperFlowerCount);
	}

	void UpdateSuperFlowerCount(object param = null) {
		int count = GlobalData.SuperFlowerCount;
		m_CountText.text = count.ToString();
		if (m_AddBtn != null) {
			RectTransform rectT = m_AddBtn.GetComponent<RectTransform>();
			var anchoredPos = rectT.anchoredPosition;
			// Keeps the add button 45 units right of the text's preferred width; for example, a
			// width of 30 puts it at x = 75.
			anchoredPos.x = m_CountText.preferredWidth + 45;
			rectT.anchoredPosition = anchoredPos;
		}
	}
}
/// <summary>
/// Moves this transform through a list of world positions in a coroutine. Facing is set by the sign
/// of localScale.x, and the animator state is switched per leg.
/// </summary>
public class GirlController : MonoBehaviour {

	public Animator m_GirlAnimator = null;
	public FrameAnim m_GirlTurnAnim = null;
	public GameObject m_GirlRoot = null;
	Coroutine mMoveProcess = null;

	void Start () {
		if (m_GirlTurnAnim  != null) {
			m_GirlTurnAnim.gameObject.SetActive(false);
		}
		if (m_GirlRoot != null) {
			m_GirlRoot.SetActive(true);
		}
	}

	public void WalkToPos(Vector3[] toPosList, System.Action moveFinishAction = null, float moveSpeedScale = 1)
	{
		// Only one walk runs at a time, and a cancelled walk never calls its finish action.
		if (mMoveProcess != null) {
			StopCoroutine (mMoveProcess);
		}

		// Units per second; for example, a scale of 2 with a ratio change of 1 gives 1.8.
		float speed = 0.9f * moveSpeedScale * UIAdapter.ScreenRatioChangedValue;
		mMoveProcess = StartCoroutine(_MoveProcess(toPosList, speed, moveFinishAction));
	}

	IEnumerator _MoveProcess(Vector3[] toPosList, float speed, System.Action moveFinishAction ) {

		yield return null;
		foreach (Vector3 toPos in toPosList) {

			// Each leg starts from wherever the previous one ended, so the targets chain into a
			// path.
			Vector3 startPosition = this.transform.position;
			Vector3 moveDir = toPos - startPosition;

			// A zero-length leg normalizes to a zero vector, so it triggers no turn, plays the
			// stairs animation and skips the move loop.
			float totalDistance = moveDir.magnitude;
			moveDir.Normalize();

			// face direction
			if (moveDir.x > 0 && IsFacingLeft()) {
				FaceRight ();

				// The facing flips first, then the body is hidden for 0.15 s while the separate
				// turn animation shows.
				if (m_GirlRoot != null && m_GirlTurnAnim) {
					m_GirlRoot.SetActive(false);
					m_GirlTurnAnim.gameObject.SetActive(true);

					yield return new WaitForSeconds(0.15f);

					m_GirlRoot.SetActive(true);
					m_GirlTurnAnim.gameObject.SetActive(false);
				}
			}
			else if(moveDir.x < 0 && IsFacingRight()) {
				FaceLeft ();

				if (m_GirlRoot != null && m_GirlTurnAnim) {
					m_GirlRoot.SetActive(false);
					m_GirlTurnAnim.gameObject.SetActive(true);

					yield return new WaitForSeconds(0.15f);

					m_GirlRoot.SetActive(true);
					m_GirlTurnAnim.gameObject.SetActive(false);
				}
			}

			// play animation
			if (Mathf.Abs(moveDir.y) >= Mathf.Abs(moveDir.x) * 0.3f)
			{
				// Legs whose vertical part is at least 30% of the horizontal part use the stairs
				// animation; for example, a direction with y/x = 1/3 gives 0.333 ≥ 0.3, so stairs.
				float normalizedTime = 0;
				float transitionDuration = 0.1f;
				AnimatorStateInfo state = m_GirlAnimator.GetCurrentAnimatorStateInfo(0);
				if (state.IsName("walk")) {
					// keep the current walk time when switching to the stairs animation
					normalizedTime = state.normalizedTime;
					transitionDuration = 0.2f;
				}
				// Carrying the normalized time across from walk keeps the step cycle in phase,
				// with a longer 0.2 s blend for that case.
				m_GirlAnimator.CrossFade ("shanglouti", transitionDuration, 0, normalizedTime);

			} else {
				
				float normalizedTime = 0;
				float transitionDuration = 0.1f;
				AnimatorStateInfo state = m_GirlAnimator.GetCurrentAnimatorStateInfo(0);
				if (state.IsName("shanglouti")) {
					normalizedTime = state.normalizedTime;
					transitionDuration = 0.2f;
				}
				m_GirlAnimator.CrossFade ("walk", transitionDuration, 0, normalizedTime);
			}

			// wait for walk in place
			yield return new WaitForSeconds(0.1f);

			float walkedDistance = 0;
			// Mathf.Min clamps the last step, so the leg ends exactly on toPos. At speed 0.9, a
			// 1-unit leg takes about 1.11 s.
			while (walkedDistance < totalDistance) {
				walkedDistance = Mathf.Min(totalDistance, walkedDistance + Time.deltaTime * speed);
				transform.position = startPosition + moveDir * walkedDistance;
				yield return null;
			}
		}

		m_GirlAnimator.CrossFade ("stand", 0.15f);
		yield return new WaitForSeconds(0.1f);

		// Cleared before the callback, so the callback can start a new walk without stopping a
		// finished coroutine.
		mMoveProcess = null;
		if (moveFinishAction != null)
			moveFinishAction ();
	}

	/// <summary>
	/// Stand, LightUp and LookUp each cancel a running walk without calling its finish action.
	/// </summary>
	public void Stand() {
		if (mMoveProcess != null) {
			StopCoroutine (mMoveProcess);
		}
		mMoveProcess = null;
		m_GirlAnimator.CrossFade ("stand", 0.05f);
	}

	public void LightUp() {
		if (mMoveProcess != null) {
			StopCoroutine (mMoveProcess);
		}
		mMoveProcess = null;
		m_GirlAnimator.CrossFade ("diandeng", 0.05f);
	}

	public void LookUp() {
		if (mMoveProcess != null) {
			StopCoroutine (mMoveProcess);
		}
		mMoveProcess = null;
		m_GirlAnimator.CrossFade ("stand_lookup", 0.2f);
	}

	/// <summary>
	/// Only the sign of scale.x changes and its size is kept. A zero scale.x counts as facing
	/// neither way.
	/// </summary>
	public void FaceLeft() {
		var scale = this.transform.localScale;
		scale.x = -Mathf.Abs(scale.x);
		this.transform.localScale = scale;
	}

	public bool IsFacingLeft() {
		var scale = this.transform.localScale;
		return scale.x < 0;
	}

	public void FaceRight() {
		var scale = this.transform.localScale;
		scale.x = Mathf.Abs(scale.x);
		this.transform.localScale = scale;
	}

	public bool IsFacingRight() {
		var scale = this.transform.localScale;
		return scale.x > 0;
	}

}
public class GirlWalkSound : MonoBehaviour {

	public void OnLeftStep() {
		SoundMgr.PlaySoundEffect ("Walk_L", 1.0f);
	}

	public void OnRightStep() {
		SoundMgr.PlaySoundEffect ("Walk_R", 1.0f);
	}
}
/// <summary>
/// Restarts the "run" state each time the object is enabled.
/// </summary>
public class LoadingGirl : MonoBehaviour {
	public Animator m_GirlAnimator = null;

	void OnEnable () {
		m_GirlAnimator.Play ("run");
	}
}
/// <summary>
/// An instance is needed only to save; the static getters work before it exists.
/// </summary>
public class GlobalData : MonoBehaviour {

	static GlobalData mInstance = null;

	/// <summary>
	/// Kept at 1 until HandleRemoteSettings overwrites it, with a default of 2 for TapTap and 1 for
	/// other channels.
	/// </summary>
	public static int sPassLevelAdInterval = 1; // remote settings

	// data
	public static string sSerialNumber = string.Empty;
	static bool sIsLoaded = false;
	static ushort sHighestLevel = 0;
	static ushort sCurLevel = 0;
	static int sSavedTotalScore = 0;
	static int sSavedScoreRed = 0;
	static int sSavedScoreYellow = 0;
	static int sSavedScoreBlue = 0;
	static int sSavedScoreGreen = 0;
	static int sProverbCount = 0;
	static int sMagicBottleLevel = 1;
	static int sSuperFlowerCount = 0;
	public static Dictionary<string, int> sIapWatchAdCountDic = new Dictionary<string, int>(); // reset watch ad count to 0 if new version change their refName
	static int sHighScore = 0;

	void Awake () {

		mInstance = this;

		UnityEngine.RemoteSettings.Completed += HandleRemoteSettings;
	}

	void HandleRemoteSettings(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		if (VersionInfo.mCurChannel == GlobalDefine.EChannel.TapTap) {
			
			sPassLevelAdInterval = UnityEngine.RemoteSettings.GetInt ("PassLevelAdInterval_TapTap", 2);
			Debug.Log ("Remote Settings: sPassLevelAdInterval=" + sPassLevelAdInterval);
		}
		else {
			
			sPassLevelAdInterval = UnityEngine.RemoteSettings.GetInt ("PassLevelAdInterval", 1);
			Debug.Log ("Remote Settings: sPassLevelAdInterval=" + sPassLevelAdInterval);
		}
	}

	void Start () {	
		// Static data must load first, because Load reads mIAPDataMap. The Save right after writes
		// the defaults on first launch.
		StaticDataMgr.mInstance.LoadData ();
		Load ();
		LaunchCounter.OnAppLaunched ();

		SceneManager.activeSceneChanged += OnSceneChanged;

		Save (); // save for the first launch
	}

	void OnDestroy() {
		// Without this guard, a destroy before Start would write the default field values over the
		// stored data.
		if (sIsLoaded) {
			Save ();
		}
	}

	void Load() {

		// INIT ONCE (AVOID LOSE DATA)
		sSerialNumber = CryptoPrefs.GetString("SerialNumber", SerialNumber.Generate());

		//LOAD COMMON
		sHighestLevel = (ushort)CryptoPrefs.GetInt("sHighestLevel", 0);
		// Levels count from 1, so a current level of 1 and a highest level of 0 mean nothing has
		// been passed yet.
		sCurLevel = (ushort)CryptoPrefs.GetInt("sCurLevel", 1);
		sHighScore = CryptoPrefs.GetInt("sHighScore", 0);
		sProverbCount = CryptoPrefs.GetInt("sProverbCount", 0);
		sSavedTotalScore = CryptoPrefs.GetInt("sSavedTotalScore", 0);
		sSavedScoreRed = CryptoPrefs.GetInt("sSavedScoreRed", 0);
		sSavedScoreBlue = CryptoPrefs.GetInt("sSavedScoreBlue", 0);
		sSavedScoreYellow = CryptoPrefs.GetInt("sSavedScoreYellow", 0);
		sSavedScoreGreen = CryptoPrefs.GetInt("sSavedScoreGreen", 0);
		if (sProverbCount == 0 && sCurLevel == 1) { // start new game
			sSavedTotalScore = 0;
			sSavedScoreRed = 0;
			sSavedScoreBlue = 0;
			sSavedScoreYellow = 0;
			sSavedScoreGreen = 0;
		}
		sMagicBottleLevel = CryptoPrefs.GetInt ("sMagicBottleLevel", 1);
		sSuperFlowerCount = CryptoPrefs.GetInt("sSuperFlowerCount", 5); // give 5 super flowr to each user by default

		// watch ad
		sIapWatchAdCountDic.Clear ();
		foreach (var kv in StaticDataMgr.mInstance.mIAPDataMap) {
			IAPData data = kv.Value;
			// Several IAP entries may share a ref name; only one counter per name is kept, stored
			// as "IapAdCount_" + name.
			if (!sIapWatchAdCountDic.ContainsKey (data.mRefName)) {
				int count = CryptoPrefs.GetInt ("IapAdCount_" + data.mRefName, 0);
				sIapWatchAdCountDic.Add (data.mRefName, count);
			}
		}

		// game state
		sIsLoaded = true;
	}

	public static void Save() {
		if (mInstance != null) {
			mInstance._Save ();
		}
	}

	/// <summary>
	/// Writes every field and every ad-count entry, then calls CryptoPrefs.Save once.
	/// </summary>
	void _Save() {

		// INIT ONCE (AVOID LOSE DATA)
		CryptoPrefs.SetString("SerialNumber", sSerialNumber);

		//SAVE COMMON
		CryptoPrefs.SetInt ("sHighestLevel", sHighestLevel);
		CryptoPrefs.SetInt ("sCurLevel", sCurLevel);
		CryptoPrefs.SetInt ("sHighScore", sHighScore);
		CryptoPrefs.SetInt ("sProverbCount", sProverbCount);
		CryptoPrefs.SetInt ("sSavedTotalScore", sSavedTotalScore);
		CryptoPrefs.SetInt ("sSavedScoreRed", sSavedScoreRed);
		CryptoPrefs.SetInt ("sSavedScoreBlue", sSavedScoreBlue);
		CryptoPrefs.SetInt ("sSavedScoreYellow", sSavedScoreYellow);
		CryptoPrefs.SetInt ("sSavedScoreGreen", sSavedScoreGreen);
		CryptoPrefs.SetInt ("sMagicBottleLevel", sMagicBottleLevel);
		CryptoPrefs.SetInt("sSuperFlowerCount", sSuperFlowerCount);

		// watch ad
		foreach (var kv in sIapWatchAdCountDic) {
			CryptoPrefs.SetInt ("IapAdCount_" + kv.Key, kv.Value);
		}

		CryptoPrefs.Save ();
		Debug.Log ("Game Data saved");
	}

	// save if scene change
	void OnSceneChanged(Scene from, Scene to) {
		// Leaving the scene named "Start" does not save.
		if (from.name != "Start") {
			Save ();
		}
	}

	void OnApplicationFocus(bool hasFocus) {
		if (!hasFocus) {
			Save ();
		}
	}

	public static void OnLevelPassed(ushort level, int totalScore, int scoreRed, int scoreBlue, int scoreYellow, int scoreGreen) {
		// The highest level only rises and stays within TotalLevelCount. The current level
		// advances by one but stays at the last level; for example, with 100 levels, passing 100
		// leaves both at 100.
		if (level > sHighestLevel && level <= TotalLevelCount) {
			sHighestLevel = level;
		}

		if (sCurLevel < TotalLevelCount) {
			sCurLevel += 1;
		}

		// Scores are replaced, not added, so callers pass running totals.
		sSavedTotalScore = totalScore;
		sSavedScoreRed = scoreRed;
		sSavedScoreGreen = scoreGreen;
		sSavedScoreYellow = scoreYellow;
		sSavedScoreBlue = scoreBlue;

		Save ();
	}

	public static void StartNewGame() {
		sCurLevel = 1;
		sSavedTotalScore = 0;
		sSavedScoreRed = 0;
		sSavedScoreGreen = 0;
		sSavedScoreYellow = 0;
		sSavedScoreBlue = 0;

		Save ();
	}

	public static void OnLevelFailed(ushort level) {
		Save ();
	}

	public static ushort HighestLevel {
		get {
			return sHighestLevel;
		}
	}

	public static ushort CurLevel {
		get {
			return sCurLevel;
		}
		// Sets the value without a range check or a save.
		set {
			sCurLevel = value;
		}
	}

	public static int SavedTotalScore {
		get{ return sSavedTotalScore; }
	}

	public static int SavedScoreRed {
		get{ return sSavedScoreRed; }
	}


	public static int SavedScoreYellow {
		get{ return sSavedScoreYellow; }
	}

	public static int SavedScoreBlue {
		get{ return sSavedScoreBlue; }
	}

	public static int SavedScoreGreen {
		get{ return sSavedScoreGreen; }
	}

	public static int TotalLevelCount {
		get{
			return StaticDataMgr.mInstance.mLevelDataMap.Count;
		}
	}

	public static int HighScore {
		get {
			return sHighScore;
		}
	}

	public static void UpdateHighScore(int newHighScore) {
		// Only a strictly higher positive score is kept and reported. It is written to storage on
		// the next Save.
		if (newHighScore > sHighScore && newHighScore > 0 ) {
			sHighScore = newHighScore;
			GameCenterMgr.ReportScore (sHighScore, "com.dorriza.flowerlink.highscore");
		}
	}

	public static int ProverbCount {
		get {
			return sProverbCount;
		}
	}

	public static bool UnlockNewProverb()
	{
		// Capped at the number of proverb entries; the event fires only when one is actually
		// unlocked.
		if (sProverbCount < MaxProverbCount) {
			sProverbCount += 1;
			EventMgr.FireEvent ("ProverbCountChanged");
			return true;
		}
		return false;
	}

	public static int MagicBottleLevel {
		get {
			return sMagicBottleLevel;
		}
	}

	public static void SetBottleLevel(int level) {
		// Levels above the number of bottle entries are ignored, and the stored level only rises.
		// The achievements for 2–5 are activated even when the level is not higher than the
		// current one.
		int maxLevel = StaticDataMgr.mInstance.mBottleLevelDataMap.Count;
		if (level > maxLevel)
			return;

		if ( sMagicBottleLevel < level) {
			sMagicBottleLevel = level;

			EventMgr.FireEvent ("BottleLevelChanged");
		}

		// achievement
		if (level == 2)
			AchievementMgr.ActiveAchievement ("BottleLevel2");
		else if (level == 3)
			AchievementMgr.ActiveAchievement ("BottleLevel3");
		else if (level == 4)
			AchievementMgr.ActiveAchievement ("BottleLevel4");
		else if (level == 5)
			AchievementMgr.ActiveAchievement ("BottleLevel5");
	}

	public static int SuperFlowerCount {
		get {
			return sSuperFlowerCount;
		}
	}

	public static int GetIapWatchAdCount(string iapRefName) {
		if (sIapWatchAdCountDic.ContainsKey (iapRefName)) {
			return sIapWatchAdCountDic [iapRefName];
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Unknown names return 0 and add nothing. Known ones are incremented, saved, and announced
	/// with the name as the parameter.
	/// </summary>
	public static int AddIapWatchAdCount(string iapRefName) {
		if (sIapWatchAdCountDic.ContainsKey (iapRefName)) {
			int newCount = sIapWatchAdCountDic [iapRefName];
			newCount++;
			sIapWatchAdCountDic [iapRefName] = newCount;

			Save ();

			EventMgr.FireEvent ("IapAdWatchCountChanged", iapRefName);
			return newCount;
		}
		return 0;
	}

	public static void AddSuperFlower(int count, bool showTip) {
		// The count changes without a save; it is written on the next Save.
		sSuperFlowerCount += count;
		EventMgr.FireEvent ("SuperFlowerCountChanged");

		if (showTip) {
			ShowAddSuperFlowerTip (count);
		}
	}

	public static void ShowAddSuperFlowerTip(int count) {
		string title = StringMgr.Get ("Congratulations");
		string strContent = StringMgr.Get ("GetSuperFlower");
		strContent += count.ToString ();	
		GameTipMgr.AddTextIconTip (title, strContent, "superflower", null);

		SoundMgr.PlaySoundEffect ("AddSuperFlower");
	}

	public static bool SpendSuperFlower(int count) {

		// Fails with no change when too few are held; spending exactly the count held leaves 0.
		if (sSuperFlowerCount < count)
			return false;
			
		sSuperFlowerCount -= count;
		EventMgr.FireEvent ("SuperFlowerCountChanged");
		return true;
	}

	public static int MaxProverbCount {
		get {
			return StaticDataMgr.mInstance.mProverbDataMap.Count;
		}
	}

	public static ProverbData CurProverbData {
		get {
			// Proverb ids start at 1, so this is the next locked proverb; for example, a count of
			// 3 gives id 4. Past the last id, it falls back to id 1.
			ushort id = (ushort)(sProverbCount + 1);
			if (StaticDataMgr.mInstance.mProverbDataMap.ContainsKey (id))
				return StaticDataMgr.mInstance.mProverbDataMap [id];
			else
				return StaticDataMgr.mInstance.mProverbDataMap [1];
		}
	}

	// level number counted from 1/return 0 when error
	public static int ConvertLevelNumber(int mainLevel, int subLevel) {
		if (mainLevel < 1) {
			Debug.LogError("GlobalData.ConvertLevelNumber, mainLevel can't be < 1");
			return 0;
		}

		if (subLevel > 20 || subLevel < 1) {
			Debug.LogError("GlobalData.ConvertLevelNumber, subLevel can't be > 20 or < 1");
			return 0;
		}

		// Twenty sub-levels per main level; for example, (3, 5) gives 45.
		return (mainLevel - 1) * 20 + subLevel;
	}

	public static void ConvertLevelNumber(int levelNumberOfAll, out int mainLevel, out int subLevel) {
		mainLevel = 1;
		subLevel = 1;
		if (levelNumberOfAll < 1) {
			Debug.LogError("GlobalData.ConvertLevelNumber, levelNumberOfAll can't be < 1");
			return;
		}

		// Multiples of 20 map to sub-level 20 of their block: 40 gives (2, 20) and 45 gives (3,
		// 5). Invalid input leaves (1, 1).
		if (levelNumberOfAll % 20 == 0 ) {
			mainLevel = levelNumberOfAll / 20;
			subLevel = 20;
		}
		else {
			mainLevel = levelNumberOfAll / 20 + 1;
			subLevel = levelNumberOfAll % 20;
		}
	}
}
