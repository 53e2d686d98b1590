/*
 * Header row cell for one theme. It shows the lock icon and shifts the title 60 to the right when
 * the theme is locked. Progress appears as collected/needed, capped at needed (12 of 10 shows
 * 10/10), and is blank when no unlock count is required.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class MainLevelSection : TableViewCell
{
    public Image lockImg;
    public Text title;
    public Text num;

    void Start()
    {

    }

    void Update()
    {

    }

    public void UpdateUI(Theme theme)
    {
        lockImg.gameObject.SetActive(!theme.IsUnlocked);
        title.text = theme.Name;
        title.transform.localPosition = new Vector3(theme.IsUnlocked ? 0 : 60, 0, 0);
        if(theme.UnlockNeedNum > 0)
        {
            num.text = string.Format("{0}/{1}", Mathf.Min(theme.Num, theme.UnlockNeedNum), theme.UnlockNeedNum);
        }
        else
        {
            num.text = "";
        }
    }
}
