using UnityEngine;

public enum LevelType
{
    Normal, Hidden, SubHidden, Pay
}

/// <summary>
/// One row of the level table; its progress (finished, fragments, payment) lives in Caches.info.
/// Hidden and pay levels are fragment levels: they open once all their fragments are collected.
/// </summary>
public class Level
{
    public int Id { get; set; }

    /// <summary>
    /// Position in its own list: Levels.Normals, Levels.Hiddens or Levels.Pays.
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// Previous normal level of the same theme, 0 for the first one; in a pay group the previous
    /// member.
    /// </summary>
    public int PreId { get; set; }

    public int ThemeId { get; set; }
    public LevelType Type { get; set; }

    /// <summary>
    /// Pay group; members of one group sit next to each other in the theme's order.
    /// </summary>
    public int Group { get; set; }

    public string Title { get; set; }
    public int FragmentId { get; set; }
    public int PayId { get; set; }

    /// <summary>
    /// First-play drop: percent, item id and count.
    /// </summary>
    public int DropRate { get; set; }
    public int DropId { get; set; }
    public int DropNum { get; set; }

    /// <summary>
    /// Mail gift box: percent, item id (0 = random) and weight, count pairs.
    /// </summary>
    public int MailRate { get; set; }
    public int MailDropId { get; set; }
    public int[] MailDropNum { get; set; }

    public Res Icon { get; set; }

    /// <summary>
    /// Model name: the view Resources/Models/File.
    /// </summary>
    public string File { get; set; }

    public Color Color { get; set; }
    public float Angle { get; set; }
    public Vector3 Position { get; set; }
    public float BrushWidth { get; set; }

    /// <summary>
    /// Help is offered once this many cubes or fewer remain.
    /// </summary>
    public int HelpTime { get; set; }
    public int HelpBallNum { get; set; }
    public int Score { get; set; }
    public bool IsShowDouble { get; set; }
    public bool IsShowAd { get; set; }
    public float Mass { get; set; }
    public float Drag { get; set; }
    public float Force { get; set; }

    public bool IsNormal { get { return Type == LevelType.Normal; } }
    public bool IsHidden { get { return Type == LevelType.Hidden || Type == LevelType.SubHidden; } }
    public bool IsPay { get { return Type == LevelType.Pay; } }

    public Theme Theme { get { return Themes.GetTheme(ThemeId); } }
    public PayConfig Pay { get { return PayConfigs.GetPay(PayId); } }
    public Item Fragment { get { return Items.GetItem(FragmentId); } }

    public bool IsFinished { get { return Caches.info.ArchLevels.Contains(Id); } }

    /// <summary>
    /// Not a pay level, or its group is paid: its PayConfig's videos watched reach a positive
    /// Price, or its store product was bought.
    /// </summary>
    public bool IsPayed
    {
        get
        {
            if (!IsPay)
            {
                return true;
            }
            var pay = Pay;
            if (pay == null)
            {
                return false;
            }
            return pay.Price > 0 && ListHelper.Get(Caches.info.VideoWatched, pay.Id) >= pay.Price
                || pay.IapId != null && Caches.info.IApPurchases.Contains(pay.IapId);
        }
    }

    /// <summary>
    /// A fragment level: all its fragments collected. A normal level: the first of its theme or
    /// its previous level finished.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (IsNormal)
            {
                var pre = Levels.GetLevel(PreId);
                return pre == null || pre.IsFinished;
            }
            var item = Fragment;
            return item != null && item.Num >= item.Max;
        }
    }

    /// <summary>
    /// Playable and not finished: paid, unlocked and in an unlocked theme.
    /// </summary>
    public bool IsOpened
    {
        get
        {
            return !IsFinished && IsPayed && IsUnlocked && Theme != null && Theme.IsUnlocked;
        }
    }

    /// <summary>
    /// A replay of this level already paid out its repeat drop.
    /// </summary>
    public bool IsRepeatOver { get { return Caches.info.RepeatLevels.Contains(Id); } }

    /// <summary>
    /// Tip for a level tapped while locked: fragment progress for fragment levels, else its
    /// number.
    /// </summary>
    public string TipString
    {
        get
        {
            var item = Fragment;
            if (item != null)
            {
                return string.Format(Localization.Get("IDS_HiddenTip"), Localization.Get(Title), item.ProgressString);
            }
            return string.Format(Localization.Get("IDS_LevelTip"), Localization.Get(Title), Index + 1);
        }
    }
}
