/*
 * Runs the reward box popup. Show picks a Spine skeleton and a description by box type, plays
 * "appear", and the completion handler then loops "standby". OnOpenEvent reacts to ad events from
 * the box button. On Completed it stores the settle's drops as temporary fragments, saves, and
 * runs the callback. On CompletedClosed it clears those temporaries and plays "open". It then
 * flies one icon per pair of drop entries out of the box toward the game panel's home button, and
 * hides the panel after the last icon arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class BoxPanel : PanelBase<BoxPanel> {
	public Image fragTemplet;
	public SkeletonGraphic spBox;
	public GameObject boxInfo;
	public AdsButton boxBtn;
	public Button colseBtn;
	public Text boxDesc;

	BoxType boxType;
	Settle boxSettle;
	Action onOpened;

	void Start () {
		fragTemplet.gameObject.SetActive(false);
	}
	
	void Update () {
	}

	/// <summary>
	/// Stores the settle and callback that OnOpenEvent reads later. A type other than Mail or
	/// OnLine leaves the previous skeleton and description in place.
	/// </summary>
	public void Show(BoxType type, string adSite, Settle settle, Action onOpened) {
		this.boxType = type;
		this.boxBtn.adSite = adSite;
		this.boxSettle = settle;
		this.onOpened = onOpened;
		Show();
		switch (type) {
			case BoxType.Mail : 
				this.spBox.skeletonDataAsset = Reses.Load("Spine/sp_theme_gift02_SkeletonData");
				this.spBox.Initialize(true);
				this.boxDesc.text = Reses.LocalString("IDS_OpenBoxDesc1");
			break;
			case BoxType.OnLine :
				this.spBox.skeletonDataAsset = Reses.Load("Spine/sp_theme_gift_SkeletonData");
				this.spBox.Initialize(true);
				this.boxDesc.text = Reses.LocalString("IDS_OpenBoxDesc");
			break;
		}

		// Appear starts from the setup pose on track 0, and the completion handler replaces it
		// with the looping standby.
		this.spBox.AnimationState.Complete += OnSpineCompleteEvent;
		this.spBox.AnimationState.ClearTracks();
		this.spBox.Skeleton.SetSlotsToSetupPose();
		this.spBox.AnimationState.SetAnimation (0, "appear", false);
	}

	void OnSpineCompleteEvent(Spine.TrackEntry trackEntry) {
		// Only the end of "appear" switches clips; "standby" loops and "open" is left on its last
		// frame.
		if (trackEntry.animation.name == "appear") {
				this.spBox.AnimationState.ClearTracks();
				this.spBox.Skeleton.SetSlotsToSetupPose();
				this.spBox.AnimationState.SetAnimation (1, "standby", true);
		} 
	}

	public void OnOpenEvent(AdEvent e) {
		if (e == AdEvent.Completed) {
			// A Completed event with no settle stores nothing and skips the callback.
			if (this.boxSettle != null) {
				Caches.info.AddTempFragment(this.boxSettle.drops);
				Caches.Save();
				this.onOpened?.Invoke();
			}
		} else if (e == AdEvent.CompletedClosed) {
			Caches.info.ClearTemps();
			this.boxInfo.SetActive(false);

			colseBtn.image.overrideSprite = Reses.Load("UI/btn_zhuye");

			this.spBox.transform.localPosition = new Vector3(0, -700, 0);
			this.Invoke(0.75f, ()=>{
				this.spBox.AnimationState.ClearTracks();
				this.spBox.Skeleton.SetSlotsToSetupPose();
				this.spBox.AnimationState.SetAnimation (2, "open", false);

				// Drops hold two entries per fragment, and the even-indexed entry goes to
				// Items.GetItem, so six entries give count 3.
				int count = this.boxSettle.drops.Count / 2;
				float width = fragTemplet.GetComponent<RectTransform>().rect.width + 100;
				// Mathf.Min yields 0 for one icon, so it is centred. Otherwise the row starts half
				// a slot left: count 2 puts icons at -width/2 and +width/2. With count 3 the first
				// icon goes up to 700-100 and the other two fill that same two-slot row, lowered
				// by 100.
				float offsetX = -Mathf.Min(1, count-1) / 2.0f * width;
				float offsetY = count == 3 ? -100 : 0;
				for (int i = 0; i < count; i++) {
					int idx = i;

					// Icons appear 0.2 s apart, and idx is copied so each delayed closure keeps
					// its own index.
					this.Invoke(0.2f + i * 0.2f, ()=>{
						Level level = Items.GetItem(this.boxSettle.drops[idx * 2]).Level;
						Image frag = Instantiate(this.fragTemplet);
						frag.transform.SetParent(this.fragTemplet.transform.parent, false);
						frag.overrideSprite = level.Fragment.Icon;
						frag.gameObject.SetActive(true);
						// Each icon starts 120 units above the box at zero scale and grows into
						// its slot.
						frag.transform.localPosition = this.spBox.transform.localPosition + new Vector3(0, 120, 0);
						frag.transform.localScale = Vector3.zero;

						frag.transform.GetChild(0).GetComponent<Text>().text = level.Title;

						Vector3 pos;
						if (count <= 2) {
							pos = new Vector3(offsetX + idx * width, 200 + offsetY, 0);
						} else {
							if (idx == 0) {
								pos = new Vector3(0, 700 + offsetY, 0);
							} else {
								pos = new Vector3(offsetX + (idx - 1) * width, 200 + offsetY, 0);
							}
						}

						float bouceDuration = 0.75f;
						float backDuration = 0.75f;
						Sequence seq = DOTween.Sequence()
							.Append(frag.transform.DOScale(1, bouceDuration))
							.Join(frag.transform.DOLocalJump(pos, 0.2f, 1, bouceDuration, false));

						// The grow-and-jump runs for 0.75 s. Scaling to 1 when already at 1 acts
						// as a 0.75 s hold. The icon then shrinks to 0.1 while jumping to the home
						// button's world position, with lower arcs for later icons.
						DOTween.Sequence()
							.Append(seq)
							.Append(frag.transform.DOScale(1, 0.75f))
							.Append(DOTween.Sequence()
								.Append(frag.transform.DOScale(0.1f, backDuration))
								.Join(frag.transform.DOJump(GamePanel.Instance.homeBtn.transform.position, 4 - idx, 1, backDuration, false))
								.OnComplete(()=>{
									Destroy(frag.gameObject);
									// Only the last icon's completion schedules Hide, 0.45 s
									// later.
									if (idx == count - 1) {
										this.Invoke(0.45f, Hide);
									}
								})
							);


					});	
				}
			});
		}
	}
}
