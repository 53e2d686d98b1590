/*
 * Runs the in-game HUD. UpdateUI resets per-level state when a level loads. ReadyNewbies then
 * handles the rating prompt, the small ad or newbie hand, and shows the box button after 3 s if
 * the level is still running. Update works frame by frame while the game state is Start: it steps
 * the box button animation and shows help once remaining cubes drop to HelpTime. It also offers
 * skip 5 s after help with at most one cube left, marks a random cube after 5 s without progress,
 * and finishes the level when no cubes remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Object = UnityEngine.Object;

public class GamePanel : PanelBase<GamePanel>
{
	public Image bgImage;
	/// <summary>
	/// 遮挡图
	/// </summary>
	public Image partImage;
	public Text levelText;
	public AdsButton helpBtn;
	public Button skipBtn;
	public Button homeBtn;
    public Button boxBtn;
	public Image homeNew;
	public NewbieHandAnimate newbieHand;
	public List<GameObject> debugObjects;

	public GameObject miniAds;
	public GameObject progInfo;
	public Text currLv;
	public Text nextLv;

	Level theLevel;
	bool isHelped;
	float readySkipTick;
	Settle boxSettle;
	float bannerTime;

	bool isBackHome => GameControl.Instance.isBackHome;
	public FbxObject fbx => GameControl.Instance.fbx;

	/// <summary>
	/// The purchase handler added here is removed in OnDestroy.
	/// </summary>
	void Start()
	{
		this.homeNew.gameObject.SetActive(false);
		Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;

		Debug.Log(GameControl.IsDebugRes);

		// With IsDebugRes the debug buttons stay but turn invisible; without it every debug object
		// is destroyed.
		if (GameControl.IsDebugRes) {
			foreach (var dbg in debugObjects) {
				Button btn = dbg.GetComponent<Button>();
				if (btn != null) {
					btn.image.color = Color.clear;
					btn.transform.GetChild(0).GetComponent<Text>().color = Color.clear;
				}
			}
		}
		if (!GameControl.IsDebugRes) {
			foreach (var dbg in debugObjects) {
				Object.Destroy(dbg);
			}
		}

        // UpdateBanner is called by name, first after 1 s and then every 30 s.
        this.InvokeRepeating("UpdateBanner", 1, 30);
	}

	void OnDestroy() {
		Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
	}

	void OnIapPurchased(IapId id) {
		if (IapIds.NoAds.Equals(id)) {
			AdsManager.ChangeVisiblility("Banner", AdVisibility.Hidden);
		}
	}

	public void UpdateBanner() {
		if (GameControl.IsVip) {
			return;
		}
		if(AdsManager.AvailableAtPosition("Banner"))
        	AdsManager.DisplayAtPosition("Banner", null);
	}

    protected override void OnEnter()
    {
        AudioManager.PlayMusic("Sound/music002");
		this.miniAds.gameObject.SetActive(true);
    }

	protected override void OnExit() {
		AudioManager.PlayMusic("Sound/music001");
		this.miniAds.gameObject.SetActive(false);
		GameControl.Instance.DestroyLastPassEffect();
	}

    public void UpdateUI(Level level) {
		theLevel = level;
		// The home button appears only once the newbie level is in the archived levels.
		homeBtn.gameObject.SetActive(Caches.info.ArchLevels.Contains(Levels.NewbieLevel));
		bgImage.overrideSprite = level.Theme.SceneBg;
		partImage.overrideSprite = level.Theme.ScenePart;
		levelText.text = level.Title;
		isHelped = false;
		readySkipTick = 0f;
		helpBtn.gameObject.SetActive(false);
		skipBtn.gameObject.SetActive(false);
		this.boxBtn.gameObject.SetActive(false);

		progInfo.gameObject.SetActive(theLevel.IsNormal);
		// Index is zero-based, so Index 4 shows 5 as current and 6 as next.
		this.currLv.text = (theLevel.Index + 1).ToString();
		this.nextLv.text = (theLevel.Index + 2).ToString();
	
        readyShowHelpLight = 0f;
		lastBoxNum = 0;

		AdsManager.ReadyAtPostion("help");
		AdsManager.ReadyAtPostion("hidden");
		AdsManager.ReadyAtPostion("pass");

		// The settle worked out here feeds the box button and BoxPanel for this level.
		this.boxSettle = Settles.SettleMail(this.theLevel);
	}

	static bool hasShowRateus;
	public void ReadyNewbies() {
		// The static flag limits the rating prompt to once per run, on the rating level before it
		// is archived.
		if (GameControl.IsEnableReview && !hasShowRateus && this.theLevel.Id == Levels.RateusLevel && !Caches.info.ArchLevels.Contains(this.theLevel.Id)) {
			hasShowRateus = true;
			PanelBase<RateusPanel>.Instance.Show();
		}

		var level30 = Levels.GetLevel(29);
		var levelNewbie = Levels.GetLevel(Levels.NewbieLevel);
		// Once the level from GetLevel(29) is finished, the small ad replaces the hand on the
		// first game of this panel's life. It also appears whenever a normal level sits 1, 10, 19…
		// places after that level.
		if (this.theLevel.IsNormal && level30.IsFinished && (isFirstGameToday || (theLevel.Index - level30.Index) % 9 == 1)) {
			Singleton.Instance.m_SmallAdMgr.CreateSmallAd(this.miniAds);
			this.newbieHand.Show(false);
			isFirstGameToday = false;
		} else if (!levelNewbie.IsFinished) {
			this.newbieHand.Show(true);
		}

		// The level id is captured so the delayed check can tell whether another level has loaded
		// meanwhile.
		int lvId = theLevel.Id;
		this.Invoke(3f, ()=>{
			if (theLevel == null || lvId != theLevel.Id || GameControl.Instance.GameState != GameState.Start) {
				return;
			}
			// The box button appears only for a settle whose type is not the default value.
			this.boxBtn.gameObject.SetActive(this.boxSettle != null && this.boxSettle.type != default);
			if (this.boxBtn.gameObject.activeSelf) {
				this.boxBtn.GetComponent<Animator>().Play("buttonbox_appear");
			}
		});
	}

	public void HideNewbieHand() {
		this.newbieHand.Hide();
		// Children are destroyed from the end so the indices still to visit stay valid.
		for(int i = this.miniAds.transform.childCount-1 ; i >= 0 ; --i)
		{
			Object.Destroy(this.miniAds.transform.GetChild(i).gameObject);
		}		
	}

	public void OnHelpClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		// Setting isHelped stops the help button from returning and starts the skip and tip
		// timers.
		isHelped = true;
		helpBtn.gameObject.SetActive(false);
		ShowHelpBall();
		AdsManager.LogEvent(theLevel.Id.ToString(), "HelpClicked");
		if (this.helpBtn.IsFree) {
			AdsManager.LogEvent(theLevel.Id.ToString(), "FreeHelpClicked");
			Caches.info.IsFreeHelped = true;
			Caches.Save();
		}
	}

	public void OnSkipClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		GameControl.Instance.OnGameFinished();
	}

	void ShowHelpBall() {
		// Help balls spawn only while none exist. Each copy of the ball sits over a random cube's
		// position at the ball's own height.
		if (fbx == null || fbx.helpBalls.Count > 0) {
			return;
		}
		var cube = fbx.ball.Cube;
		for (int i = 0; i < theLevel.HelpBallNum; i++) {
			var ball = Object.Instantiate(fbx.ball, fbx.ball.transform.parent, false);
			var pos = Vector3.zero;
			if (cube.transform.childCount > 0) {
				pos = cube.transform.GetChild(UnityEngine.Random.Range(0, cube.transform.childCount)).transform.localPosition;
			}
			pos.y = fbx.ball.transform.localPosition.y;
			ball.transform.localPosition = pos;
			ball.Cube = fbx.ball.Cube;
			ball.DrawLine = fbx.ball.DrawLine;
			ball.Lines = fbx.ball.Lines;
			fbx.helpBalls.Add(ball);
		}
	}

	public void OnHomeClicked() {
		AudioManager.PlayEffect("Sound/sound001");

		if (theLevel.Theme.IsNeedPay) {
			PanelBase<FunnyLevelPanel>.Instance.Show(theLevel.Id);
		} else {
			PanelBase<MainLevelPanel>.Instance.Show(theLevel.Id);
		}
	}

	public void OnBoxClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		if (GameControl.Instance.GameState != GameState.Start) {
			return;
		}
		// The box button is hidden once BoxPanel reports the reward stored.
		PanelBase<BoxPanel>.Instance.Show(BoxType.Mail, "box1", this.boxSettle, ()=>{
			this.boxBtn.gameObject.SetActive(false);
		});
	}

	public void OnBackLastLevelClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		if (GameControl.Instance.GameState != GameState.Start) {
			return;
		}
		GameControl.Instance.ChooseLevel(GameControl.Instance.theLevel.Id - 1, true);
	}

	public void OnGoNextLevelClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		if (GameControl.Instance.GameState != GameState.Start) {
			return;
		}
		GameControl.Instance.OnGameFinished();
	}

	public void OnResetClicked() {
		AudioManager.PlayEffect("Sound/sound001");
		if (GameControl.Instance.GameState != GameState.Start) {
			return;
		}
		// Reset wipes and saves the cache, then reloads from level 1 with no current level.
		Caches.info = new CacheInfo();
		Caches.Save();
		GameControl.Instance.theLevel = null;
		GameControl.Instance.ChooseLevel(1, false);
	}

	void Update()
	{
		if (GameControl.Instance == null || GameControl.Instance.GameState != GameState.Start || this.fbx == null) {
			return;
		}
		if (boxBtn.gameObject.activeSelf) {
			var anim = this.boxBtn.GetComponent<Animator>();
			var info = anim.GetCurrentAnimatorStateInfo(0);
			// When the appear clip has played through, the button switches to its idle "buttonbox"
			// state.
			if (info.normalizedTime >= 1 && info.IsName("buttonbox_appear")) {
				anim.Play("buttonbox");
			}
		}
		if (helpBtn != null && theLevel != null && theLevel.HelpTime > 0 && fbx.helpBalls.Count == 0 && !isHelped && !helpBtn.gameObject.activeSelf && fbx.ball.CubRemains <= theLevel.HelpTime)
        {
			// The first help is free. After that, non-VIP players need a help ad, and if none is
			// ready isHelped is set so the check stops.
			if (Caches.info.IsFreeHelped && !GameControl.IsVip) {
				if (AdsManager.AvailableAtPosition("help")) {
	                helpBtn.gameObject.SetActive(true);
					helpBtn.IsEnable = true;
					helpBtn.IsFree = false;
				} else {
					isHelped = true;
				}
			} else {
				helpBtn.gameObject.SetActive(true);
				helpBtn.IsEnable = true;
				helpBtn.IsFree = true;
			}
        }

		int cubeCount = fbx.ball.Cube.transform.childCount;
		// A readySkipTick of -1 marks the skip button as already shown for this level.
		if (isHelped && !skipBtn.gameObject.activeSelf && readySkipTick >= 0 && GameControl.Instance.GameState == GameState.Start && cubeCount <= 1)
		{
			readySkipTick += Time.deltaTime;
			if (readySkipTick >= 5 ) {
				skipBtn.gameObject.SetActive(true);
				readySkipTick = -1;
			}
		}

        // A change in cube count restarts the 5 s wait, so going from 4 to 3 starts over. A value
        // of -1 holds the tip until OnBoxTriggered rearms it.
        if (this.isHelped && cubeCount > 0 && cubeCount <= 5 && readyShowHelpLight >= 0)
        {
            if (this.lastBoxNum != cubeCount) {
                this.lastBoxNum = cubeCount;
                readyShowHelpLight = 0;
            }
            readyShowHelpLight += Time.deltaTime;
            if (readyShowHelpLight >= 5) {
				readyShowHelpLight = -1;

                var box = fbx.ball.Cube.transform.GetChild(Random.Range(0, cubeCount));
                var eff = (Transform)Reses.Instantiate("effect/Prefabs/eff_Tips");
                // The effect scales with the ball's collider radius, taking 0.5 as unit size.
                eff.localScale = Vector3.one * fbx.ball.GetComponent<SphereCollider>().radius / 0.5f;
                eff.gameObject.name = "eff_Tips";
                eff.SetParent(box, false);
                readyShowHelpLight = -1;
            }
        }

        // This check runs every frame while the state stays Start.
        if (cubeCount == 0) {
			GameControl.Instance.OnGameFinished();
		}
	}

	int lastBoxNum;
	float readyShowHelpLight;
	/// <summary>
	/// Only a box whose first child is the tip effect rearms the tip timer and records the current
	/// cube count.
	/// </summary>
	public void OnBoxTriggered(Transform box) {
		if (box.childCount == 0 || box.GetChild(0).name != "eff_Tips") {
			return;
		}
        this.readyShowHelpLight = 0;
        this.lastBoxNum = fbx.ball.Cube.transform.childCount;
	}

    /// <summary>
    /// Starts true for each panel instance and is cleared once the small ad is shown.
    /// </summary>
    bool isFirstGameToday = true;
}
