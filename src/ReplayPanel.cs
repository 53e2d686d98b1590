/*
 * Shows a replay prompt for a level with its title, theme images and a 3D model that pops up. The
 * description key depends on whether the level's repeat is over. OnReplayClicked chooses the
 * level, calls PopToEnd and logs a LevelRepeat event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReplayPanel : PanelBase<ReplayPanel>
{
    public Transform root;
    public Image bg;
    public Image part;
    public Text title;
    public Text desc;

    private Level theLevel;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(Level level)
    {
        base.Show();
        theLevel = level;
        title.text = level.Title;
        bg.overrideSprite = level.Theme.SceneBg;
        part.overrideSprite = level.Theme.ScenePart;
        desc.text = level.IsRepeatOver ? "IDS_ReplayNoFragDesc" : "IDS_ReplayDesc";

        // Only the model and pan2 stay visible; the ball, its cube and pan are switched off.
        FbxObject obj = FbxObject.CreateFbxObject(level, root);
        obj.ball.gameObject.SetActive(false);
        obj.ball.Cube.gameObject.SetActive(false);
        obj.pan.SetActive(false);
        obj.pan2.SetActive(true);
        obj.mod.gameObject.SetActive(true);
        
        // Scale runs to 1.3 in 0.15s and then to 1.1 in 0.25s; the 0.4s total matches the 0.4s
        // rise to y 2.5 on the next line.
        DOTween.Sequence().Append(obj.mod.DOScale(1.3f, 0.15f)).Append(obj.mod.DOScale(1.1f, 0.25f));
        obj.mod.DOLocalMoveY(2.5f, 0.4f);
    }

    public void OnReplayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        GameControl.Instance.ChooseLevel(theLevel.Id);
        PopToEnd();
        AdsManager.LogEvent(theLevel.Id.ToString(), "LevelRepeat");
    }
}
