/*
 * Runs a level from loading to result as a per-frame state machine. Start loads the data tables
 * and cache, then resumes the saved level or opens the level menu. ChooseLevel and StartLevel
 * build the level's FbxObject, set the sphere physics and enter Ready, where Update turns the
 * scene into place and moves to Start. After OnGameFinished sets Ending, Update advances each
 * timed state to the next enum value when its StateTime runs out, through the path, effect and
 * model steps to AnimaEnd, which hands off to ReadyNextLevel for settlement and the next level.
 * The static flags read the package type of the one instance Awake stores.
 */
using System.Collections.Generic;
using UnityEngine;

public enum GameState {
    Start, Running, Finished, Ready, Ending,
    RotPath, Animate, HidePath, ShowMod, ScaleUpMod, ScaleDownMod, ModWait, AnimaEnd,
}

public enum GamingType {
    None, ReChallenge, ChoosedHidden, ChoosedPay,
}

public enum PackageType {
    Release, Outer_OpenAll_NoVip, Inner_OpenAll_WithVip,
    Debug_NoLimit, DebugRes,
}

public class GameControl : MonoBehaviour {
    public static GameControl Instance { get; set;}
    public GameObject root;
    public SphereParams sphereParams;
    public PackageType packageType = PackageType.Release;

    /// <summary>
    /// Before Awake sets Instance, IsDebugRes, IsEnableVip and IsVip give false while IsEnableGDRP
    /// and IsEnableReview give true.
    /// </summary>
    public static bool IsDebugRes {
        get { return Instance != null && Instance.packageType == PackageType.DebugRes; }
    }
    public static bool IsEnableGDRP {
        get { return (Instance == null || Instance.packageType != PackageType.Inner_OpenAll_WithVip && Instance.packageType != PackageType.Debug_NoLimit); }
    }
    public static bool IsEnableReview {
        get { return (Instance == null || Instance.packageType != PackageType.Inner_OpenAll_WithVip && Instance.packageType != PackageType.Debug_NoLimit); }
    }

    public static bool IsEnableVip {
        get {
        return Instance != null && App.HasNoAds && (Instance.packageType == PackageType.Release
            || Instance.packageType == PackageType.Outer_OpenAll_NoVip);
        }
    }

    public static bool IsVip {
    get {
        if (Instance == null) { return false; }
        switch (Instance.packageType) {
        case PackageType.Inner_OpenAll_WithVip:
        return true;
        default:
        return Caches.info != null && Caches.info.IApPurchases.Contains(IapIds.NoAds);
        }
        }
    }

    public Level theLevel;
    private GamingType gamingType = GamingType.None;
    private bool isNewbied = false;

    /// <summary>
    /// Seconds spent in each timed state before Update moves to the next enum value. Ready, Start
    /// and AnimaEnd have no entry and never advance by time, and the chain follows enum order, so
    /// inserting a value between Ending and AnimaEnd changes it.
    /// </summary>
    private readonly Dictionary<GameState, float> StateTime = new Dictionary<GameState, float>()
    {
        { GameState.Ending, 0.001f },
	    { GameState.RotPath, 0.15f },
        { GameState.Animate, 0.001f },
	    { GameState.HidePath, 0.15f },
        { GameState.ShowMod, 0.001f },
	    { GameState.ScaleUpMod, 0.15f },
	    { GameState.ScaleDownMod, 0.25f },
        { GameState.ModWait, 1f },
    };
    /// <summary>
    /// Scale growth per second: ScaleUpMod adds 2 × 0.15 = 0.3 and ScaleDownMod removes 1 × 0.25 =
    /// 0.25, a net gain of about 0.05.
    /// </summary>
    private readonly float kScale = 2f;
    private GameState _gameState;
    public GameState GameState {
        get { return _gameState; }
        // Every assignment, even of the same state, restarts the timer that Update compares with
        // StateTime.
        set { _gameState = value; currStateTime = 0; }
    }
 
    public string AdSite {
        get { return "help"; }
    }
    public bool isBackHome { get; set; } = true;
    private void Awake() {
        Instance = this;
    }

    private void Start() {
        AudioManager.Volume = PlayerPrefs.GetInt("Sound", 1);
        GameCenterManager.GetInstance().Start();
        int count = root.transform.childCount;
        for (int i = 0; i < count; i++) {
            Destroy(root.transform.GetChild(0).gameObject);
        }
        Items.Load();

        PayConfigs.Load();
        Levels.Load();
        Themes.Load();
        Achievements.Load();
        Trophys.Load();
        Caches.Load();

        AdsManager.IniGSDK();
        PanelBase<GamePanel>.Instance.Show();

        // Until the newbie level is archived the saved current level resumes; afterwards the level
        // menu opens.
        if (!Caches.info.ArchLevels.Contains(Levels.NewbieLevel)) {
            ChooseLevel(Caches.info.CurrLevel);
        } else {
            PanelBase<MainLevelPanel>.Instance.Show(0);
        }
    }

