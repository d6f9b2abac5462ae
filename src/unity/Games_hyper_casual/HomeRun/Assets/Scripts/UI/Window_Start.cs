/*
 * Runs the start screen of a side-scrolling game: an endless parallax street on the menu, level
 * browsing and achievements, and the switch into a level with a timed countdown and swipe-to-turn
 * input. Init loads prefabs and builds the tweens once, OnOpen rebuilds the scenery through
 * ReCreate each time the window opens, and Update calls Move, SpeedUp and Game every frame. The
 * Min/Max X fields hold the left and right edges of the scenery already built in each root's local
 * space, and the Random* methods extend those edges in whichever direction m_Speed points.
 * OpenLevel attaches the level's ground after the right edge and records that spot in
 * m_SpeedUpPos, so SpeedUp starts the level when that ground reaches the right side of the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Coffee.UIExtensions;

//開始時的介面
public class Window_Start : WindowBase
{
    public Image m_Title;
    public Image m_UITrigger;//操作觸發區域
    /// <summary>
    /// Image on the same GameObject as each m_AchieveShiny entry, filled in Init with matching
    /// indices.
    /// </summary>
    private Image[] m_AchieveIcon;
    public Image m_PopCloseTrigger;//關閉彈窗觸發區域
    public Image m_HelpImage;//幫助圖示
    public Text m_StartText;
    public Text m_LevelText;
    public RectTransform m_UpTrans;//上面那排按鈕集合
    public RectTransform m_Pointer;
    public RectTransform[] m_MidButtons;
    public RectTransform[] m_DownButtons;
    public RectTransform m_CloundRoot;
    public RectTransform m_SketchRoot;
    public RectTransform m_GroundRoot;
    public RectTransform m_CHRoot;
    public RectTransform m_CarRoot;
    public RectTransform m_FGRoot;
    public RectTransform m_PopRoot;
    public RectTransform m_HorizontalLayout;
    public RectTransform m_GuideTrans;
    private GameObject m_GroudPrefab;
    private GameObject[] m_HousePrefab;
    private GameObject[] m_SketchPrefab;
    internal GameObject[] m_CloundPrefab;
    private GameObject m_CharacterPrefab;
    public UIShiny[] m_AchieveShiny;
    public GameObject[] m_AndroidHideGos;
    /// <summary>
    /// Replaced by a new instance in ReCreate and by the level's own character in OpenLevel.
    /// </summary>
    public CHMain m_CHMain { get; private set; }
    public CarBase[] m_Cars { get; private set; }
    /// <summary>
    /// Stays null until the first level reaches SpeedUp, which OnOpen checks before rewinding it.
    /// </summary>
    public Sequence m_PointerTweener { get; private set; }
    //讀取時的起始地平線座標
    private float m_GroundStartMinX;
    /// <summary>
    /// Max is where the next piece goes while moving right; Min is where it goes while moving left.
    /// ReCreate resets all six to -750.
    /// </summary>
    private float m_GroundStartMaxX;
    private float m_SketchStartMinX;
    private float m_SketchStartMaxX;
    private float m_CloundStartMinX;
    private float m_CloundStartMaxX;
    //目前移動速度
    internal float m_Speed;
    //加速所到之處
    private float m_SpeedUpPos;
    //開始加速
    private bool m_SpeedUp;
    //停止移動 其它物件都不能移動
    internal bool m_StopMove;
    //停止轉動輪子
    internal bool m_StopWheel;
    /// <summary>
    /// Set by OpenLevel and cleared by GameFinish; Game does nothing while it is false.
    /// </summary>
    internal bool m_GameNow;
    /// <summary>
    /// True from OpenLevel until SpeedUp fires; while it is true, Game ignores swipe input.
    /// </summary>
    internal bool m_ChangeDirectionAble;
    //最多幾關(目前上限)
    private int m_LevelMax;
    //迄今所到達過的關卡
    private int m_LevelNowMax;
    //目前關卡
    internal int m_LevelNow;
    //用來判斷滑鼠是否有被按著
    private bool m_MouseDown;
    //點下滑鼠後往左右滑的距離
    private float m_SlideDistance;
    //判斷滑鼠是向左或向右滑動
    private float m_LastX;
    //開頭的timeline
    private Sequence m_OpenTweener;
    //取得成就時的動畫
    private Sequence[] m_AchieveTweeners;
    public override void Init(WindowName windowName)
    {
        base.Init(windowName);
        //依立即下架或未上架但已開架調整按鈕
        m_AndroidHideGos[0].SetActive(!AppConst.HideStore);
        m_AndroidHideGos[1].SetActive(!AppConst.HideAppraise);
        m_AndroidHideGos[2].SetActive(!AppConst.HideMoreGame);
        // Moves the layout down or up by UIRoot's offset for the top of the screen.
        m_HorizontalLayout.anchoredPosition = new Vector2(m_HorizontalLayout.anchoredPosition.x, m_HorizontalLayout.anchoredPosition.y + UIRoot.Instance.m_UpPos);

        // Levels 0 to m_LevelMax-1 are playable; index m_LevelMax is the extra "more games" slot
        // that RefreshNextPre and Btn_Start treat specially.
        m_LevelMax = Enum.GetValues(typeof(LevelName)).Length;
        m_LevelNow = m_LevelNowMax = Extension.ToInt(GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, string.Empty));
        // With 5 levels and a saved value of 5, so every level is cleared, the menu opens on level
        // index 4. It only steps back once.
        if (m_LevelNow >= m_LevelMax)
            m_LevelNow--;
        m_CloundPrefab = AssetBundleManager.Instance.LoadAllAsset<GameObject>(AssetBundleNames.clound);
        m_SketchPrefab = AssetBundleManager.Instance.LoadAllAsset<GameObject>(AssetBundleNames.sketch);
        m_HousePrefab = AssetBundleManager.Instance.LoadAllAsset<GameObject>(AssetBundleNames.house);
        m_GroudPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "Ground");
        m_CharacterPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "CHMain");

        // The two cars start inactive under m_CarRoot in a fixed order, Ambulance then Police.
        m_Cars = new CarBase[2];
        string[] carNames = new string[] { "Ambulance", "Police" };
        for (int i = 0; i < m_Cars.Length; i++)
        {
            var obj = Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, carNames[i]));
            obj.SetActive(false);
            var rect = obj.GetComponent<RectTransform>();
            rect.SetParent(m_CarRoot, false);
            m_Cars[i] = obj.GetComponent<CarBase>();
        }
        m_AchieveIcon = new Image[m_AchieveShiny.Length];
        m_AchieveTweeners = new Sequence[m_AchieveShiny.Length];
        for (int i = 0; i < m_AchieveIcon.Length; i++)
        {
            m_AchieveIcon[i] = m_AchieveShiny[i].GetComponent<Image>();
            // Copies the loop index so each callback plays its own shine rather than sharing the
            // loop variable.
            int index = i;
            // Squashes X to 0 and back twice (4 yoyo loops), pulses to 1.1 and back, then plays
            // the shine. It is kept alive and paused so GetAchieve can Restart it any number of
            // times.
            m_AchieveTweeners[i] = DOTween.Sequence().Append(m_AchieveIcon[i].rectTransform.DOScaleX(0, 0.15f).SetLoops(4, LoopType.Yoyo)).Append(m_AchieveIcon[i].rectTransform.DOScale(new Vector2(1.1f, 1.1f), 0.2f).SetLoops(2, LoopType.Yoyo)).AppendCallback(() => {
                m_AchieveShiny[index].Play();
            }).SetAutoKill(false).Pause();
        }
        m_Title.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "Title" + LanguageManager.Instance.GetNowLanguage());
        m_Title.SetNativeSize();
        //改為用程式調整座標，避免不同螢幕大小會導致按鈕間距大小不一
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_DownButtons[0].parent.GetComponent<RectTransform>());
        m_DownButtons[0].parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
        float buttonY = m_DownButtons[0].anchoredPosition.y;
        for (int i = 0; i < m_DownButtons.Length; i++)
        {
            // Parks every bottom button far below so the opening sequence can slide them up.
            m_DownButtons[i].anchoredPosition = new Vector2(m_DownButtons[i].anchoredPosition.x, -1000);
        }
        //建立開頭timeline
        m_OpenTweener = DOTween.Sequence().Insert(0, m_Title.rectTransform.DOAnchorPosY(1000, 0.5f).From().SetEase(Ease.InOutBounce)).Insert(0, m_DownButtons[3].DOAnchorPosY(buttonY, 0.5f)).Insert(0.1f, m_DownButtons[2].DOAnchorPosY(buttonY, 0.5f)).Insert(0.2f, m_DownButtons[1].DOAnchorPosY(buttonY, 0.5f)).Insert(0.3f, m_DownButtons[0].DOAnchorPosY(buttonY, 0.5f)).Insert(0.5f, m_Title.rectTransform.DOScale(new Vector2(0.5f, 0.5f), 0.5f).From()).Insert(0.5f, m_MidButtons[0].DOScale(Vector2.zero, 0.5f).From()).Insert(0.5f, m_MidButtons[1].DOScale(Vector2.zero, 0.5f).From()).Insert(0.5f, m_MidButtons[2].DOScale(Vector2.zero, 0.5f).From()).Pause().SetAutoKill(false);
        // A one-time slide-in of the top row, run only here and not on later opens.
        m_UpTrans.DOAnchorPosY(1000, 0.5f).From().SetDelay(0.25f);

        // Btn_Help saves this flag. Until then, the guide pops in on unscaled time, so it still
        // animates if timeScale is 0.
        if (!Extension.ToBool(GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGuide, string.Empty)))//仍然需要導引
        {
            m_GuideTrans.DOScale(new Vector2(1, -1), 0.25f).SetEase(Ease.OutBounce).SetUpdate(true);
        }
    }
    public override void OnOpen()
    {
        base.OnOpen();

        // Reloads the furthest level reached, since a finished level may have raised it.
        // m_LevelNow keeps its current value.
        m_LevelNowMax = Extension.ToInt(GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, string.Empty));
        ReCreate();
        RefreshNextPre();
        m_PopCloseTrigger.enabled = false;
        // Before the first level, no pointer tween exists yet, so the rotation is reset directly.
        if (m_PointerTweener == null)
            m_Pointer.rotation = Quaternion.identity;
        else
            m_PointerTweener.Rewind();
        m_OpenTweener.Restart();
    }
    /// <summary>
    /// Move runs first so SpeedUp and Game check the positions already advanced this frame.
    /// </summary>
    void Update()
    {
        Move();
        SpeedUp();
        Game();
    }
    private void Move()
    {
        if (!m_StopWheel)
        {
            // Every wheel gets the first wheel's angle minus deltaTime*speed*3, so a negative
            // speed spins them the other way.
            Quaternion rotation = Quaternion.Euler(0, 0, m_CHMain.m_WheelTrans[0].rotation.eulerAngles.z - Time.deltaTime * m_Speed * 3);
            for (int i = 0; i < m_CHMain.m_WheelTrans.Length; i++)
                m_CHMain.m_WheelTrans[i].rotation = rotation;
        }
        if (!m_StopMove)
        {
            // Parallax: clouds move at a quarter of the speed, sketches at half, and ground and
            // foreground at full speed.
            m_CloundRoot.anchoredPosition = new Vector2(m_CloundRoot.anchoredPosition.x - Time.deltaTime * m_Speed * 0.25f, 0);
            m_SketchRoot.anchoredPosition = new Vector2(m_SketchRoot.anchoredPosition.x - Time.deltaTime * m_Speed * 0.5f, 0);
            m_GroundRoot.anchoredPosition = new Vector2(m_GroundRoot.anchoredPosition.x - Time.deltaTime * m_Speed, 0);
            m_FGRoot.anchoredPosition = new Vector2(m_FGRoot.anchoredPosition.x - Time.deltaTime * m_Speed, 0);
            // -root.x is the left edge of the view in root space, and adding the screen width
            // gives the right edge. With root x -1000 and width 1080, ground keeps spawning until
            // the max edge passes 2080.
            if (m_Speed >= 0)
            {
                while (-m_GroundRoot.anchoredPosition.x + UIRoot.Instance.m_FullScreenSize.x >= m_GroundStartMaxX)
                    RandomGround();
                while (-m_SketchRoot.anchoredPosition.x + UIRoot.Instance.m_FullScreenSize.x >= m_SketchStartMaxX)
                    RandomSketch();
                while (-m_CloundRoot.anchoredPosition.x + UIRoot.Instance.m_FullScreenSize.x >= m_CloundStartMaxX)
                    RandomClound();
            }
            else
            {
                // Moving left, pieces spawn while the view's left edge is at or past the built
                // left edge.
                while (-m_GroundRoot.anchoredPosition.x <= m_GroundStartMinX)
                    RandomGround();
                while (-m_SketchRoot.anchoredPosition.x <= m_SketchStartMinX)
                    RandomSketch();
                while (-m_CloundRoot.anchoredPosition.x <= m_CloundStartMinX)
                    RandomClound();
            }
        }
    }
    private void SpeedUp()
    {
        if (!m_SpeedUp)
            return;
        // m_SpeedUpPos is where the level's ground begins, so this fires once that point reaches
        // the right side of the screen.
        if (-m_GroundRoot.anchoredPosition.x + UIRoot.Instance.m_FullScreenSize.x >= m_SpeedUpPos)
        {
            m_SpeedUp = false;
            m_ChangeDirectionAble = false;
            // m_LoadingBG works as an input blocker; clearing it lets the player swipe.
            UIRoot.Instance.m_LoadingBG.raycastTarget = false;
            m_Speed = AppConst.SpeedNormal;
            // The pointer makes one full turn over the level time. It then blocks input, plays the
            // time-over sound, waits one second and fails the level.
            m_PointerTweener = DOTween.Sequence().Append(m_Pointer.DORotate(new Vector3(0, 0, -360), LevelManager.Instance.m_LevelNow.m_LevelTime, RotateMode.FastBeyond360).SetEase(Ease.Linear)).AppendCallback(()=>
            {
                UIRoot.Instance.m_LoadingBG.raycastTarget = true;
                SoundManager.Instance.PlayEffect(SoundName.effect_timeOver);
            }).AppendInterval(1).AppendCallback(()=> {
                LevelManager.Instance.m_LevelNow.Failed(0);
            });
            LevelManager.Instance.m_LevelNow.LevelStart();
        }
    }
    private void Game()
    {
        if (!m_GameNow)
            return;
        bool isLastPos = false;
        // Ground x falls while moving right, so a stop is reached once x drops to its threshold.
        // Earlier stops are set to MinValue so they fire once. The last stop fires every frame and
        // sets isLastPos until GameFinish clears it. The break allows at most one arrival per
        // frame.
        for (int i = 0; i < LevelManager.Instance.m_LevelNow.m_StopPosX.Length; i++)
        {
            if (m_GroundRoot.anchoredPosition.x <= LevelManager.Instance.m_LevelNow.m_StopPosX[i])
            {
                if(i!= LevelManager.Instance.m_LevelNow.m_StopPosX.Length-1)
                    LevelManager.Instance.m_LevelNow.m_StopPosX[i] = float.MinValue;
                else
                    isLastPos = true;
                LevelManager.Instance.m_LevelNow.ArrivePos(i);
                break;
            }
        }
        // Swipes are ignored while input is blocked or during the speed-up.
        if (UIRoot.Instance.m_LoadingBG.raycastTarget || m_ChangeDirectionAble)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            m_LastX = Input.mousePosition.x;
            m_MouseDown = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_SlideDistance = 0;
            m_MouseDown = false;
        }
        if (m_MouseDown)
        {
            // While the bag is dragging an item, the swipe does not accumulate at all.
            Window_Bag window_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
            if (window_Bag != null)
                if (window_Bag.m_IsDragItemNow)//使用道具不可迴轉
                    return;
            // Drag distance adds up across frames. For example, 120 px then 90 px gives 210 and
            // turns right.
            m_SlideDistance += Input.mousePosition.x - m_LastX;
            m_LastX = Input.mousePosition.x;
            // At the last stop only a right turn is refused. A left swipe past -200 still turns.
            if (m_SlideDistance >= 200 && !isLastPos)
            {
                ChangeDirection(1);
            }
            else if (m_SlideDistance <= -200)
            {
                ChangeDirection(-1);
            }
            else
            {
                // Below the threshold, the press stays active and keeps adding up.
                return;
            }
            // After a turn, the player must press again before the next one.
            m_MouseDown = false;
            m_SlideDistance = 0;
        }
    }
    private void ReCreate()
    {
        // Destroy runs at the end of the frame, so childCount does not shrink during these loops
        // and every child is removed.
        for (int i = 0; i < m_CloundRoot.childCount; i++)
            Destroy(m_CloundRoot.GetChild(i).gameObject);
        for (int i = 0; i < m_SketchRoot.childCount; i++)
            Destroy(m_SketchRoot.GetChild(i).gameObject);
        for (int i = 0; i < m_GroundRoot.childCount; i++)
            Destroy(m_GroundRoot.GetChild(i).gameObject);
        for (int i = 0; i < m_CHRoot.childCount; i++)
            Destroy(m_CHRoot.GetChild(i).gameObject);
        for (int i = 0; i < m_FGRoot.childCount; i++)
            Destroy(m_FGRoot.GetChild(i).gameObject);
        m_CHMain = Instantiate(m_CharacterPrefab).GetComponent<CHMain>();
        m_CHMain.GetComponent<RectTransform>().SetParent(m_CHRoot, false);
        // All four scrolling roots start at zero so they line up with the reset edges below.
        m_FGRoot.anchoredPosition = m_GroundRoot.anchoredPosition = m_SketchRoot.anchoredPosition = m_CloundRoot.anchoredPosition = Vector2.zero;
        m_CloundStartMinX = m_SketchStartMinX = m_GroundStartMinX = m_CloundStartMaxX = m_SketchStartMaxX = m_GroundStartMaxX = -750;
        // The menu scenery scrolls at the speed-up speed.
        m_Speed = AppConst.SpeedUp;
        m_SpeedUp = m_StopMove = m_StopWheel = m_GameNow = false;
        m_SlideDistance = 0;
        m_LastX = Input.mousePosition.x;
        // Calls Update directly so Move fills the screen with scenery at once. SpeedUp and Game
        // return early because their flags were just cleared.
        Update();
    }
    private void RandomGround()
    {
        var obj = Instantiate(m_GroudPrefab);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.SetParent(m_GroundRoot, false);
        float sizeX = 50;
        // The range is rolled again on each check, but i always reaches 2 and can never pass 3, so
        // a block gets 2 or 3 houses.
        for (int i = 0; i < UnityEngine.Random.Range(2, 4); i++)
        {
            var houseObj = Instantiate(m_HousePrefab[UnityEngine.Random.Range(0, m_HousePrefab.Length)]);
            RectTransform houseRect = houseObj.GetComponent<RectTransform>();
            houseRect.SetParent(rect, false);
            // Each house adds a 25-49 gap, its own width and the width of each of its children. A
            // 50 px margin sits at each end, plus a 25-49 tail.
            sizeX += UnityEngine.Random.Range(25, 50);
            houseRect.anchoredPosition = new Vector2(sizeX, houseRect.anchoredPosition.y);
            sizeX += houseRect.sizeDelta.x;
            for(int j=0;j< houseRect.childCount; j++)
            {
                sizeX += houseRect.GetChild(j).GetComponent<RectTransform>().sizeDelta.x;
            }
        }
        sizeX+= 50;
        sizeX += UnityEngine.Random.Range(25, 50);
        rect.sizeDelta = new Vector2(sizeX, rect.sizeDelta.y);
        // Moving right: with max -750 and width 600, the block goes at -750 and max becomes -150
        // plus a 200-299 gap. Moving left, min moves back by the width first so the block ends at
        // the old edge.
        if (Mathf.Sign(m_Speed) >= 0)
        {
            rect.anchoredPosition = new Vector2(m_GroundStartMaxX, rect.anchoredPosition.y);
            m_GroundStartMaxX += sizeX;
            m_GroundStartMaxX += UnityEngine.Random.Range(200, 300);
        }
        else
        {
            m_GroundStartMinX -= sizeX;
            rect.anchoredPosition = new Vector2(m_GroundStartMinX, rect.anchoredPosition.y);
            m_GroundStartMinX -= UnityEngine.Random.Range(200, 300);
        }
    }
    private void RandomSketch()
    {
        var obj = Instantiate(m_SketchPrefab[UnityEngine.Random.Range(0, m_SketchPrefab.Length)]);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.SetParent(m_SketchRoot, false);
        // The gap comes first, then placement, then the width. Moving left, both are subtracted
        // before placement, so the sketch sits fully left of the old edge.
        if (Mathf.Sign(m_Speed) >= 0)
        {
            m_SketchStartMaxX += UnityEngine.Random.Range(25, 100);
            rect.anchoredPosition = new Vector2(m_SketchStartMaxX, rect.anchoredPosition.y);
            m_SketchStartMaxX += rect.sizeDelta.x;
        }
        else
        {
            m_SketchStartMinX -= UnityEngine.Random.Range(25, 100);
            m_SketchStartMinX -= rect.sizeDelta.x;
            rect.anchoredPosition = new Vector2(m_SketchStartMinX, rect.anchoredPosition.y);
        }
    }
    private void RandomClound()
    {
        var obj = Instantiate(m_CloundPrefab[UnityEngine.Random.Range(0, m_CloundPrefab.Length)]);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.SetParent(m_CloundRoot, false);
        if (Mathf.Sign(m_Speed) >= 0)
        {
            m_CloundStartMaxX += UnityEngine.Random.Range(100, 400);
            // Clouds also get a random height from 270 to 699.
            rect.anchoredPosition = new Vector2(m_CloundStartMaxX, UnityEngine.Random.Range(270, 700));
            m_CloundStartMaxX += rect.sizeDelta.x;
        }
        else
        {
            m_CloundStartMinX -= UnityEngine.Random.Range(100, 400);
            m_CloundStartMinX -= rect.sizeDelta.x;
            rect.anchoredPosition = new Vector2(m_CloundStartMinX, UnityEngine.Random.Range(270, 700));
        }
    }
    private void RefreshNextPre()
    {
        RefreshAchieve();
        m_StartText.text = LanguageManager.Instance.GetLanguage(LanguageID.BtnStart);
        m_LevelText.text = LanguageManager.Instance.GetLanguage(LanguageID.BtnLevel).Replace("[num]", (m_LevelNow + 1).ToString());
        // The previous-level button is hidden on level 0; only its Image is toggled.
        if (m_LevelNow <= 0)
            m_MidButtons[2].GetComponent<Image>().enabled = false;
        else
            m_MidButtons[2].GetComponent<Image>().enabled = true;
        // The slot past the last level shows the more-games text on both labels and hides next and
        // help. Btn_Start then opens the link.
        if (m_LevelNow >= m_LevelMax)
        {
            m_LevelText.text= m_StartText.text = LanguageManager.Instance.GetLanguage(LanguageID.BtnMoreGame);
            m_MidButtons[1].GetComponent<Image>().enabled = false;
            m_HelpImage.enabled = false;
        }
        else
        {
            // Next shows only below the furthest level reached. With m_LevelNowMax 3, levels 0-2
            // show it and level 3 does not.
            if (m_LevelNow >= m_LevelNowMax)
                m_MidButtons[1].GetComponent<Image>().enabled = false;
            else
                m_MidButtons[1].GetComponent<Image>().enabled = true;
            m_HelpImage.enabled = true;
        }
    }
    public void RefreshAchieve()
    {
        // Each level has three achievements saved as "L{level}A{i}". Slot 0 always uses the L0A0
        // sprite, so it looks the same on every level.
        for(int i = 0; i < 3; i++)
        {
            string achieveKey = "L" + m_LevelNow + "A" + i;
            if(Extension.ToBool(GameDataManager.GetSerializeData(AppConst.GameGlobalFile, achieveKey, string.Empty)))
            {
                if (i == 0)
                    achieveKey = "L0A0";
                m_AchieveIcon[i].sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, achieveKey);
                m_AchieveIcon[i].enabled = true;
                m_AchieveShiny[i].Play();
            }
            else
            {
                m_AchieveIcon[i].enabled = false;
            }
        }
    }
    /// <summary>
    /// Uses the same sprite rule as RefreshAchieve. For slots 1 and 2, achieveName must be a
    /// texture name.
    /// </summary>
    public void GetAchieve(string achieveName, int index)
    {
        if (index == 0)
            m_AchieveIcon[index].sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "L0A0");
        else
            m_AchieveIcon[index].sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, achieveName);
        m_AchieveIcon[index].enabled = true;
        m_AchieveTweeners[index].Restart();
    }

    /// <summary>
    /// Motion and wheels restart even when the direction does not change. direction is expected to
    /// be 1 or -1, compared with the sign of m_Speed, and the character root is mirrored on X.
    /// </summary>
    public void ChangeDirection(int direction)
    {
        m_CHMain.StartMove();
        m_StopMove = m_StopWheel = false;
        if (Mathf.Sign(m_Speed) == direction)
            return;
        m_Speed = -m_Speed;
        m_CHMain.m_Root.localScale = new Vector3(direction, 1, 1);
    }

    /// <summary>
    /// Clearing the last stop ends the arrivals Game triggers each frame. This also blocks input
    /// and pauses the countdown made in SpeedUp.
    /// </summary>
    public void GameFinish()
    {
        m_GameNow = false;
        UIRoot.Instance.m_LoadingBG.raycastTarget = true;
        LevelManager.Instance.m_LevelNow.m_StopPosX[LevelManager.Instance.m_LevelNow.m_StopPosX.Length - 1] = float.MinValue;
        m_PointerTweener.Pause();
    }

    public void OpenLevel(int levelIndex)
    {
        var levelBase = LevelManager.Instance.OpenLevel((LevelName)levelIndex, true);
        m_LevelNow = levelIndex;
        RefreshNextPre();
        // Plays the opening sequence backwards to send the menu UI off screen.
        m_OpenTweener.PlayBackwards();
        var chRect = levelBase.m_CHMain.GetComponent<RectTransform>();
        // The level's character takes the old one's place, and then the old one is destroyed.
        chRect.SetParent(m_CHRoot);
        chRect.anchoredPosition = m_CHMain.GetComponent<RectTransform>().anchoredPosition;
        Destroy(m_CHMain.gameObject);
        m_CHMain = levelBase.m_CHMain;

        m_SpeedUpPos = m_GroundStartMaxX;

        // Shifts the stop positions by the level's start. A start of 2000 turns a stop of 500 into
        // -1500, compared against ground x in Game.
        for (int i = 0; i < levelBase.m_StopPosX.Length; i++)
            levelBase.m_StopPosX[i] -= m_SpeedUpPos;
        // GetChild(0) takes the next piece each pass because reparenting removes it from the level
        // root. Each piece starts where the previous one started plus the next piece's original x.
        // With start 1000 and original x values 0 and 800, the pieces go at 1000 and 1800. The
        // level root needs at least one ground piece.
        for (; ; )
        {
            RectTransform rect = levelBase.m_GroundRoot.GetChild(0).GetComponent<RectTransform>();
            rect.SetParent(m_GroundRoot);
            rect.anchoredPosition = new Vector2(m_GroundStartMaxX, rect.anchoredPosition.y);
            m_GroundStartMaxX += rect.sizeDelta.x;
            if (levelBase.m_GroundRoot.childCount > 0)
            {
                RectTransform nextRect = levelBase.m_GroundRoot.GetChild(0).GetComponent<RectTransform>();
                m_GroundStartMaxX += nextRect.anchoredPosition.x - rect.sizeDelta.x;
            }
            else
            {
                m_GroundStartMaxX += UnityEngine.Random.Range(200, 300);
                break;
            }
        }
        // Foreground pieces move into m_FGRoot so they scroll with the ground.
        for (int i = 0; i < levelBase.m_FGTrans.Length; i++)
            levelBase.m_FGTrans[i].SetParent(m_FGRoot);
        // Blocks input and swipes during the speed-up; SpeedUp clears both.
        UIRoot.Instance.m_LoadingBG.raycastTarget = m_ChangeDirectionAble = true;
        m_Speed = AppConst.SpeedUp;
        m_SpeedUp = true;
        m_UITrigger.raycastTarget= false;
        m_GameNow = true;
    }

    public void Btn_Start()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        if (m_LevelNow >= m_LevelMax)
        {
            Application.OpenURL(AppConst.MoreGameUrl);
            return;
        }
        OpenLevel(m_LevelNow);
    }
    /// <summary>
    /// value is expected to be +1 or -1. There is no clamp here, so the range depends on
    /// RefreshNextPre hiding the buttons.
    /// </summary>
    public void Btn_NextPre(int value)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        m_LevelNow += value;
        RefreshNextPre();
    }
    public void Btn_Like()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        Application.OpenURL(AppConst.LikeUrl);
    }
    public void Btn_Store()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        WindowManager.Instance.OpenWindow<Window_Store>(WindowName.Window_Store);
    }
    public void Btn_Setting()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting);
    }
    public void Btn_MoreGame()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        Application.OpenURL(AppConst.MoreGameUrl);
    }
    public void Btn_Share()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        UIRoot.Instance.CaptureShare(() => {
            MyUtility.Share(string.Empty, string.Empty);
        });
    }
    public void Btn_Help()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        // Stops the guide's pop-in, shrinks it away and saves the flag so Init no longer shows it.
        m_GuideTrans.DOKill();
        m_GuideTrans.DOScale(Vector2.zero, 0.25f).SetUpdate(true);
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGuide, true.ToString());
        WindowManager.Instance.OpenWindow<Window_Hint>(WindowName.Window_Hint);
    }
    public void Btn_Acchieve(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        // An earned icon opens its detail by sprite name; slot 0 sends L0A0. Otherwise a floating
        // "not earned" message is shown.
        if (m_AchieveIcon[index].enabled)
        {
            WindowManager.Instance.OpenWindow<Window_Achieve>(WindowName.Window_Achieve).OpenAchieve(m_AchieveIcon[index].sprite.name);
        }
        else
        {
            UIRoot.Instance.ShowFloat(LanguageManager.Instance.GetLanguage(LanguageID.TxtAchieveNotGet));
        }
    }
    public void Btn_ClosePop()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        LevelManager.Instance.ClosePopNow();
    }
}
