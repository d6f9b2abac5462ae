// The one table of what the blank placeholder prefabs (Placeholders.cs) can't guess: array lengths, child
// counts, numbers and colours the scripts read, which script a prefab of another name carries, and what
// LoadAllAssets of a bundle holds. Only what the scripts read; nothing here is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds two read-only name tables: Bundles gives each bundle name the single prefab name it
    /// holds, and Prefabs gives each prefab name a string of space-separated entries, empty where a
    /// prefab needs none. Every LevelN entry sets m_StepMax, two wheels on m_CHMain and one ground
    /// child. Its m_StopPosX list always starts at -200 and steps 500 further left per stop, so
    /// Level26's eleven stops run from -200 to -5200.
    /// </summary>
    internal static class PrefabTable
    {
        internal static readonly Dictionary<string, string> Bundles = new Dictionary<string, string>
        {
            ["clound"] = "Clound1",
            ["sketch"] = "Sketch1",
            ["house"] = "House1",
        };

        internal static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
        {
            ["Clound1"] = "",
            ["Sketch1"] = "",
            ["House1"] = "",
            ["Ground"] = "",
            ["UIRoot"] = "+CanvasScaler CanvasScaler.referenceResolution=1334,750 m_FullScreenTrans#1 m_FullScreenScaleTrans#1 m_WindowPanels#3 m_LevelPanel#1 m_ClickEffect#:Image",
            ["CHMain"] = "m_WheelTrans#2",
            ["Ambulance"] = ":CarBase m_Lights#2 m_WheelTrans#2 m_WheelEffect#2",
            ["Police"] = ":CarBase m_Lights#2 m_WheelTrans#2 m_WheelEffect#2",
            ["Window_Start"] = "+HorizontalLayoutGroup m_AndroidHideGos#3 m_MidButtons#3:Image m_DownButtons#4 m_AchieveShiny#3",
            ["Window_Bag"] = "m_BagItemPrefab=@BagItem",
            ["BagItem"] = "",
            ["Window_Result"] = "m_Depth=1 m_Success1#2 m_Failed1#6 m_Failed2#3 m_Failed3#3 m_SpecialAD#2 m_SuccessFailedGo#2 m_SuccessGo#1 m_FailedGo#3 m_SuccessGo.0.active=false m_FailedGo.0.active=false m_FailedGo.1.active=false m_FailedGo.2.active=false",
            ["Window_Pause"] = "m_Depth=2 m_CH#6",
            ["Window_Hint"] = "m_Depth=1 m_NextPrevs#2",
            ["Window_CW"] = "m_Depth=2",
            ["Window_Setting"] = "m_Depth=1 m_GameShowGo#2 m_SignClose#3",
            ["Window_Achieve"] = "m_Depth=1",
            ["Window_Store"] = "m_Depth=1 m_PriceTexts#2",
            ["Window_Tip"] = "m_Depth=2",
            ["Window_Help"] = "m_Depth=1",

            // the levels: m_StepMax, one stop per ArrivePos index, the rider and one ground child, arrays
            ["Level1"] = "m_StepMax=4 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Guide1#3 m_Guide2#3 m_Guide3#2 m_Gate.color=clear",

            // levels 2-7
            ["Level2"] = "m_StepMax=3 m_StopPosX=-200,-700,-1200,-1700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_StaffLaugh/3",
            ["Level3"] = "m_StepMax=4 m_StopPosX=-200,-700,-1200,-1700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Booms/6 m_FellDownTreeWood#:Image m_FellDownTreeLeave#:Image",
            ["Level4"] = "m_StepMax=6 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Sun/3 m_Dog/6 m_ChMainBeBitten/2",
            ["Level5"] = "m_StepMax=1 m_StopPosX=-200,-700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Door/4",
            ["Level6"] = "m_StepMax=6 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#1:Pop6Poster m_Pops.0.m_LnaguageTexts#2 m_Pops.0.m_LanguageTextID=Poster0,Poster1 m_Gate.color=clear m_Bubber/1",
            ["Level7"] = "m_StepMax=7 m_StopPosX=-200,-700,-1200,-1700,-2200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_ChMainBoatState#4 m_CarShadow.color=clear m_TakeoutFood.color=clear",

            // levels 8-13 and their bag pops
            ["Level8"] = "m_StepMax=5 m_StopPosX=-200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Staff/3 m_ChGirl/2 m_ChSendFood/9 m_Helmet/2 m_Flag#:Image m_BoxGate#:Image m_Single2#:Image",
            ["Level9"] = "m_StepMax=1 m_StopPosX=-200,-700,-1200,-1700,-2200,-2700,-3200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Single#:Image m_Single/3 m_ChMainFace#:Image m_ChMainFace/3 m_FaceChangeMan/6 m_BoomEffect#:Image",
            ["Level10"] = "m_StepMax=9 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Dog/10 m_ShakingSnow#:Image",
            ["Level11"] = "m_StepMax=4 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#2 m_StormSpeed=2 m_StormSpownSpeed=3 m_ChickenNum=5 m_CurChickenNumText.text=0 m_Storm#:StormBase m_Storm+Collider2D m_Storm+Image m_StormStopPosi.anchoredPosition=-1000,0 m_RotatePoint+Collider2D m_RotatePoint.name=RotatePoint m_RotatePoint.anchoredPosition=-500,-79 m_Shadow#:Image",
            ["Level12"] = "m_StepMax=8 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Bubber/1 m_Blood#:Image",
            ["Level13"] = "m_StepMax=6 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#1 m_Door/4 m_HouseWithVampire/4 m_Caterpillar/1 m_MessageBox/1:Text m_Light#:Image m_ChMainBloodBox.maxValue=4 m_CaterpillarBloodBox.maxValue=4",
            ["L12Note"] = ":Note m_LnaguageTexts#2 m_LanguageTextID=Note0,Note1",
            ["L13Note"] = ":Note m_LnaguageTexts#2 m_LanguageTextID=Note0,Note1",
            ["Chicken"] = ":ChickenBase active=false m_ChickenSpeed=3 m_Chicken#:PlayFrameBySprites",

            // levels 14-19 and their bag pops
            ["Level14"] = "m_StepMax=7 m_StopPosX=-200,-700,-1200,-1700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Character/9",
            ["Level15"] = "m_StepMax=9 m_StopPosX=-200,-700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Staffs/4 m_VampireAngry/3 m_VampireBeCatched/11:PlayFrameBySprites m_ZUncleWithZombies/3",
            ["Level16"] = "m_StepMax=5 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#1:PopBase m_Gril/5 m_LightEffect#:Image",
            ["Level17"] = "m_StepMax=2 m_StopPosX=-200,-700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#2:PopBase m_StairBottons#2 m_StairTops#1 m_StairTops.0.name=StopPosi",
            ["Level18"] = "m_StepMax=5 m_StopPosX=-200,-700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Door/5 m_Lock/2 m_BoxGate#:Image m_BoomEffect#:Image m_QieManRunAway#:Image m_WheelLock.color=clear",
            ["Level19"] = "m_StepMax=3 m_StopPosX=-200,-700,-1200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#3:PopBase m_PointsOnMap#15 m_Lights#2 m_WheelTrans#2 m_WheelEffect#2",
            ["L15Note"] = ":Note m_LnaguageTexts#2 m_LanguageTextID=Note0,Note1",
            ["L16Note"] = ":Note m_LnaguageTexts#2 m_LanguageTextID=Note0,Note1",
            ["L19Mobile"] = "m_ReportCall.color=clear",

            // levels 20-26
            ["Level20"] = "m_StepMax=4 m_StopPosX=-200,-700,-1200,-1700,-2200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Door/4 m_Boom+Image m_BoomEffect+Image m_Staff#2 m_Thief#2 m_KumaBoy#2 m_StoreStaff#2",
            ["Level21"] = "m_StepMax=4 m_StopPosX=-200,-700,-1200,-1700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_MaxClickTimes=5 m_NewTonHead/5 m_Door/4 m_Characters#7 m_ElectricImg#2 m_GoldenApples#2",
            ["Level22"] = "m_StepMax=8 m_StopPosX=-200,-700,-1200,-1700,-2200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_PageDad/10 m_CaneVine/9 m_RoadBlocks#2 m_MagnetSingle+Image m_HitBoomEffect+Image",
            ["Level23"] = "m_StepMax=6 m_StopPosX=-200,-700,-1200,-1700,-2200,-2700 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Gold#3 m_Hole#2 m_Mole#2:Image m_Staffs#3 m_SaiMans#2 m_Gangsters#3 m_BeChMainBites#2 m_MountTai/2",
            ["Level24"] = "m_StepMax=1 m_StopPosX=-200,-700,-1200,-1700,-2200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 Staffs#2 m_LoveLove/1 m_RainCloud/1 m_LuckyCharm+Image",
            ["Level25"] = "m_StepMax=1 m_StopPosX=-200 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Mans#4 m_Pops#1",
            ["Level26"] = "m_StepMax=1 m_StopPosX=-200,-700,-1200,-1700,-2200,-2700,-3200,-3700,-4200,-4700,-5200 m_LevelTime=60 m_CHMain.m_WheelTrans#2 m_GroundRoot/1 m_Pops#2 m_Grils#2 m_Signs#2 m_Texts#4 m_Cars#2 m_StaffB#2 m_Sun/2 m_Store/3 m_SpownNum=1 m_StormSpeed=2 m_StormSpownSpeed=3 m_Storm#:StormBase m_Storm+Collider2D m_RotatePoint+Collider2D m_RotatePoint.name=RotatePoint m_RotatePoint.anchoredPosition=600,-79 m_StormStopPosi.anchoredPosition=600,-79 m_Chicken#:PlayFrameBySprites m_FlySword+Image m_Shadow+Image m_SnowClound+Image",
        };
    }
}