    private void StartLevel(int levelId)
    {
        Level level = Levels.GetLevel(levelId);
        if (level == null) { return; }

        AudioManager.PlayEffect("Sound/sound003");

        // The level being left is archived and the new id saved. The old fbx becomes lastFbx so
        // Ready turns both scenes together; after ChooseLevel both are already null, so only the
        // direct jump from ReadyNextLevel keeps the old scene and archives its level.
        if (theLevel != null) {
            Caches.info.ArchLevels.AddOnly(theLevel.Id);
        }
        Caches.info.CurrLevel = levelId;
        lastFbx = fbx;
        Caches.Save();

        theLevel = level;
        sphereParams.Force = new Vector3(0f, level.Force, 0f);
        sphereParams.Rigidbody.mass = level.Mass;
        sphereParams.Rigidbody.drag = level.Drag;
        this.fbx = FbxObject.CreateFbxObject(level, root.transform);
        // The new scene starts a quarter turn back around rotCenter, and Ready turns it +90
        // degrees into place from rotAngle 0.
        this.fbx.root.RotateAround(this.rotCenter, new Vector3(0f, 0f, 1f), -90);
        this.rotAngle = 0;

        GameState = GameState.Ready;

        PanelBase<GamePanel>.Instance.HideNewbieHand();
        PanelBase<GamePanel>.Instance.UpdateUI(theLevel);

        AdsManager.ReadyAtPostion("help");
        AdsManager.ReadyAtPostion("hidden");
        AdsManager.ReadyAtPostion("pass");
        AdsManager.ReadyAtPostion("box1");

    }

    public void OnGameFinished() {
        AudioManager.PlayEffect("Sound/sound002");
        this.GameState = GameState.Ending;
        AdsManager.LogEvent(theLevel.Id.ToString(), "LevelProgress");
    }

    public void ChooseLevel(int id, bool continueNone=false) {
        Level level = Levels.GetLevel(id);
        if (level == null) { return; }

        // Re-choosing the level already loaded and waiting in Start does nothing, so the scene is
        // not rebuilt.
        if (theLevel != null && id == theLevel.Id && this.fbx != null && this.GameState == GameState.Start) {
            return;
        }

        if (fbx != null) {
            fbx.DestroySelf();
            fbx = null;
            theLevel = null;
        }

        if (lastFbx != null) {
            lastFbx.DestroySelf();
            lastFbx = null;
        }

        gamingType = GamingType.None;
        // Sets how the result is handled: already archived means ReChallenge, then hidden, then
        // pay; continueNone keeps None, the normal progression path.
        if (!continueNone) {
            if (Caches.info.ArchLevels.Contains(id)) {
                gamingType = GamingType.ReChallenge;
            } else if (level.IsHidden) {
                gamingType = GamingType.ChoosedHidden;
            } else if (level.IsPay) {
                gamingType = GamingType.ChoosedPay;
            }
        }
        StartLevel(id);
    }

