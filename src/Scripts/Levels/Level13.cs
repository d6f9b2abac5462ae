/*
 * Runs a turn-based battle between the main character and a caterpillar that can evolve into a
 * dragon, plus the scripted door entry that starts it. BattleTurn drives the turns: odd values are
 * the player's turn, when Caterpillar or ChMain act with the selected bag item, and even values
 * are the enemy's turn, which Update plays. Every action ends in ShowMessage, whose completion
 * callback advances BattleTurn, turns taps back on and sets m_MessageOver, so the next step waits
 * for the message box to close. Update copies both blood values into the sliders each frame and
 * ends the battle when either slider reaches 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level13 : LevelBase
{
    #region 定义变量
    public GameObject m_Door;
    public GameObject m_Monsters;
    public GameObject m_ChMains;
    public GameObject m_HouseWithVampire;
    public Image m_Knife;
    public Image m_Dragon;
    public Image m_Caterpillar;
    public Image m_ChMainHead;
    public Image m_ChMainBody;
    public Image m_ChMainFire;
    public Image m_ChMainStand;
    public Image m_ChMainForward;
    public Slider m_ChMainBloodBox;
    public Slider m_CaterpillarBloodBox;
    public RectTransform m_Fire;
    public RectTransform m_Light;
    public RectTransform m_MessageBox;
    private RectTransform[] m_Doors;
    private RectTransform[] m_Vampires;
    private Window_Bag m_Bag;
    /// <summary>
    /// Both sides start with 4 blood. The values can go below 0; the sliders in Update show the
    /// clamped result.
    /// </summary>
    private float m_ChMainBlood = 4;
    private float m_CaterpillarBlood = 4;
    private Sequence m_MessageAnim;
    /// <summary>
    /// m_MessageOver is false while a ShowMessage sequence runs, and the end checks wait for it so
    /// the last hit's message is seen first. m_IsGameOver makes each ending run once and stops the
    /// turn logic in Update.
    /// </summary>
    private bool m_IsGameOver, m_MessageOver;
    /// <summary>
    /// Starts at -1, and GetL13Inside sets it to 1. In C#, -1 % 2 is -1, so before the battle this
    /// matches neither the even test in Update nor the odd test in ShowMessage.
    /// </summary>
    private int BattleTurn = -1;
    private string m_ChMainName = "不良少年 ";
    private string m_MonsterName = "皮皮虫 ";
    private string m_MonsterName2 = "皮皮龙 ";
    private string m_ActionName = "使用了";
    private string m_EffectName1 = "，效果拔群！";
    private string m_EffectName2 = "，效果一般~";
    private string m_ItemName1 = " 屠龙宝刀 ";
    private string m_ItemName2 = " 木棍 ";
    private string m_ItemName3 = " 烤面筋 ";
    /// <summary>
    /// m_IsAiRunning keeps Update from starting a second enemy attack while the first one's message
    /// is still playing; ShowMessage clears it. m_CaterpillarBecomeDragon is set once, on
    /// evolution, and changes the damage on both sides.
    /// </summary>
    private bool m_IsAiRunning, m_CaterpillarBecomeDragon;
    #endregion

    private void Update()
    {
        // Unity clamps a slider to its range, so blood of -2 reads back as the minimum. The == 0
        // tests below rely on that minimum being 0.
        m_ChMainBloodBox.value = m_ChMainBlood;
        m_CaterpillarBloodBox.value = m_CaterpillarBlood;

        // Victory is checked before defeat, so if both sliders are 0 in the same frame only the
        // win runs.
        if (m_MessageOver && !m_IsGameOver && m_CaterpillarBloodBox.value == 0)
        {
            m_StepNow = 5;//进入结局
            m_IsGameOver = true;
            StopAllAnim();
            ShowMessage(m_ChMainName + "获得了胜利！", 0);
            GetAchieve(0);
            m_WindowStart.GameFinish();
            // After 1 s both monster images slide to y -900. 0.7 s later the character's colors
            // return and pops close, and after 0.5 s more the character walks to x 1000 over 3 s
            // before Success(0).
            DOTween.Sequence().AppendInterval(1).AppendCallback(() => {

                m_Dragon.GetComponent<RectTransform>().DOAnchorPosY(-900, 0.6f);
                m_Caterpillar.GetComponent<RectTransform>().DOAnchorPosY(-900, 0.6f);

            }).AppendCallback(() => {

                SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
            }).AppendInterval(0.7f)
            .AppendCallback(() => {

                m_ChMainBody.color = Color.white;
                m_CHMain.m_Face.color = Color.white;
                LevelManager.Instance.CloseAllPop();
            }).AppendInterval(0.5f).AppendCallback(() => {

                m_CHMain.StartMove();
                m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000,3).OnComplete(() => { Success(0); });
            });
        }
        // Defeat shows its message at once and calls Failed(1) 3 s later. JumpTimes 0 keeps
        // BattleTurn where it is.
        if (m_MessageOver && !m_IsGameOver && m_ChMainBloodBox.value == 0)
        {
            m_IsGameOver = true;
            GetAchieve(1);
            DOTween.Sequence().AppendCallback(() => {

                ShowMessage(m_ChMainName + "被击败了！", 0);
            }).AppendInterval(3).AppendCallback(() =>
            {
                m_WindowStart.GameFinish();
                StopAllAnim();
                Failed(1);
            });
        }
        if (m_IsGameOver)
        {
            return;
        }

        // Enemy turn. Taps are turned off first so the player can't act until ShowMessage hands
        // the turn back.
        if (BattleTurn % 2 == 0 && !m_IsAiRunning)
        {
            m_IsAiRunning = true;
            m_ChMainStand.raycastTarget = false;
            m_Caterpillar.raycastTarget = false;

            // Evolution happens once, on the first enemy turn with the caterpillar at 2 or less.
            // Example: the caterpillar has 4, and the player eats gluten in ChMain for -2, leaving
            // 2. This turn shows the evolution message with JumpTimes 0, which leaves
            // m_IsAiRunning set and the turn unchanged. 3 s later the dragon claws for 3, taking
            // the player from 4 to 1, and a knife hit on the dragon for 2 then wins.
            if (m_CaterpillarBloodBox.value <= 2 && !m_CaterpillarBecomeDragon)
            {
                DOTween.Sequence().AppendCallback(() => {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L13transform);
                    m_Caterpillar.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
                    m_Dragon.color = Color.white;
                    ShowMessage(m_MonsterName + ", 进化成了" + m_MonsterName2,0);
                    m_CaterpillarBecomeDragon = true;
                }).AppendInterval(3).AppendCallback(() =>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
                    m_ChMainBlood += -3;
                    Shaking(m_ChMains);
                    ShowMessage(m_MonsterName2 + m_ActionName + " 龙爪！");
                });
            }
            else
            {
                // Before evolution the caterpillar tackles for 2; after it the dragon claws for 3.
                Shaking(m_ChMains);
                if (m_CaterpillarBecomeDragon)
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
                    m_ChMainBlood += -3;
                    ShowMessage(m_MonsterName2 + m_ActionName + " 龙爪！");
                }
                else
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
                    m_ChMainBlood += -2;
                    ShowMessage(m_MonsterName + m_ActionName + " 撞击！");
                }
            }
        }
    }

    /// <summary>
    /// Leaving the level kills the message sequence, so its completion callback can't move
    /// BattleTurn afterwards.
    /// </summary>
    private void OnDisable()
    {
        LevelManager.Instance.CloseAllPop();
        StopAllAnim();
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        // GetComponentsInChildren puts the root's own RectTransform first. The fixed indices used
        // later (3 and 4 for the doors, 2 and 4 for the vampire house) count it too.
        m_Doors = m_Door.GetComponentsInChildren<RectTransform>();
        m_Vampires = m_HouseWithVampire.GetComponentsInChildren<RectTransform>();

        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // When the saved flag L12A2 is true, vampire images 2 and 4 start hidden.
        if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L12A2", "").ToBool()) {

            m_Vampires[2].GetComponent<Image>().color = Color.clear;
            m_Vampires[4].GetComponent<Image>().color = Color.clear;
        }

        m_Bag.GetItem("L13Note", false);
    }

    /// <summary>
    /// Awards achievement 2, then moves vampire image 2 to (16.5, 50) over 1 s with a back ease.
    /// Image 4 is hidden only once that move ends.
    /// </summary>
    public void GetVampire()
    {
        GetAchieve(2);
        DOTween.Sequence().Append(m_Vampires[2].DOAnchorPos(new Vector2(16.5f, 50), 1).SetEase(Ease.InOutBack)).AppendCallback(() =>
        {
            m_Vampires[4].GetComponent<Image>().color = Color.clear;
        });
    }

    /// <summary>
    /// Sounds play at 0 and 0.3 s. The light scales to 1 over 0.1 s, its x scale is flipped at the
    /// 0.2 s mark, and it then turns 290 degrees in 0.5 s. Next the knife appears and becomes
    /// tappable. Over the same 0.8 s it spins two full turns on its own tween while the sequence
    /// drops it to y -35.
    /// </summary>
    public void SetCaterpillar()
    {
        DOTween.Sequence().AppendCallback(()=> {

            SoundManager.Instance.PlayEffect(SoundName.effect_L13stick);
        }).AppendInterval(0.3f).AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L13equip);
        }).Append(m_Light.DOScale(Vector3.one, 0.1f).SetEase(Ease.Linear)).InsertCallback(0.2f, () =>
        {
            m_Light.localScale = new Vector3(-1, 1, 1);
        }).Append(m_Light.DORotate(new Vector3(0, 0, 290), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).AppendCallback(() =>
        {
            m_Knife.color = Color.white;
            m_Knife.GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 720), 0.8f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
            m_Knife.raycastTarget = true;
            m_Light.GetComponent<Image>().color = Color.clear;
        }).Append(m_Knife.GetComponent<RectTransform>().DOAnchorPosY(-35, 0.8f).SetEase(Ease.Linear));
    }

    /// <summary>
    /// The player attacks the monster. Taps go off at once so a second tap can't run another action
    /// while the message plays. The default JumpTimes 1 then passes the turn to the enemy, even on
    /// a miss.
    /// </summary>
    private void Caterpillar()
    {
        m_Caterpillar.raycastTarget = false;
        m_ChMainStand.raycastTarget = false;

        // The stick always does 1. The knife does 2 after evolution and 1 before it. UseItem(true)
        // runs only when an item matched.
        if (m_Bag.IsSelect("L13Stick"))
        {
            m_Bag.UseItem(true);
            SoundManager.Instance.PlayEffect(SoundName.effect_L13stick);
            m_CaterpillarBlood += -1;
            Shaking(m_Monsters);
            ShowMessage(m_ChMainName + m_ActionName + m_ItemName2 +  m_EffectName2);
        }
        else if (m_Bag.IsSelect("L13BigKnife"))
        {
            m_Bag.UseItem(true);
            Shaking(m_Monsters);

            if (m_CaterpillarBecomeDragon)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
                m_CaterpillarBlood += -2;
                ShowMessage(m_ChMainName + m_ActionName + m_ItemName1 + m_EffectName1);
            }
            else
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L13stick);
                m_CaterpillarBlood += -1;
                ShowMessage(m_ChMainName + m_ActionName + m_ItemName1 +  m_EffectName2);

            }

        }
        else if (m_Bag.IsSelect("L13Gluten"))
        {
            m_Bag.UseItem(true);
            // Gluten resets the monster to full 4, undoing all damage so far. The evolution flag
            // stays set.
            m_CaterpillarBlood = 4;
            ShowMessage(m_MonsterName + "吃下了" + m_ItemName3 + "越来越精神了！");
        }
        else
        {
            ShowMessage(m_ChMainName + m_ActionName + " 打击 但是没有打中!");
        }
    }

    /// <summary>
    /// The player acts on himself. A stick or knife hits the player for 2, gluten breathes fire on
    /// the monster for 2, and anything else does nothing but still spends the turn.
    /// </summary>
    private void ChMain()
    {
        m_ChMainStand.raycastTarget = false;
        m_Caterpillar.raycastTarget = false;

        if (m_Bag.IsSelect("L13Stick") || m_Bag.IsSelect("L13BigKnife"))
        {
            // Only the sound depends on the weapon; both deal the same 2 self-damage.
            if (m_Bag.IsSelect("L13Stick"))
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L13stick);
            }
            if (m_Bag.IsSelect("L13BigKnife"))
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
            }
            m_Bag.UseItem(true);
            m_ChMainBlood += -2;
            Shaking(m_ChMains);
            ShowMessage("不良少年混乱了，打到了自己！");
        }
        else if (m_Bag.IsSelect("L13Gluten"))
        {
            m_StepNow = 4;//替换图片
            m_Bag.UseItem(true);
            SoundManager.Instance.PlayEffect(SoundName.effect_L12fire);
            // The fire sprite replaces the standing one while m_Fire grows to full size. It pulses
            // toward 0.7 in six 0.1 s yoyo loops and shrinks to zero, and then the standing sprite
            // returns. The damage and the message start at once without waiting for this.
            DOTween.Sequence().AppendCallback(()=> {
                m_ChMainFire.color = Color.white;
                m_ChMainStand.color = Color.clear;
            }).Append(m_Fire.DOScale(Vector3.one, 0.1f).SetEase(Ease.Linear))
            .Append(m_Fire.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.1f).SetEase(Ease.Linear).SetLoops(6, LoopType.Yoyo))
            .Append(m_Fire.DOScale(Vector3.zero, 0.1f).SetEase(Ease.Linear)).AppendCallback(()=> {
                m_ChMainFire.color = Color.clear;
                m_ChMainStand.color = Color.white;
            });
            m_CaterpillarBlood += -2;
            Shaking(m_Monsters);
            ShowMessage(m_ChMainName + m_ActionName + m_ItemName3 + m_EffectName1);
        }
        else
        {
            Shaking(m_ChMains);
            ShowMessage(m_ChMainName + "害怕得动弹不得！");
        }
    }

    /// <summary>
    /// index is the position the character reached: 0 plays a song, 1 starts the entry into the
    /// building, and 2 only stops the character.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L12song);
        }
        else if (index == 1)
        {
            GetL13Inside();
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
        else if (index == 2)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }

    /// <summary>
    /// Door leaves 3 and 4 slide open to x -70 and 148 in 0.5 s. 0.2 s later the forward-facing
    /// sprite replaces the head and body, and 0.2 s after that the doors close to 4.5 and 79. Once
    /// the closing's 0.5 s has passed, the battle opens on BattleTurn 1, the player's turn.
    /// </summary>
    private void GetL13Inside()
    {
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();

        DOTween.Sequence().InsertCallback(0, ()=> {
            SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator);
        }).Insert(0, m_Doors[3].DOAnchorPosX(-70, 0.5f).SetEase(Ease.Linear))
          .Insert(0, m_Doors[4].DOAnchorPosX(148, 0.5f).SetEase(Ease.Linear)).OnComplete(()=> {

              DOTween.Sequence().AppendInterval(0.2f).AppendCallback(()=> {

                  m_ChMainForward.color = Color.white;
                  m_ChMainHead.color = Color.clear;
                  m_ChMainBody.color = Color.clear;

              }).AppendInterval(0.2f).AppendCallback(()=> {

                  DOTween.Sequence().Insert(0, m_Doors[3].DOAnchorPosX(4.5f, 0.5f).SetEase(Ease.Linear))
                            .Insert(0, m_Doors[4].DOAnchorPosX(79, 0.5f).SetEase(Ease.Linear));
              }).AppendInterval(0.5f).OnComplete(() =>
              {
                  m_WindowStart.m_PointerTweener.Pause();
                  m_WindowStart.m_ChangeDirectionAble = true;
                  m_WindowBag.DeleteItem("L13Note");
                  m_Pops[0].Btn_OpenPop();
                  BattleTurn = 1;
              });
          });
    }

    /// <summary>
    /// A message takes 0.5 s to open, 0.05 s per character to type, 1 s on screen and 0.5 s to
    /// close, so a 20-character string needs 3 s. Turns advance in the completion callback:
    /// JumpTimes 1 moves BattleTurn by one, and 0 keeps it for evolution or ending messages.
    /// </summary>
    private void ShowMessage(string str, int JumpTimes = 1)
    {
        m_MessageOver = false;
        m_MessageBox.GetChild(0).GetComponent<Text>().text = string.Empty;
        m_MessageAnim = DOTween.Sequence().Append(m_MessageBox.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
        .Append(m_MessageBox.GetChild(0).GetComponent<Text>().DOText(str, 0.05f * str.Length).SetEase(Ease.Linear))
        .AppendInterval(1).Append(m_MessageBox.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack))
        .OnComplete(()=> {

            // The enemy flag is cleared only when an enemy turn really ends. A JumpTimes 0 message
            // on the enemy turn keeps Update from starting another attack.
            if (BattleTurn % 2 == 0 && JumpTimes != 0)
            {
                m_IsAiRunning = false;
            }
            BattleTurn += JumpTimes;
            // Taps come back only on the player's turn and only while the player has blood, so a
            // beaten player can't act during the defeat delay.
            if (BattleTurn % 2 == 1 && m_ChMainBloodBox.value != 0)
            {
                m_Caterpillar.raycastTarget = true;
                m_ChMainStand.raycastTarget = true;
            }
            
            m_MessageOver = true;
        });
    }

    private void Shaking(GameObject obj)
    {
        // Shakes for 0.2 s with strength 5 and vibrato 20, fading out.
        obj.GetComponent<RectTransform>().DOShakeAnchorPos(0.2f, 5, 20, 90, false, true);
    }

    private void StopAllAnim()
    {
        // Only the current message sequence is killed; the other sequences started here keep
        // running.
        m_MessageAnim.Kill();
    }
}
