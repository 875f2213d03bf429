/*
 * Builds every scene from code. Register maps each scene name to a builder that SceneManager runs
 * on load, and it puts placeholder prefabs into Resources under the paths the game loads them
 * from. Each builder creates GameObjects named as in the scene files, adds the game's components
 * and fills their serialized fields with the objects it has just made, so lookups by name or path
 * find them. Register must run before any scene loads: BuildGarden loads the FlowerPlant prefab
 * registered here, and the pot and plant prefabs depend on the static data loaded here.
 * BuildStart's objects persist across loads, while the other builders make only what their own
 * scene needs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using StaticData;
using Garden;

/// <summary>
/// The host's part of the scene files: each builder creates the objects of one scene, sets their
/// inspector fields and wires the buttons. Placeholder prefabs carry only the children the code
/// looks up.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Menu and Temple get only a canvas with a title text.
        SceneManager.RegisterScene("Start", BuildStart);
        SceneManager.RegisterScene("Intro", BuildIntro);
        SceneManager.RegisterScene("Award", BuildAward);
        SceneManager.RegisterScene("Menu", () => Txt(Obj("Canvas", null), "Title").text = "Menu");
        SceneManager.RegisterScene("Game", BuildGame);
        SceneManager.RegisterScene("Garden", BuildGarden);
        SceneManager.RegisterScene("Temple", () => Txt(Obj("Canvas", null), "Title").text = "Temple");

        string[] effects = { "ComboRed", "ComboBlue", "ComboYellow", "ComboGreen", "ItemButtonEnable", "ButterflyDown",
            "GardenFlowerGlow_Small", "GardenFlowerGlow_Big", "GardenFlowerLevelUp", "GardenFlowerWater" };
        foreach (string name in effects)
            Resources.RegisterPrefab("Effects/" + name, Prefab(name));

        // Static data is loaded first because the pot and plant ids come from its maps; one prefab
        // is registered per id, e.g. id 3 gives Pots/Pot3.
        StaticDataMgr.mInstance.LoadData();
        foreach (ushort id in StaticDataMgr.mInstance.mPotDataMap.Keys)
            Resources.RegisterPrefab("Pots/Pot" + id, Prefab("Pot" + id, "BottomPos", "FlowerPos"));
        foreach (ushort id in StaticDataMgr.mInstance.mPlantDataMap.Keys)
        {
            GameObject flower = Prefab("Flower" + id);
            // Plant prefabs get an Animator, while pot prefabs get only their two anchor children.
            flower.AddComponent<Animator>();
            Resources.RegisterPrefab("GardenFlowers/Flower" + id, flower);
        }

        GameObject plant = Prefab("FlowerPlant", "TrayTopPos");
        // GetChild(0) is TrayTopPos, the prefab's only child.
        plant.AddComponent<FlowerPlant>().mTrayTopPos = plant.transform.GetChild(0);
        Resources.RegisterPrefab("Garden/FlowerPlant", plant);
    }

    // ---- helpers

    // built whole, then registered: a registered prefab is an asset
    static GameObject Prefab(string name, params string[] children)
    {
        GameObject go = new GameObject(name);
        // Children are created in argument order, so their GetChild indexes follow that order.
        foreach (string child in children)
            Obj(child, go);
        return go;
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps a zero local position, so a new child sits
        // at its parent's origin.
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        // The components of an object created inactive get no Awake until the object is first
        // activated.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        // Every Add creates a new child object; the component is never put on the parent itself.
        return Obj(name, parent, active).AddComponent<T>();
    }

    static Text Txt(GameObject parent, string name)
    {
        return Add<Text>(parent, name);
    }

    static Image Img(GameObject parent, string name)
    {
        return Add<Image>(parent, name);
    }

    static Button Btn(GameObject parent, string name, UnityAction handler)
    {
        Button button = Add<Button>(parent, name);
        // The listener is added once, when the scene is built, and each scene load builds fresh
        // buttons.
        button.onClick.AddListener(handler);
        return button;
    }

    // A full-screen background that takes the touches under a panel: stretched from 0,0 to 1,1, as in a scene file.
    static Image Cover(GameObject panel)
    {
        // Adding a RectTransform replaces the plain Transform, and anchors from 0,0 to 1,1 make
        // the panel fill its parent.
        RectTransform rect = panel.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, 0);
        rect.anchorMax = new Vector2(1, 1);
        Image image = panel.GetComponent<Image>();
        // Reuses an Image already on the panel, so a second Image is never added.
        return image != null ? image : panel.AddComponent<Image>();
    }

    // A panel that a rewarded ad unlocks (more moves, undo).
    static WatchAdToDoPanel AdPanel(GameObject parent, string name)
    {
        // The same builder serves both ad panels in the Game scene, and each panel's buttons are
        // wired to that panel's own handlers.
        WatchAdToDoPanel panel = Add<WatchAdToDoPanel>(parent, name);
        Cover(panel.gameObject);
        panel.gameObject.AddComponent<FadeOut>();
        panel.m_WatchAdBtn = Btn(panel.gameObject, "WatchAdBtn", panel.OnWatchAdBtn);
        panel.m_AdBtnGlowAnim = panel.m_WatchAdBtn.gameObject.AddComponent<Animation>();
        panel.m_AdLoadFailedText = Txt(panel.gameObject, "AdLoadFailedText").gameObject;
        Btn(panel.gameObject, "CloseBtn", panel.OnCloseBtn);
        return panel;
    }

    static void SuperFlowerCounter(GameObject parent, UnityAction onAdd)
    {
        // Built the same way in Game and Garden; only the handler of the add button differs.
        SuperFlowerCountText counter = Add<SuperFlowerCountText>(parent, "SuperFlowerCount");
        counter.m_CountText = Txt(counter.gameObject, "CountText");
        counter.m_AddBtn = Btn(counter.gameObject, "AddBtn", onAdd).gameObject;
        counter.m_AddBtn.AddComponent<RectTransform>();
    }

    static GirlController Girl(GameObject parent, Vector3 position)
    {
        // The Girl object holds the controller and the walking sound, its child GirlRoot carries
        // the Animator, and the turn animation is a separate child.
        GirlController girl = Add<GirlController>(parent, "Girl");
        girl.gameObject.AddComponent<GirlWalkSound>();
        // This is a world position, set after parenting, so it does not depend on where the parent
        // lies.
        girl.transform.position = position;
        girl.m_GirlRoot = Obj("GirlRoot", girl.gameObject);
        girl.m_GirlAnimator = girl.m_GirlRoot.AddComponent<Animator>();
        girl.m_GirlTurnAnim = Add<FrameAnim>(girl.gameObject, "GirlTurn");
        return girl;
    }

    // ---- scenes

    static void BuildStart()
    {
        // The root and everything under it survive scene loads, so these managers exist once for
        // the whole run. Launch waits for them to start before it loads Intro.
        GameObject root = Obj("GlobalObjs", null);
        Object.DontDestroyOnLoad(root);

        Add<GlobalData>(root, "GlobalData");
        Add<EventMgr>(root, "EventMgr");
        Add<AdManager>(root, "AdManager");
        Add<SoundMgr>(root, "SoundMgr");

        IAPManager iap = Add<IAPManager>(root, "IAPManager");
        // Cover turns BlackMask into a full-screen Image, and the manager stores that Image's
        // GameObject.
        iap.m_BlackMask = Cover(Obj("BlackMask", iap.gameObject)).gameObject;

        AchievementMgr achievementMgr = Add<AchievementMgr>(root, "AchievementMgr");
        // The page starts inactive, so its components wake only when the page is first shown.
        AchievementPage page = Add<AchievementPage>(achievementMgr.gameObject, "AchievementPage", false);
        Cover(page.gameObject);
        page.gameObject.AddComponent<FadeOut>();
        achievementMgr.m_AchievementPage = page;
        page.m_ScrollView = Add<ScrollRect>(page.gameObject, "ScrollView");
        page.m_ScrollView.content = Add<RectTransform>(page.m_ScrollView.gameObject, "Content");
        page.m_ContentRoot = page.m_ScrollView.content;
        page.m_Count = Txt(page.gameObject, "Count");
        Btn(page.gameObject, "CloseBtn", page.ClosePage);
        // A single item under the scroll content is the sample the page keeps in
        // m_AchievementItemSample.
        AchievementItem item = Add<AchievementItem>(page.m_ContentRoot.gameObject, "AchievementItem");
        item.gameObject.AddComponent<RectTransform>();
        item.m_ItemPanel = item.gameObject.AddComponent<Image>();
        item.m_Icon = Img(item.gameObject, "Icon");
        item.m_Title = Txt(item.gameObject, "Title");
        item.m_Desc = Txt(item.gameObject, "Desc");
        item.m_AchievedSign = Obj("AchievedSign", item.gameObject);
        item.m_RedDot = Obj("RedDot", item.gameObject);
        page.m_AchievementItemSample = item;

        GuideMgr guide = Add<GuideMgr>(root, "GuideMgr");
        guide.m_GuidePanel = Obj("GuidePanel", guide.gameObject);
        guide.m_GuideText = Txt(guide.m_GuidePanel, "GuideText");
        Btn(guide.m_GuidePanel, "CloseBtn", guide.OnCloseBtn);

        GameTipMgr tip = Add<GameTipMgr>(root, "GameTipMgr");
        tip.m_TipPanel = Obj("TipPanel", tip.gameObject);
        tip.m_TitleText = Txt(tip.m_TipPanel, "Title");
        tip.m_ContentText = Txt(tip.m_TipPanel, "Content");
        tip.m_Icon = Img(tip.m_TipPanel, "Icon");
        Btn(tip.m_TipPanel, "CloseBtn", tip.OnCloseBtn);

        SFChargeMgr charge = Add<SFChargeMgr>(root, "SFChargeMgr");
        charge.m_ChargePanel = Obj("ChargePanel", charge.gameObject);
        charge.m_BlackMask = Cover(Obj("BlackMask", charge.m_ChargePanel));
        charge.m_AdNotAvailableTip = Txt(charge.m_ChargePanel, "AdNotAvailableTip").gameObject;
        charge.m_ReturnButton = Btn(charge.m_ChargePanel, "ReturnBtn", charge.OnReturnButton).gameObject;
        // Index 0 is the free pack. Its empty name makes m_IsFree true, names the object FreePack
        // and gives it a watch button. The other packs get a price text and a buy button, and
        // m_Items keeps this order.
        string[] packs = { "", "SuperFlower1", "SuperFlower2", "SuperFlower3" };
        charge.m_Items = new GameObject[packs.Length];
        for (int i = 0; i < packs.Length; i++)
        {
            SFPackItem pack = Add<SFPackItem>(charge.m_ChargePanel, packs[i] == "" ? "FreePack" : packs[i]);
            pack.m_IsFree = packs[i] == "";
            pack.m_IAPRefName = packs[i];
            pack.m_SuperFlowerCountText = Txt(pack.gameObject, "CountText");
            if (pack.m_IsFree)
            {
                pack.m_WatchBtn = Btn(pack.gameObject, "WatchBtn", pack.OnWatchButton);
            }
            else
            {
                pack.m_PriceText = Txt(pack.gameObject, "PriceText");
                Btn(pack.gameObject, "BuyBtn", pack.OnBuyButton);
            }
            charge.m_Items[i] = pack.gameObject;
        }
    }

    static void BuildIntro()
    {
        // Only the skip button is UI; the girl and her stand position are plain scene objects.
        IntroMgr intro = Add<IntroMgr>(null, "IntroMgr");
        // The girl starts 3 units to the left of GirlStandPos, at the same height.
        intro.m_Girl = Girl(null, new Vector3(-2.5f, -3, 0));
        intro.m_GirlStandPos = Obj("GirlStandPos", null);
        intro.m_GirlStandPos.transform.position = new Vector3(0.5f, -3, 0);
        Btn(Obj("Canvas", null), "SkipBtn", intro.OnSkipButton);
    }

    static void BuildAward()
    {
        AwardMgr award = Add<AwardMgr>(null, "AwardMgr");
        award.m_AwardDialog = Obj("AwardDialog", Obj("Canvas", null));
        // Seven days, Day1 to Day7, with these item counts in day order; m_Day is 1-based while
        // the array index is 0-based.
        int[] itemCounts = { 1, 2, 3, 4, 5, 6, 10 };
        award.m_AwardDayIconList = new AwardDayIcon[itemCounts.Length];
        for (int i = 0; i < itemCounts.Length; i++)
        {
            AwardDayIcon icon = Add<AwardDayIcon>(award.m_AwardDialog, "Day" + (i + 1));
            icon.m_Day = i + 1;
            icon.m_ItemCount = itemCounts[i];
            icon.m_ItemBg = icon.gameObject.AddComponent<Image>();
            icon.m_DayText = Txt(icon.gameObject, "DayText");
            icon.m_ItemCountText = Txt(icon.gameObject, "CountText");
            icon.m_StateText = Txt(icon.gameObject, "StateText");
            award.m_AwardDayIconList[i] = icon;
        }
        award.m_ClaimButton = Btn(award.m_AwardDialog, "ClaimBtn", award.OnClaimBtn);
        award.m_DoubleClaimButton = Btn(award.m_AwardDialog, "DoubleClaimBtn", award.OnDoubleClaimBtn);
        award.m_AdFailedTip = Txt(award.m_AwardDialog, "AdFailedTip").gameObject;
    }

    static void BuildGame()
    {
        GameObject bg = Obj("GameBg", null);
        // GameBg keeps the SpriteRenderer on its own object as the background.
        bg.AddComponent<GameBg>().m_Bg = bg.AddComponent<SpriteRenderer>();
        Board board = Add<Board>(null, "Board");
        // With a cell size of 1, the 7 by 6 grid has cell centres from x -2.5 to 2.5 and from y -4
        // to 2.
        board.transform.position = new Vector3(-2.5f, -4, 0);
        // The bottle is created before the bottom bar because the fill energy button binds to its
        // OnFillEnergyBtn.
        MagicBottle bottle = Add<MagicBottle>(null, "MagicBottle");

        GameObject canvas = Obj("Canvas", null);

        // top bar
        GameUpPanel up = Add<GameUpPanel>(canvas, "UpPanel");
        up.m_CurScore = Txt(up.gameObject, "Score");
        up.m_MovesText = Txt(up.gameObject, "Moves");
        up.m_MovesTextCopy = Txt(up.gameObject, "MovesCopy");
        // The four colour goals sit under one button, and each score text is a child of its
        // coloured background.
        GameObject goals = Btn(up.gameObject, "ColorScoreBtn", up.OnColoredScoreClicked).gameObject;
        up.m_RedScoreTextBg = Img(goals, "RedBg");
        up.m_RedScoreText = Txt(up.m_RedScoreTextBg.gameObject, "Red");
        up.m_BlueScoreTextBg = Img(goals, "BlueBg");
        up.m_BlueScoreText = Txt(up.m_BlueScoreTextBg.gameObject, "Blue");
        up.m_YellowScoreTextBg = Img(goals, "YellowBg");
        up.m_YellowScoreText = Txt(up.m_YellowScoreTextBg.gameObject, "Yellow");
        up.m_GreenScoreTextBg = Img(goals, "GreenBg");
        up.m_GreenScoreText = Txt(up.m_GreenScoreTextBg.gameObject, "Green");
        Text colorScoreTip = Txt(up.gameObject, "ColorScoreTip");
        colorScoreTip.text = StringMgr.Get("ColorScoreTip");
        up.m_ColorScoreTipObj = colorScoreTip.gameObject;
        Btn(up.gameObject, "AchievementBtn", up.OnAchievementButton);
        // Its add button opens the charge panel built in the Start scene.
        SuperFlowerCounter(up.gameObject, SFChargeMgr.Show);

        AddupScoreTextController addup = Add<AddupScoreTextController>(canvas, "AddupScore");
        addup.m_ScoreNumberText = Txt(addup.gameObject, "ScoreNumber");
        addup.m_ComplimentText = Txt(addup.gameObject, "Compliment");
        addup.m_Animation = addup.gameObject.AddComponent<Animation>();

        // bottom bar
        GameDownPanel down = Add<GameDownPanel>(canvas, "DownPanel");
        down.m_LevelText = Txt(down.gameObject, "LevelText");
        down.m_UndoButton = Btn(down.gameObject, "UndoBtn", down.OnUndoButton);
        down.m_UndoPanel = AdPanel(canvas, "UndoPanel");
        Button pause = Btn(down.gameObject, "PauseBtn", down.OnPauseBtn);
        // Undo and pause each get a BottomButtonEffect with an Effect image child.
        foreach (Button b in new[] { down.m_UndoButton, pause })
            b.gameObject.AddComponent<BottomButtonEffect>().m_EffectImageObject = Img(b.gameObject, "Effect").gameObject;
        FillEnergyButton fill = Add<FillEnergyButton>(down.gameObject, "FillEnergy");
        fill.m_Button = Btn(fill.gameObject, "FillEnergyBtn", bottle.OnFillEnergyBtn);
        fill.m_ButtonImage = fill.m_Button.gameObject.AddComponent<Image>();
        fill.m_Progress = Add<Slider>(fill.gameObject, "CDProgress");
        // ItemIcon is given the same button that the fill component uses.
        fill.m_Button.gameObject.AddComponent<ItemIcon>().m_Button = fill.m_Button;

        // game logic and its states
        GameLogic logic = Add<GameLogic>(null, "GameLogic");
        logic.m_Board = board;
        logic.m_MagicBottle = bottle;
        logic.m_MovesTextObj = up.m_MovesText.gameObject;
        logic.m_LevelBoard = Obj("LevelBoard", canvas);
        logic.m_LevelBoardText = Txt(logic.m_LevelBoard, "LevelText");
        // The three state components live on children of GameLogic; only Result is kept in a
        // variable, for the lose screen.
        Add<GS_Ready>(logic.gameObject, "Ready");
        Add<GS_Game>(logic.gameObject, "Game");
        GS_Result result = Add<GS_Result>(logic.gameObject, "Result");
        logic.m_AddMovePanel = AdPanel(canvas, "AddMovePanel");

        LevelPassPage pass = Add<LevelPassPage>(canvas, "LevelPassPage");
        Cover(pass.gameObject);
        pass.m_Animation = pass.gameObject.AddComponent<Animation>();
        pass.m_CountText = Txt(pass.gameObject, "CountText");
        Btn(pass.gameObject, "ClaimBtn", pass.OnClaimBtn);
        pass.m_DoubleClaimButton = Btn(pass.gameObject, "DoubleClaimBtn", pass.OnDoubleClaimBtn);
        pass.m_AdFailedTip = Txt(pass.gameObject, "AdFailedTip").gameObject;
        logic.m_LevelPassedPage = pass;

        IapRecommendPanel recommend = Add<IapRecommendPanel>(canvas, "IapRecommendPanel");
        recommend.m_Panel = Cover(Obj("Panel", recommend.gameObject)).gameObject;
        recommend.m_Panel.AddComponent<FadeOut>();
        recommend.m_RemoveAdItem = Add<ShopItem_RemoveAd>(recommend.m_Panel, "RemoveAdItem");
        Btn(recommend.m_RemoveAdItem.gameObject, "BuyBtn", recommend.m_RemoveAdItem.OnBuyBtn);
        recommend.m_UpgradeBottleItem = Add<ShopItem_UpgradeBottle>(recommend.m_Panel, "UpgradeBottleItem");
        Btn(recommend.m_UpgradeBottleItem.gameObject, "BuyBtn", recommend.m_UpgradeBottleItem.OnBuyBtn);
        Btn(recommend.m_Panel, "CloseBtn", recommend.Close);
        logic.m_IapRecommendPanel = recommend;

        // lose screen, shown by the Result state
        LoseUI lose = Add<LoseUI>(canvas, "LoseUI", false);
        // LoseUI starts inactive, and GS_Result holds its GameObject as m_GameLoseUI.
        result.m_GameLoseUI = lose.gameObject;
        lose.m_Page1 = Obj("Page1", lose.gameObject);
        lose.m_Page1.AddComponent<Animation>();
        lose.m_P1_BgMask = Cover(Obj("BgMask", lose.m_Page1));
        lose.m_P1_LevelText = Txt(lose.m_Page1, "LevelText");
        lose.m_P1_LevelProgress = Add<StageProgressController>(lose.m_Page1, "LevelProgress");
        lose.m_P1_LevelProgress.m_Progress = lose.m_P1_LevelProgress.gameObject.AddComponent<Slider>();
        // The two pages each have a rechallenge button with its own handler, while their revival
        // buttons share OnWatchRevivalBtn.
        Btn(lose.m_Page1, "RechallengeBtn", lose.OnRechallengeBtnOnPage1);
        Btn(lose.m_Page1, "WatchRevivalBtn", lose.OnWatchRevivalBtn);
        IAPItemButton revival = Add<IAPItemButton>(lose.m_Page1, "BuyRevivalBtn");
        revival.m_IapRefName = "Revival";
        revival.m_ItemPriceText = Txt(revival.gameObject, "PriceText");
        // The Button sits on the item's own object and calls its OnClick, and m_IapRefName names
        // the purchase.
        revival.gameObject.AddComponent<Button>().onClick.AddListener(revival.OnClick);
        lose.m_Page2 = Obj("Page2", lose.gameObject);
        lose.m_Page2.AddComponent<Animation>();
        lose.m_P2_BgMask = Cover(Obj("BgMask", lose.m_Page2));
        lose.m_P2_LevelText = Txt(lose.m_Page2, "LevelText");
        lose.m_P2_ScoreText = Txt(lose.m_Page2, "ScoreText");
        lose.m_P2_HighScoreText = Txt(lose.m_Page2, "HighScoreText");
        lose.m_P2_ScoreTextRed = Txt(lose.m_Page2, "Red");
        lose.m_P2_ScoreTextBlue = Txt(lose.m_Page2, "Blue");
        lose.m_P2_ScoreTextYellow = Txt(lose.m_Page2, "Yellow");
        lose.m_P2_ScoreTextGreen = Txt(lose.m_Page2, "Green");
        Btn(lose.m_Page2, "RechallengeBtn", lose.OnRechallengeBtnOnPage2);
        Btn(lose.m_Page2, "WatchRevivalBtn", lose.OnWatchRevivalBtn);

        // pause menu: consent form (Europe only), ad removal
        ShopAndMenuMgr menu = Add<ShopAndMenuMgr>(canvas, "ShopAndMenuMgr");
        menu.m_MenuPanel = Cover(Obj("MenuPanel", menu.gameObject)).gameObject;
        Btn(menu.m_MenuPanel, "ReturnBtn", menu.OnReturnBtn);
        IAPItemButton removeAd = Add<IAPItemButton>(menu.m_MenuPanel, "RemoveAdBtn");
        removeAd.m_IapRefName = "RemoveAd";
        removeAd.m_ItemPriceText = Txt(removeAd.gameObject, "PriceText");
        removeAd.gameObject.AddComponent<Button>().onClick.AddListener(removeAd.OnClick);
        // Only the consent button goes into the Europe-only list; the rest of the menu is always
        // shown.
        menu.gameObject.AddComponent<ShowOnlyForEuropeUser>().m_GameObjects = new[] { Btn(menu.m_MenuPanel, "ConsentBtn", AdmobMgr.ShowConsentForm).gameObject };

        WatchAdDialog dialog = Add<WatchAdDialog>(canvas, "WatchAdDialog");
        // DialogUI holds the two message texts and both buttons.
        dialog.m_CanvasUI = Cover(Obj("DialogUI", dialog.gameObject)).gameObject;
        dialog.m_WatchAdBonusUI = Txt(dialog.m_CanvasUI, "BonusUI").gameObject;
        dialog.m_WatchAdContinueUI = Txt(dialog.m_CanvasUI, "ContinueUI").gameObject;
        Btn(dialog.m_CanvasUI, "WatchAdBtn", dialog.OnWatchAdBtn);
        Btn(dialog.m_CanvasUI, "CloseBtn", dialog.OnCloseBtn);

        // level map with a tower per level; hidden until a level is passed
        GameCanvasOfLevel map = Add<GameCanvasOfLevel>(null, "LevelCanvas", false);
        // At least one level must be in the static data, because the girl is placed at the first
        // icon.
        int count = StaticDataMgr.mInstance.mLevelDataMap.Count;
        map.m_LevelIcons = new LevelIcon[count];
        for (int i = 0; i < count; i++)
        {
            LevelIcon icon = Add<LevelIcon>(map.gameObject, "Level" + (i + 1));
            // Five towers per row, 1.4 apart from x -2.8 to 2.8, with rows 2.5 apart going up from
            // y -4.5; e.g. i = 6 (Level7) sits at -1.4, -2.
            icon.transform.position = new Vector3(i % 5 * 1.4f - 2.8f, i / 5 * 2.5f - 4.5f, 0);
            icon.m_LevelNumber = Add<TextMesh>(icon.gameObject, "LevelNumber");
            icon.m_LightTower = Add<SpriteRenderer>(icon.gameObject, "LightTower");
            icon.m_LightOnSprite = Resources.Load<Sprite>("LevelIcon/LightOn");
            icon.m_LightOffSprite = Resources.Load<Sprite>("LevelIcon/LightOff");
            icon.m_Bridge = Add<SpriteRenderer>(icon.gameObject, "Bridge");
            icon.m_GirlStandPos = Obj("GirlStandPos", icon.gameObject).transform;
            icon.m_StairEndPos = Obj("StairEndPos", icon.gameObject).transform;
            // The stair end sits half a unit to the left of and below the tower, while
            // GirlStandPos stays at the tower's origin.
            icon.m_StairEndPos.localPosition = new Vector3(-0.5f, -0.5f, 0);
            icon.m_TowerEffect = Obj("TowerEffect", icon.gameObject);
            map.m_LevelIcons[i] = icon;
        }
        // GirlStandPos has no local offset, so the girl starts at Level1's tower, -2.8, -4.5.
        map.m_Girl = Girl(map.gameObject, map.m_LevelIcons[0].m_GirlStandPos.position);
        logic.m_LevelCanvas = map;
    }

    static void BuildGarden()
    {
        GardenMgr garden = Add<GardenMgr>(null, "GardenMgr");
        // Loaded from the path that Register filled, so Register must have run first.
        garden.m_FlowerPlantPrefab = Resources.Load<GameObject>("Garden/FlowerPlant");
        garden.m_FlowerScroller = Add<FlowerListScroller>(null, "FlowerListRoot");
        garden.m_FlowerListRoot = garden.m_FlowerScroller.transform;
        // The screenshot logo is a root object holding a Title text.
        garden.m_ObjectsForTakingScreenshot = new[] { Txt(Obj("ScreenshotLogo", null), "Title").gameObject };

        GameObject canvas = Obj("Canvas", null);
        garden.m_CanvasForUI = new[] { canvas };
        garden.m_LeftBtn = Btn(canvas, "LeftBtn", garden.OnLeftBtn);
        garden.m_RightBtn = Btn(canvas, "RightBtn", garden.OnRightBtn);
        garden.m_WaterBtn = Btn(canvas, "WaterBtn", garden.OnWaterBtn);
        garden.m_PotBtn = Btn(canvas, "PotBtn", garden.OnPotBtn);
        // The slider object also carries SmoothProgress, which is what m_WaterProgress holds; the
        // progress and level texts are its children.
        garden.m_WaterProgress = Add<Slider>(canvas, "WaterProgress").gameObject.AddComponent<SmoothProgress>();
        garden.m_ProgressText = Txt(garden.m_WaterProgress.gameObject, "ProgressText");
        garden.m_LevelText = Txt(garden.m_WaterProgress.gameObject, "LevelText");
        garden.m_FlowerUnlockInfo = Obj("UnlockInfo", canvas);
        garden.m_FlowerUnlockText = Txt(garden.m_FlowerUnlockInfo, "UnlockText");
        garden.m_FlowerUnlockPriceText = Txt(garden.m_FlowerUnlockInfo, "PriceText");
        garden.m_PayToUnlockBtn = Btn(garden.m_FlowerUnlockInfo, "PayUnlockBtn", garden.OnPayUnlockBtn).gameObject;
        garden.m_TryPotUI = Obj("TryPotUI", canvas);
        garden.m_TryPotPrice = Txt(garden.m_TryPotUI, "PriceText");
        Btn(garden.m_TryPotUI, "OKBtn", garden.TryPot_OKBtn);
        Btn(garden.m_TryPotUI, "CancelBtn", garden.TryPot_CancelBtn);
        Btn(canvas, "ReturnBtn", garden.OnReturnBtn);
        Btn(canvas, "ScreenshotBtn", garden.OnScreenshotBtn);
        // Here the add button calls the garden's own charge handler instead of SFChargeMgr.Show.
        SuperFlowerCounter(canvas, garden.OnChargeBtn);

        PotMgr pots = Add<PotMgr>(canvas, "PotMgr");
        pots.m_PotPanel = Obj("PotPanel", pots.gameObject);
        pots.m_BlackMask = Cover(Obj("BlackMask", pots.m_PotPanel));
        pots.m_PotScrollView = Obj("ScrollView", pots.m_PotPanel);
        pots.m_PotListRoot = Add<RectTransform>(pots.m_PotScrollView, "Content");
        pots.m_UpArrow = Obj("UpArrow", pots.m_PotPanel);
        pots.m_DownArrow = Obj("DownArrow", pots.m_PotPanel);
        pots.m_ReturnBtn = Btn(pots.m_PotPanel, "ReturnBtn", pots.OnReturnBtn).gameObject;
        // A single item under the scroll content is the template that PotMgr keeps as
        // m_PotItemTemplate.
        PotListItem item = Add<PotListItem>(pots.m_PotListRoot.gameObject, "PotItem");
        item.gameObject.AddComponent<RectTransform>();
        item.m_ItemBg = item.gameObject.AddComponent<Image>();
        item.m_Title = Txt(item.gameObject, "Title");
        item.m_Icon = Img(item.gameObject, "Icon");
        item.m_CountText = Txt(item.gameObject, "CountText");
        item.m_PriceText = Txt(item.gameObject, "PriceText");
        item.m_UseBtn = Btn(item.gameObject, "UseBtn", item.OnUseBtn);
        item.m_TryBtn = Btn(item.gameObject, "TryBtn", item.OnTryBtn);
        pots.m_PotItemTemplate = item;
    }
}