    private void ReadyNextLevel()
    {
        GameState = GameState.Finished;
        Settle settle = Settles.Settle(theLevel);
        if (settle.isFirstPlay && theLevel.IsNormal && Levels.Next(theLevel.Id) == Levels.End) {
            Caches.CheckThemeFragments(theLevel.ThemeId);
        }
        if (gamingType == GamingType.ReChallenge) {
            if (theLevel.Theme.IsNeedPay) {
                PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                    PanelBase<FunnyLevelPanel>.Instance.Show(theLevel.Id);
                });
            } else {
                PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                    PanelBase<MainLevelPanel>.Instance.Show(theLevel.Id);
                });
            }

        } else if (gamingType == GamingType.ChoosedHidden || gamingType == GamingType.ChoosedPay)
        {
            if (theLevel.Theme.IsNeedPay) {
                PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                    PanelBase<FunnyLevelPanel>.Instance.Show(theLevel.Id);
                });
            } else {
                PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                    PanelBase<MainLevelPanel>.Instance.Show(theLevel.Id);
                });
            }


        } else if (settle.type == SettleType.Victory && settle.isFirstPlay) {
            int nId = Levels.Next(theLevel.Id);
            if (nId == Levels.End) {
                PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                    PanelBase<MainLevelPanel>.Instance.Show(theLevel.Id);
                });
            } else {
                StartLevel(nId);
            }
        } else {
            PanelBase<SettlePanel>.Instance.Show(theLevel, settle, delegate {
                int nId = Levels.Next(theLevel.Id);
                if (nId == Levels.End) {
                    PanelBase<MainLevelPanel>.Instance.Show(theLevel.Id);
                } else {
                    StartLevel(nId);
                }
            });
        }
    }

    private void FixedUpdate()
    {

    }
    public GameObject lastPassEffect { get; set; }
    public void DestroyLastPassEffect()
    {
        if (lastPassEffect != null) {
            Destroy(lastPassEffect);
            lastPassEffect = null;
        }
    }

    Vector3 rotCenter = new Vector3(0f, -20f, 0f);
    private void Update() {
        currStateTime += Time.deltaTime;
        float maxTime = 0;
        GameState preState = this.GameState;
        if (StateTime.ContainsKey(this.GameState)) {
            maxTime = StateTime[this.GameState];
        }
        switch (this.GameState) {
        case GameState.Ready: {
            // Turns about 130.5 degrees per second. The last step is cut so the total is exactly
            // 90: at rotAngle 85 with a 10 degree step, rotAngle becomes 95 and the step 5.
            float angle = 90 * Time.deltaTime * 1.45f;
            rotAngle += angle;
            if (rotAngle >= 90) {
                angle -= (rotAngle - 90);
            }
            fbx.root.RotateAround(rotCenter, new Vector3(0f, 0f, 1f), angle);
            if (lastFbx != null) {
                lastFbx.root.RotateAround(rotCenter, new Vector3(0f, 0f, 1f), angle);
            }
            if (rotAngle >= 90) {
                fbx.root.localPosition = Vector3.zero;
                fbx.root.localEulerAngles = Vector3.zero;
                fbx.ball.Rigid.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
                GameState = GameState.Start;
                PanelBase<GamePanel>.Instance.ReadyNewbies();

                if (lastFbx != null) {
                    lastFbx.DestroySelf();
                    lastFbx = null;
                }
                this.Invoke(0.5f, () => Resources.UnloadUnusedAssets());
            }
            break;
        }
        case GameState.RotPath: {
            Vector3 angles = fbx.fbx.localEulerAngles;
            // Brings the y angle within 180 degrees of the target so the lerp takes the short way
            // round: y 350 with a target of 10 becomes -10.
            while (Mathf.Abs(angles.y - theLevel.Angle) > 180) {
                if (angles.y - theLevel.Angle > 180) {
                    angles.y -= 360;
                } else if (angles.y - theLevel.Angle < -180){
                    angles.y += 360;
                }
            }

            // Lerps from the already moved angle each frame, so the motion eases out; t reaches 1
            // when the 0.15 s timer ends and lands on the target.
            angles.y = Mathf.Lerp(angles.y, theLevel.Angle, currStateTime / maxTime);
            fbx.fbx.localEulerAngles = angles;
            break;
        }
        case GameState.Animate: {
            // Levels at index 2, 5, 8 and so on, and hidden ones, get the win effect, the others
            // the pass effect, each destroyed after 5 s; the 0.001 duration makes this case run on
            // a single frame in practice.
            if ((theLevel.Index + 1) % 3 == 0 || theLevel.IsHidden) {
                Transform tfEffect = Reses.Instantiate("effect/Prefabs/eff_win");
                tfEffect.SetParent(PanelBase<GamePanel>.Instance.transform, false);
                lastPassEffect = tfEffect.gameObject;
                this.Invoke(5f, () => DestroyLastPassEffect());
            } else {
                Transform tfEffect = Reses.Instantiate("effect/Prefabs/eff_pass");
                tfEffect.SetParent(PanelBase<GamePanel>.Instance.transform, false);
                lastPassEffect = tfEffect.gameObject;
                this.Invoke(5f, () => DestroyLastPassEffect());
            }
            break;
        }
        case GameState.HidePath: {
            fbx.path.GetComponent<Renderer>().material.SetColor("_Color",
                new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0.1f, currStateTime / maxTime)));
            break;
        }
        case GameState.ShowMod:
            fbx.pan.SetActive(false);
            fbx.pan2.SetActive(true);
            fbx.mod.gameObject.SetActive(true);
            break;
        case GameState.ScaleUpMod:
            fbx.mod.transform.Translate(Vector3.up * Time.deltaTime * 5f, Space.Self);
            fbx.mod.transform.localScale += Vector3.one * Time.deltaTime * kScale;
            break;
        case GameState.ScaleDownMod:
            fbx.mod.transform.Translate(Vector3.up * Time.deltaTime * 5f, Space.Self);
            fbx.mod.transform.localScale -= Vector3.one * Time.deltaTime * kScale * 0.5f;
            break;
        case GameState.AnimaEnd:
            // At index 4 ReadyNextLevel is delayed 0.4 s, and switching to Finished now stops
            // AnimaEnd from scheduling it again on later frames.
            if (theLevel.Index == 4) {
                Invoke("ReadyNextLevel", 0.4f);
                GameState = GameState.Finished;
            } else {
                ReadyNextLevel();
            }
            break;
        }
        
        // Timed states advance by one enum value when their time is up, unless a case already
        // changed the state this frame.
        if (preState == this.GameState && (currStateTime >= maxTime && maxTime > 0)) {
            this.GameState = (GameState)((int)this.GameState + 1);
        }
    }

    private FbxObject lastFbx;
    public FbxObject fbx;
    private float rotAngle = 0;
    private float currStateTime = 0;
}
