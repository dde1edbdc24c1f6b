/*
 * Tracks how far the player has got through a linear tutorial, keeps that in static fields, and
 * answers gating questions from it. Callers report a TutorialStatus to SetTutorialStatus. It maps
 * the status to a numeric step plus order, ppt_id and serif_id values, recomputes inTutorial
 * against lastStep, and builds a save_step connection for the server. The Is* and Can* checks read
 * only inTutorial and step, so they change as soon as the fields are written, before any server
 * reply. GetTutorialConversationInfo is a separate lookup from a status to a conversation range
 * and touches none of the shared state. The one-shot ApiRequest hook lets a caller take over
 * starting the next save_step connection.
 */
using System;
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// The trailing numbers in these comments are enum ordinals, not step values. SetTutorialStatus
    /// maps each status to its own step: FirstBattleStart (ordinal 1) becomes step 3, and
    /// LastStepEnd (ordinal 79) becomes step 67. Several statuses map to the same step.
    /// </summary>
    public enum TutorialStatus
    {
        TutorialStart,          //0
        FirstBattleStart,       //1
        FirstBattleEnd,         //2
        NameInputStart,        //ユニット命名(入力開始)//3
        NameInputEnd,          //ユニット命名(入力終了)//4
        BeforeSecondBattleStart,   //二戦目前会話(第1章в)//5
        BeforeSecondBattleEnd,     //二戦目前会話終了//6
        SecondBattleStart,         //二戦目//7
        SecondBattleEnd,           //二戦目終了//8
        BeforeThirdBattleStart,    //三戦目前会話//9
        BeforeThirdBattleEnd,      //三戦目前会話終了//10
        ThirdBattleStart,          //三戦目//11
        ThirdBattleEnd,            //三戦目終了//12
        FourthBattleStart,         //四戦目//13
        FourthBattleEnd,           //四戦目終了//14
        AfterFourthBattleStart,    //四戦目終了後の会話//15
        AfterFourthBattleEnd,      //四戦目終了後の会話終了//16
        FirstNormalSummonStart,    //初ノーマル召喚一戦目:召喚演出開始 //17
        FirstNormalSummonEnd, //初ノーマル召喚一戦目:召喚演出終了//18
        FirstPartySelectStart,  //初ノーマル召喚一戦目:ユニット選択//19
        FirstPartySelectEnd,    //初ノーマル召喚一戦目終了//20
        FirstQuestStart,        //クエスト１戦目//21
        FirstQuestEnd,          //クエスト１戦目終了//22
        FirstQuestFriendSelectStart, //クエスト１戦目：フレンド選択//23
        FirstQuestFriendSelectEnd,  //クエスト１戦目：フレンド選択終了//24
        FifthBattleStart,           //5戦目//25
        FifthBattleEnd,             //5戦目終了//26
        FirstEnhancementStart,      //1強化演出開始//27
        FirstEnhancementEnd,        //1強化演出終了//28
        SixthBattleStart,           //6戦目//29
        SixthBattleEnd,             //6戦目終了//30
        ReleaseMaterialStart,       //素材開放//31
        ReleaseMaterialEnd,     //素材開放終了//32
        SecondQuestStart,           //クエスト2戦目//33
        SecondQuestEnd,             //クエスト2戦目終了//34
        SeventhBattleStart,        //7戦目///35
        SeventhBattleEnd,           //7戦目終了//36
        AfterLizaTownBattleStart,          //7戦目終了後会話アンティ登場後//37
        AfterLizaTownBattleEnd,            //(この会話終了でチュートリアル終了)//38
        FirstEvolutionStart,        //初進化案内//39
        FirstEvolutionEnd,        //初進化案内終了//40
        ReleaseFirstMapStart,               //最初のマップ開放チュートリアル//41
        ReleaseFirstMapEnd,                 //最初のマップ開放チュートリアル終了//42
        ReleaseFirstMapEndAfterTutorial,    //最初のマップ開放チュートリアル終了(8戦目終了」//43

        Step22_23BattleStart,   //22_23バトル開始//44
        Step22_23BattleEnd, //彫刻のいみ案内//45

        Step24_26BattleStart,  //魔晶と呼ばれるちから//46
        Step24_26BattleEnd, //魔晶と呼ばれるちから//47

        Step27_29BattleStart,  //名前を編集・王と王妃力素・武器案内//48
        Step27_29BattleEnd, //名前を編集・王と王妃力素・武器案内//49

        Step30_32BattleStart,  //主役素材案内//50
        Step30_32BattleEnd, //主役素材案内//51

        Step33_34BattleStart,  //33-34案内//52
        Step33_34BattleEnd, //33-34案内//53

        Step35_37BattleStart,  //ユニット画面説明//54
        Step35_37BattleEnd, //ユニット画面説明//55

        Step38_40BattleStart,  //リズ案内//56
        Step38_40BattleEnd, //リズ案内//57

        FirstMaterialStart, //素材演出（おまち君とドロップ）
        FirstMaterialEnd, //素材演出（おまち君とドロップ）終// 58,59

        Step42_44BattleStart,  //森エリア案内//60
        Step42_44BattleEnd, //森エリア案内//61

        Step45_47BattleStart,  //フェリス案内//62
        Step45_47BattleEnd, //フェリス案内//63

        Step48_50BattleStart,  //ジジイ案内//64
        Step48_50BattleEnd, //ジジイ案内//65

        Step51_52BattleStart,  //きちて戦闘//66
        Step51_52BattleEnd, //きちて戦闘//67

        Step53_55BattleStart,  //スズ戦闘//68
        Step53_55BattleEnd, //スズ戦闘//69

        Step56_58BattleStart,  //ヒルダ案内//70
        Step56_58BattleEnd, //ヒルダ案内//71

        Step59_61BattleStart,  //ユリカ戦闘//72
        Step59_61BattleEnd, //ユリカ戦闘//73

        Step62_64BattleStart,  //69.72案内//74
        Step62_64BattleEnd, //69.72案内//75

        PentagramStart,     //ペンタ案内//76
        PentagramEnd,       //ペンタ案内//77

        LastStepStart,      //最終確認//78
        LastStepEnd,         //チュートリアル完全終了//79

        FirstUnitDetailStart,   //覚醒案内//80
        FirstUnitDetailEnd,     //覚醒案内//81
    }

    //ユニット詳細は最初だけ出すため、PlayerPrefsに保存（セッションを超える）
    private const string TUTORIAL_UNIT_DETAIL_STATUS = "tutorial_unit_detail_status";

    /// <summary>
    /// Shared state that only the private SetTutorialStatus overload writes, all four values
    /// together. Every Is* and Can* check reads inTutorial and step. While inTutorial keeps its
    /// default of false, every Is* check returns false. Order, ppt_id and serif_id are only stored
    /// here for other code to read.
    /// </summary>
    public static bool inTutorial = false;
    public static int step = 0;
    public static int order = 0;
    public static int ppt_id = 0;
    public static int serif_id = 1;

    public static int firstStep = 1;
    /// <summary>
    /// The highest step that still counts as inside the tutorial; any step above 66 clears
    /// inTutorial. PentagramEnd and LastStepStart set step 66 and stay in the tutorial, while
    /// LastStepEnd sets 67 and ends it.
    /// </summary>
    public static int lastStep = 66;
    public static int showingPpt = -1;  //現在表示中のチュートリアル番号（pptId)

    /// <summary>
    /// API実行に途中にチュートリアルステータスを設定するに指定するaction
    /// </summary>
    public static Action<APIRequestBase> ApiRequest = null;

    #region Constant
    public static readonly int tutorialLastStepBeforeUnitStoryPossible = 22;
    #endregion

    /// <summary>
    /// Each Is* check requires inTutorial and compares step with fixed values taken from the
    /// mapping in SetTutorialStatus, not from enum ordinals. For example, it is FirstBattleStart
    /// (ordinal 1) that makes IsFirstBattle true, by setting step 3.
    /// </summary>
    public static bool IsFirstBattle() { return inTutorial && step == 3; }
    public static bool IsFirstBattleEnd() { return inTutorial && step == 4; }
    /// <summary>
    /// Step 6 is set by both BeforeSecondBattleEnd and SecondBattleStart, and step 9 by both
    /// BeforeThirdBattleEnd and ThirdBattleStart. Each battle check therefore turns true at the
    /// earlier of its two statuses. Step 12 comes only from FourthBattleStart.
    /// </summary>
    public static bool IsSecondBattle() { return inTutorial && step == 6; }
    public static bool IsThirdBattle() { return inTutorial && step == 9; }
    public static bool IsFourthBattle() { return inTutorial && step == 12; }
    /// <summary>
    /// Step 16 is shared, so IsFifthBattle, IsFirstPartySelectStart and IsFirstQuest are all true
    /// together. FirstPartySelectEnd, FirstQuestStart and FirstQuestFriendSelectStart each set it.
    /// </summary>
    public static bool IsFifthBattle() { return inTutorial && step == 16; }
    /// <summary>
    /// Step 18 likewise makes IsSixthBattle, IsSixthMap, IsSecondQuest and IsFirstEnhancementEnd
    /// true at once. Both FirstEnhancementEnd and SecondQuestStart set it.
    /// </summary>
    public static bool IsSixthBattle() { return inTutorial && step == 18; }
    /// <summary>
    /// Map checks use the step set by the status just before each map: step 5 comes from
    /// BeforeSecondBattleStart, 7 from SecondBattleEnd, and 8 from BeforeThirdBattleStart.
    /// </summary>
    public static bool IsFirstMap() { return inTutorial && step == 5; }
    public static bool IsSecondMap() { return inTutorial && step == 7; }
    public static bool IsThirdMap() { return inTutorial && step == 8; }

    /// <summary>
    /// チュートリアル中ユニットの詳細画面かどうか
    /// </summary>
    /// <returns></returns>
    public static bool IsFirstUnitDetail()
    {
        // Checks the same step 14 as IsFirstNormalSummon, which FirstNormalSummonStart and
        // FirstNormalSummonEnd both set, so the two checks always agree. It is independent of the
        // unit-detail flag that the FirstUnitDetail statuses keep in PlayerPrefs.
        if (inTutorial && step == 14)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Step 10 comes from ThirdBattleEnd and step 13 from FourthBattleEnd.
    /// </summary>
    public static bool IsFourthMap() { return inTutorial && step == 10; }
    public static bool IsFifthMap() { return inTutorial && step == 13; }
    public static bool IsSixthMap() { return inTutorial && step == 18; }
    /// <summary>
    /// Step 20 is set by both SecondQuestEnd and AfterLizaTownBattleStart.
    /// </summary>
    public static bool IsSeventhMap() { return inTutorial && step == 20; }
    public static bool IsFirstNormalSummon() { return inTutorial && step == 14; }
    public static bool IsFirstPartySelect() { return inTutorial && step == 15; }
    public static bool IsFirstPartySelectStart() { return inTutorial && step == 16; }
    public static bool IsFirstQuest() { return inTutorial && step == 16; }
    public static bool IsSecondQuest() { return inTutorial && step == 18; }
    public static bool IsFirstEnhancement() { return inTutorial && step == 17; }
    public static bool IsFirstEnhancementEnd() { return inTutorial && step == 18; }
    /// <summary>
    /// Checks step 41, the single step value that CanShowBanner excludes.
    /// </summary>
    public static bool IsFirstMaterial() { return inTutorial && step == 41; }
    /// <summary>
    /// Accepts 22 or 23 because Step22_23BattleStart sets 22 and Step22_23BattleEnd sets 23.
    /// FirstEvolutionEnd and ReleaseFirstMapStart also set 22, so IsFirstEvolutionEnd and
    /// IsReleaseFirstMap are true in the same window.
    /// </summary>
    public static bool IsStep22_23BattleStart() { return inTutorial && (step == 22||step==23); }
    /// <summary>
    /// Only Step24_26BattleStart sets step 25; the two ReleaseFirstMapEnd statuses before it leave
    /// step at 24.
    /// </summary>
    public static bool IsStep24_26BattleStart() { return inTutorial && step == 25; }
    /// <summary>
    /// From here each block's End status sets the step that the next block's Start also uses.
    /// Step24_26BattleEnd sets 27, for example, so this check is already true before
    /// Step27_29BattleStart is applied.
    /// </summary>
    public static bool IsStep27_29BattleStart() { return inTutorial && step == 27; }
    public static bool IsStep30_32BattleStart() { return inTutorial && step == 30; }
    public static bool IsStep33_34BattleStart() { return inTutorial && step == 33; }
    public static bool IsStep35_37BattleStart() { return inTutorial && step == 35; }
    public static bool IsStep38_40BattleStart() { return inTutorial && step == 38; }
    /// <summary>
    /// Step38_40BattleEnd jumps from 38 straight to 42, so this check turns true at that End and
    /// stays true through Step42_44BattleStart, which also sets 42.
    /// </summary>
    public static bool IsStep42_44BattleStart() { return inTutorial && step == 42; }
    public static bool IsStep45_47BattleStart() { return inTutorial && step == 45; }
    public static bool IsStep48_50BattleStart() { return inTutorial && step == 48; }
    public static bool IsStep51_52BattleStart() { return inTutorial && step == 51; }
    public static bool IsStep53_55BattleStart() { return inTutorial && step == 53; }
    public static bool IsStep56_58BattleStart() { return inTutorial && step == 56; }
    public static bool IsStep59_61BattleStart() { return inTutorial && step == 59; }
    public static bool IsStep62_64BattleStart() { return inTutorial && step == 62; }
    /// <summary>
    /// Step 21 is written only inside the completion callback that FirstEvolutionStart passes to
    /// its enableEvolution connection. This check stays false until that callback runs.
    /// </summary>
    public static bool IsFirstEvolution() { return inTutorial && step == 21; }
    public static bool IsFirstEvolutionEnd() { return inTutorial && step == 22; }
    public static bool IsReleaseFirstMap() { return inTutorial && step == 22; }
    public static bool IsReleaseFirstMapEnd() { return inTutorial && step == 24; }
    /// <summary>
    /// Both Step62_64BattleEnd and PentagramStart set step 65.
    /// </summary>
    public static bool IsFirstPentagram() { return inTutorial && step == 65; }
    /// <summary>
    /// Step 66 equals lastStep, so inTutorial is still true here. Once LastStepEnd sets 67, this
    /// check and every other Is* check return false.
    /// </summary>
    public static bool IsPentagramEndOrLastStepStart() { return inTutorial && step == 66; }

    /// <summary>
    /// チュートリアルステータスから、次の遷移を制御するか
    /// </summary>
    /// <returns></returns>
    public static bool IsNextStepIsControledByTutorial() { return inTutorial && (step >= 17 && step < 24); }

    #region CanOpen * Status
    /// <summary>
    /// チュートリアルステータスから、バトルポーズが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanPauseBattle() { return !inTutorial || step > 12; }

    /// <summary>
    /// チュートリアルステータスから、召喚が開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenSummon() { return !inTutorial || step > 14; }

    /// <summary>
    /// チュートリアルステータスから、ユニットが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenUnit() { return !inTutorial || step > 15; }

    /// <summary>
    /// チュートリアルステータスから、強化合成が開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenEnhancement() { return !inTutorial || step > 17; }

    /// <summary>
    /// チュートリアルステータスから、素材画面が開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenMaterial() { return true; }

    /// <summary>
    /// チュートリアルステータスから、進化が開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenEvolution() { return !inTutorial || step > 21; }

    /// <summary>
    /// チュートリアルステータスから、ホームへ戻れるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenHome() { return !inTutorial || !(step < 23); }

    /// <summary>
    /// マップを開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenMap() { return !inTutorial || !(step < 23); }

    /// <summary>
    /// バトルをリタイアできるか
    /// </summary>
    /// <returns></returns>
    public static bool CanRetireBattle() { return !inTutorial || !(step < 23); }

    /// <summary>
    /// チュートリアルステータスから、フッターが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenFooterMenu() { return !inTutorial || step > 21; }

    /// <summary>
    /// 一時保存フラグに紐付けてバトルページでの撮影の可否を判定
    /// </summary>
    /// <returns></returns>
    public static bool CanTakeBattlePhoto() { return !inTutorial || step > 21; }

    /// <summary>
    /// チュートリアル中にkamcord起動できるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenKamcord() { return !inTutorial || step > 21; }

    /// <summary>
    /// チュートリアル中にバトルページのペンタグラムが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenPentagram()
    {
        // Returns false at every step and outside the tutorial as well. Every other check in this
        // region returns true once inTutorial is false.
        return false;
    }

    /// <summary>
    /// チュートリアル中にユニット一覧、フレンドのフリークエストが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenUnitAndFreeQuest() { return !inTutorial || step > 22; }

    /// <summary>
    /// flurryバナーが開けるか
    /// </summary>
    /// <returns></returns>
    public static bool CanShowBanner() { return !inTutorial || (step >= 23 && step != 41); }

    /// <summary>
    /// チュートリアル済みかどうか（flurryバナー用）
    /// </summary>
    /// <returns></returns>
    public static bool IsQuestTutorialEnd() { return !inTutorial || step > 23; }

    /// <summary>
    /// 地図でチュートリアルを表示できるか
    /// </summary>
    /// <returns></returns>
    public static bool CanShowMapTutorial() { return !inTutorial || !(step > 24); }

    /// <summary>
    /// チュートリアル中のフッターの表示可否
    /// </summary>
    /// <returns></returns>
    public static bool CanShowFooter() { return !inTutorial || !(step < 23); }
    #endregion

    /// <summary>
    /// チュートリアルのステップを管理するメソッド
    /// </summary>
    /// <param name="status"></param>
    private static void SetTutorialStatus(int step, int order, int ppt_id, int serif_id = 1)
    {
        // The parameters shadow the static fields of the same names, so the class-qualified names
        // are required; without them the assignments would only write the parameters. All four
        // fields are stored before the request, so the checks see the new step whatever the server
        // later answers. For the early statuses, order equals the start value
        // GetTutorialConversationInfo returns: FirstBattleEnd passes 18, and that lookup gives {1,
        // 18, 25}.
        TutorialManager.step = step;
        TutorialManager.order = order;
        TutorialManager.ppt_id = ppt_id;
        TutorialManager.serif_id = serif_id;
        // Compares against lastStep (66). Step 67 from LastStepEnd clears inTutorial, while any
        // value up to 66, including a repeated or lower one, sets it back to true.
        if (step > lastStep)
        {
            inTutorial = false;
        }
        else
        {
            inTutorial = true;
        }

        // Runs on every call. A status that repeats the current step still sends another save, as
        // AfterLizaTownBattleStart does after SecondQuestEnd (both step 20).
        UpdateTutorialStep(step);
    }

    /// <summary>
    /// サーバ上のチュートリアルステータスを設定するAPI
    /// どの遷移でも共通に呼ばれるようにする
    /// </summary>
    private static void UpdateTutorialStep(int step)
    {
         // Only the step reaches the server, as a query string; order, ppt_id and serif_id stay
         // local. Step 25, for example, produces /tutorial/save_step?step=25, and the response is
         // typed as UserDataRes.
         var conn = MsgPackDataAPI.CreateConnection<UserDataRes>("/tutorial/save_step?step=" + step);
        // With no hook, the connection starts at once through APIManager. Otherwise the hook
        // receives it and is cleared, so one hook covers exactly one save. A hook set before a
        // status that never reaches this method stays in place for the next status that does. Such
        // statuses are FirstMaterialStart, FirstMaterialEnd, the FirstUnitDetail statuses and any
        // unmapped status.
        if (ApiRequest == null)
        {
            Singleton<APIManager>.Instance.StartConnection(conn);
        }
        else
        {
            ApiRequest(conn);
            ApiRequest = null;
        }
    }

    /// <summary>
    /// Changes only ppt_id and leaves step, inTutorial and the server untouched. The next
    /// SetTutorialStatus call overwrites this value with the one from its mapping.
    /// </summary>
    public static void SetTutorialPptId(int ppt_id)
    {
        TutorialManager.ppt_id = ppt_id;
    }

    /// <summary>
    /// チュートリアルのステータスを更新し、APIにリクエストする
    /// </summary>
    /// <param name="status"></param>
    /// <param name="apiRequest"></param>
    public static void SetTutorialStatus(TutorialStatus status,Action<APIRequestBase> apiRequest)
    {
        // The hook must be stored before the mapping runs, because UpdateTutorialStep reads it
        // when it hands over the save connection. For FirstEvolutionStart that happens only inside
        // a later callback, so the hook waits until then.
        ApiRequest = apiRequest;
        SetTutorialStatus(status);
    }

    /// <summary>
    /// チュートリアルのステータスを更新し、APIにリクエストする
    /// </summary>
    /// <param name="status"></param>
    public static void SetTutorialStatus(TutorialStatus status)
    {
      
        // Maps the status to fixed (step, order, ppt_id, serif_id) values. Most cases apply them
        // through the private overload, which also saves the step. Cases with the same values
        // repeat the save: FirstQuestEnd, FifthBattleEnd and FirstEnhancementStart all apply (17,
        // 180, 225, 1).
        switch (status)
        {
            case TutorialStatus.TutorialStart:
                SetTutorialStatus(2, 1, 11, 1);
                break;
            case TutorialStatus.FirstBattleStart:
                SetTutorialStatus(3, -1, 30, 1);
                break;
            case TutorialStatus.FirstBattleEnd:
                SetTutorialStatus(4, 18, 47, 1);
                break;
            // Both NameInput statuses fall through to the same values. They keep step at 4, which
            // FirstBattleEnd already set, so IsFirstBattleEnd stays true during name input.
            case TutorialStatus.NameInputStart:
            case TutorialStatus.NameInputEnd:
                SetTutorialStatus(4, 26, 53, 1);
                break;
            case TutorialStatus.BeforeSecondBattleStart:
                SetTutorialStatus(5, 44, 71, 1);
                break;
            case TutorialStatus.BeforeSecondBattleEnd:
                SetTutorialStatus(6, 63, 89, 1);
                break;
            case TutorialStatus.SecondBattleStart:
                SetTutorialStatus(6, 63, 90, 1);
                break;
            case TutorialStatus.SecondBattleEnd:
                SetTutorialStatus(7, 63, 90, 1);
                break;
            case TutorialStatus.BeforeThirdBattleStart:
                SetTutorialStatus(8, 98, 128, 1);
                break;
            case TutorialStatus.BeforeThirdBattleEnd:
                SetTutorialStatus(9, 127, 152, 1);
                break;
            case TutorialStatus.ThirdBattleStart:
                SetTutorialStatus(9, 127, 153, 1);
                break;
            case TutorialStatus.ThirdBattleEnd:
                SetTutorialStatus(10, 127, 153, 1);
                break;
            case TutorialStatus.FourthBattleStart:
                SetTutorialStatus(12, 148, 174, 1);
                break;
            case TutorialStatus.FourthBattleEnd:
                // The analytics event is logged before the step changes, and it is logged again
                // each time FourthBattleEnd is applied.
                FlurryManager.Instance.LogEvent("Completed Heal tutorial");
                SetTutorialStatus(13, 156, 193, 1);
                break;
            case TutorialStatus.FirstNormalSummonStart:
                SetTutorialStatus(14, 170, 205, 1);
                break;
            case TutorialStatus.FirstNormalSummonEnd:
                SetTutorialStatus(14, 172, 211, 1);
                break;
            case TutorialStatus.FirstPartySelectStart:
                SetTutorialStatus(15, 173, 212, 1);
                break;
            case TutorialStatus.FirstPartySelectEnd:
                SetTutorialStatus(16, 173, 217, 1);
                break;
            case TutorialStatus.FirstQuestStart:
                SetTutorialStatus(16, 173, 220, 1);
                break;
            case TutorialStatus.FirstQuestFriendSelectStart:
                SetTutorialStatus(16, 175, 222, 1);
                break;
            case TutorialStatus.FirstQuestEnd:
                SetTutorialStatus(17, 180, 225, 1);
                break;
            case TutorialStatus.FifthBattleEnd:
                SetTutorialStatus(17, 180, 225, 1);
                break;
            case TutorialStatus.FirstEnhancementStart:
                SetTutorialStatus(17, 180, 225, 1);
                break;
            case TutorialStatus.FirstEnhancementEnd:
                SetTutorialStatus(18, 183, 233, 1);
                break;
            case TutorialStatus.SecondQuestStart:
                SetTutorialStatus(18, 1, 235, 10001);
                break;
            case TutorialStatus.SixthBattleEnd:
                SetTutorialStatus(19, 186, 238, 1);
                break;
            case TutorialStatus.SecondQuestEnd:
                SetTutorialStatus(20, 1, 266, 10002);
                break;
            // Applies serif_id 10002, the same value GetTutorialConversationInfo returns first for
            // this status ({10002, 1, 7}). It repeats SecondQuestEnd's values exactly.
            case TutorialStatus.AfterLizaTownBattleStart:
                SetTutorialStatus(20, 1, 266, 10002);
                break;
            // Asks the server to enable evolution first and applies step 21 only in the completion
            // callback given to StartConnection. Until that callback runs, step keeps its previous
            // value (20 after AfterLizaTownBattleStart). The save_step request is therefore sent
            // after the enableEvolution request.
            case TutorialStatus.FirstEvolutionStart:
                var conn = MsgPackDataAPI.CreateConnection<TutorialMapRootRes>(
                    "/tutorial/enableEvolution");
                Singleton<BasicConnectionUtility>.Instance.StartConnection(conn, () =>
                {
                    SetTutorialStatus(21, 8, 273, 10002);
                });
                break;
            case TutorialStatus.FirstEvolutionEnd:
                SetTutorialStatus(22, 8, 278, 10002);
                break;
            case TutorialStatus.ReleaseFirstMapStart:
                SetTutorialStatus(22, 8, 284, 10003);
                break;
            case TutorialStatus.Step22_23BattleStart: //22_23 通常バトルB
                SetTutorialStatus(22, 1, 331, 10003);
                break;
            case TutorialStatus.Step22_23BattleEnd: //彫刻(物語開放テロップ)
                SetTutorialStatus(23, 1, 331, 10004);
                break;
            // ReleaseFirstMapEnd and ReleaseFirstMapEndAfterTutorial both set step 24. At that
            // step IsReleaseFirstMapEnd is true and CanShowMapTutorial still returns true. Step
            // 25, from Step24_26BattleStart, is the first step above 24.
            case TutorialStatus.ReleaseFirstMapEnd:
                SetTutorialStatus(24, 1, 331, 10005);
                break;
            case TutorialStatus.ReleaseFirstMapEndAfterTutorial:
                SetTutorialStatus(24, 1, 333, 10005);
                break;
            case TutorialStatus.Step24_26BattleStart: //魔晶と呼ばれるちから
                SetTutorialStatus(25, 1, 352, 10005);
                break;
            // Sets 27, the step Step27_29BattleStart uses too. That Start therefore only changes
            // ppt_id and serif_id and repeats the same step save.
            case TutorialStatus.Step24_26BattleEnd: 
                SetTutorialStatus(27, 1, 352, 10006);
                break;
            case TutorialStatus.Step27_29BattleStart:  //素材・進化チュートリアル
                SetTutorialStatus(27, 1, 353, 10007);
                break;
            case TutorialStatus.Step27_29BattleEnd:
                SetTutorialStatus(30, 1, 380, 10008);
                break;
            case TutorialStatus.Step30_32BattleStart: //魔晶と呼ばれるちから
                SetTutorialStatus(30, 1, 381, 10009);
                break;
            case TutorialStatus.Step30_32BattleEnd:
                SetTutorialStatus(33, 1, 414, 10010);
                break;
            case TutorialStatus.Step33_34BattleStart: //神話古代語
                SetTutorialStatus(33, 1, 370, 10011);
                break;
            case TutorialStatus.Step33_34BattleEnd:
                SetTutorialStatus(35, 1, 370, 10012);
                break;
            case TutorialStatus.Step35_37BattleStart: //育成チュートリアル（リーダー交代＆編成チュートリアル）
                SetTutorialStatus(35, 1, 398, 10013);
                break;
            case TutorialStatus.Step35_37BattleEnd:
                SetTutorialStatus(38, 1, 398, 10014);
                break;
            case TutorialStatus.Step38_40BattleStart: //リズ
                SetTutorialStatus(38, 1, 406, 10015);
                break;
            // Jumps from 38 to 42 and applies serif_id 10017, the same value Step42_44BattleStart
            // applies.
            case TutorialStatus.Step38_40BattleEnd: //リズ
                SetTutorialStatus(42, 1, 423, 10017);
                break;
            // The FirstMaterial statuses change no state and send no save, and a hook passed with
            // them stays set.
            case TutorialStatus.FirstMaterialStart:
                break;
            case TutorialStatus.FirstMaterialEnd: //ペンタ
                break;
            case TutorialStatus.Step42_44BattleStart: //森
                SetTutorialStatus(42, 1, 450, 10017);
                break;
            case TutorialStatus.Step42_44BattleEnd: //森
                SetTutorialStatus(45, 1, 450, 10018);
                break;
            case TutorialStatus.Step45_47BattleStart: //フェリス
                SetTutorialStatus(45, 1, 468, 10019);
                break;
            case TutorialStatus.Step45_47BattleEnd: //フェリス
                SetTutorialStatus(48, 1, 468, 10020);
                break;
            case TutorialStatus.Step48_50BattleStart: //ジジイ
                SetTutorialStatus(48, 1, 474, 10021);
                break;
            case TutorialStatus.Step48_50BattleEnd: //ジジイ
                SetTutorialStatus(51, 1, 474, 10022);
                break;
            case TutorialStatus.Step51_52BattleStart: //きちて
                SetTutorialStatus(51, 1, 494, 10023);
                break;
            case TutorialStatus.Step51_52BattleEnd: //きちて
                SetTutorialStatus(53, 1, 494, 10024);
                break;
            case TutorialStatus.Step53_55BattleStart: //スズ
                SetTutorialStatus(53, 1, 515, 10025);
                break;
            case TutorialStatus.Step53_55BattleEnd: //スズ
                SetTutorialStatus(56, 1, 515, 10026);
                break;
            case TutorialStatus.Step56_58BattleStart: //ヒルダ
                SetTutorialStatus(56, 1, 532, 10027);
                break;
            case TutorialStatus.Step56_58BattleEnd: //ヒルダ
                SetTutorialStatus(59, 1, 532, 10028);
                break;
            case TutorialStatus.Step59_61BattleStart: //ユリカ
                SetTutorialStatus(59, 1, 556, 10029);
                break;
            case TutorialStatus.Step59_61BattleEnd: //ユリカ
                SetTutorialStatus(62, 1, 556, 10030);
                break;
            case TutorialStatus.Step62_64BattleStart: //69-72 目覚める力
                SetTutorialStatus(62, 1, 574, 10031);
                break;
            case TutorialStatus.Step62_64BattleEnd: //69-72 目覚める力
                // Logs its analytics event before the step moves to 65, the step IsFirstPentagram
                // checks.
                FlurryManager.Instance.LogEvent("Finish Chapter 1");
                SetTutorialStatus(65, 1, 574, 10032);
                break;
            case TutorialStatus.PentagramStart:
                SetTutorialStatus(65, 15, 592, 10032);
                break;
            case TutorialStatus.PentagramEnd:
                SetTutorialStatus(66, 46, 621, 10032);
                break;
            // Repeats PentagramEnd's values exactly and keeps step at lastStep (66), so inTutorial
            // stays true.
            case TutorialStatus.LastStepStart:
                SetTutorialStatus(66, 46, 621, 10032);
                break;
            // Step 67 is above lastStep, so this case ends the tutorial. inTutorial becomes false,
            // and every Can* check except CanOpenPentagram returns true.
            case TutorialStatus.LastStepEnd:
                SetTutorialStatus(67, 1, 658, 1);
                break;
            // This flag lives in PlayerPrefs under TUTORIAL_UNIT_DETAIL_STATUS rather than in
            // step, so the two cases leave step, inTutorial and the server untouched. Start writes
            // 0 and End writes 1. Save is called at once so the value is written to disk without
            // waiting for the application to quit.
            case TutorialStatus.FirstUnitDetailStart:

                //ユニット詳細は最初だけ出すため、PlayerPrefsに保存（セッションを超える）
                PlayerPrefs.SetInt(TUTORIAL_UNIT_DETAIL_STATUS, 0);
                PlayerPrefs.Save();
                break;
            case TutorialStatus.FirstUnitDetailEnd:

                //ユニット詳細は最初だけ出すため、PlayerPrefsに保存（セッションを超える）
                PlayerPrefs.SetInt(TUTORIAL_UNIT_DETAIL_STATUS, 1);
                PlayerPrefs.Save();
                break;
            // Statuses without a case only log an error, leave state unchanged and send no save.
            // Examples are FifthBattleStart, SixthBattleStart, SeventhBattleStart and
            // ReleaseMaterialStart.
            default:
                Debug.LogError("This status info is not set!" + "Status:" + status);
                break;
        }
    }

    /// <summary>
    /// チュートリアルのカットインで表示するステータスが選択されるごとに呼ばれる
    /// </summary>
    /// <param name="status"></param>
    /// <returns>[pptId, serifidStart, serifidEnd]で出力
    /// </returns>
    public static int[] GetTutorialConversationInfo(TutorialStatus status)
    {
        // Pure lookup that returns a new array on each call and reads or writes no tutorial state.
        // For example, Step22_23BattleEnd returns {10004, 1, 37}: pptId 10004 with serif ids 1 to
        // 37.
        switch (status)
        {
            // The early statuses all use pptId 1 and give their conversation as a slice of one
            // numbered sequence. FirstBattleEnd covers 18 to 25, and NameInputEnd starts at 26.
            case TutorialStatus.TutorialStart:
                return new int[] { 1, 1, 17 };            
            case TutorialStatus.FirstBattleEnd:
                return new int[] { 1, 18, 25 };            
            case TutorialStatus.NameInputEnd:
                return new int[] { 1, 26, 43 };            
            case TutorialStatus.BeforeSecondBattleStart:
                return new int[] { 1, 44, 62 };            
            case TutorialStatus.SecondBattleEnd:         
                return new int[] { 1, 63, 100 };
            case TutorialStatus.BeforeThirdBattleStart:
                return new int[] { 1, 98, 126 };                      
            case TutorialStatus.ThirdBattleEnd:
                return new int[] { 1, 127, 147 };
            case TutorialStatus.FourthBattleStart:
                return new int[] { 1, 148, 155 };
            case TutorialStatus.FourthBattleEnd:
                return new int[] { 1, 156, 179 };
            case TutorialStatus.FirstNormalSummonStart:
                return new int[] { 1, 170, 172 };
            case TutorialStatus.FirstNormalSummonEnd:
                return new int[] { 1, 172, 172 };
            case TutorialStatus.FirstPartySelectStart:
                return new int[] { 1, 173, 185 };
            case TutorialStatus.FirstPartySelectEnd:
                return new int[] { 1, 173, 173 };
            case TutorialStatus.FirstQuestStart:
                return new int[] { 1, 174, 185 };
            case TutorialStatus.FirstQuestFriendSelectStart:
                return new int[] { 1, 175, 179 };
            // The two FirstEnhancement statuses fall through to the same range, as do the two
            // FirstEvolution statuses below.
            case TutorialStatus.FirstEnhancementStart: 
            case TutorialStatus.FirstEnhancementEnd:
                return new int[] { 1, 180, 185 };
            case TutorialStatus.SixthBattleEnd:
                return new int[] { 1, 186, 193 };
            // From here the first element is a five-digit id that changes per block, and the
            // second usually restarts at 1. The FirstEvolution statuses instead use 8 to 12 under
            // 10002, after this entry's 1 to 7.
            case TutorialStatus.AfterLizaTownBattleStart:
                return new int[] { 10002, 1, 7 };
            case TutorialStatus.FirstEvolutionStart:
            case TutorialStatus.FirstEvolutionEnd:  //21
                return new int[] { 10002, 8, 12 };
            case TutorialStatus.Step22_23BattleStart:
                return new int[] { 10003, 1, 12 };
            case TutorialStatus.Step22_23BattleEnd:
                return new int[] { 10004, 1, 37 };
            case TutorialStatus.Step24_26BattleStart: 
                return new int[] { 10005, 1, 9 };
            case TutorialStatus.Step24_26BattleEnd: 
                return new int[] { 10006, 1, 9 };
            case TutorialStatus.Step27_29BattleStart: 
                return new int[] { 10007, 1, 3 };
            case TutorialStatus.Step27_29BattleEnd:
                return new int[] { 10008, 1, 2 };
            case TutorialStatus.Step30_32BattleStart:
                return new int[] { 10009, 1, 3 };
            case TutorialStatus.Step30_32BattleEnd:
                return new int[] { 10010, 1, 4 };
            case TutorialStatus.Step33_34BattleStart:
                return new int[] { 10011, 1, 14 };
            case TutorialStatus.Step33_34BattleEnd:
                return new int[] { 10012, 1, 13 };
            case TutorialStatus.Step35_37BattleStart:
                return new int[] { 10013, 1, 3 };
            case TutorialStatus.Step35_37BattleEnd:
                return new int[] { 10014, 1, 3 };
            case TutorialStatus.Step38_40BattleStart:
                return new int[] { 10015, 1, 3 };
            case TutorialStatus.Step38_40BattleEnd:
                return new int[] { 10016, 1, 30};
            // Both FirstMaterial statuses return the same single-line entry, even though
            // SetTutorialStatus applies nothing for them.
            case TutorialStatus.FirstMaterialStart:
                return new int[] { 10017, 1, 1 };
            case TutorialStatus.FirstMaterialEnd:
                return new int[] { 10017, 1, 1 };
            case TutorialStatus.Step42_44BattleStart:  
                return new int[] { 10017, 1, 13 };
            case TutorialStatus.Step42_44BattleEnd: 
                return new int[] { 10018, 1, 5 };
            case TutorialStatus.Step45_47BattleStart:
                return new int[] { 10019, 1, 2 };
            case TutorialStatus.Step45_47BattleEnd:
                return new int[] { 10020, 1, 2 };
            case TutorialStatus.Step48_50BattleStart:
                return new int[] { 10021, 1, 6 };
            case TutorialStatus.Step48_50BattleEnd:
                return new int[] { 10022, 1, 12 };
            case TutorialStatus.Step51_52BattleStart:
                return new int[] { 10023, 1, 11 };
            case TutorialStatus.Step51_52BattleEnd:
                return new int[] { 10024, 1, 10 };
            case TutorialStatus.Step53_55BattleStart:
                return new int[] { 10025, 1, 2 };
            case TutorialStatus.Step53_55BattleEnd:
                return new int[] { 10026, 1, 4 };
            case TutorialStatus.Step56_58BattleStart: 
                return new int[] { 10027, 1, 28 };
            case TutorialStatus.Step56_58BattleEnd:  
                return new int[] { 10028, 1, 6 };
            case TutorialStatus.Step59_61BattleStart: 
                return new int[] { 10029, 1, 5 };
            case TutorialStatus.Step59_61BattleEnd:   
                return new int[] { 10030, 1, 7 };
            case TutorialStatus.Step62_64BattleStart: 
                return new int[] { 10031, 1, 4 };
            case TutorialStatus.Step62_64BattleEnd: 
                return new int[] { 10032, 1, 14 };
            // PentagramEnd and LastStepStart return identical ranges, just as SetTutorialStatus
            // applies identical values for them. PentagramStart has no entry and falls to the
            // default.
            case TutorialStatus.PentagramEnd:
                return new int[] { 10032, 45, 85 };
            case TutorialStatus.LastStepStart:
                return new int[] { 10032, 45, 85 };

            // Unlisted statuses log an error and return {1, 1, 1}, so every path yields a
            // three-element array. FirstBattleStart, NameInputStart and LastStepEnd are among
            // them.
            default:
                Debug.LogError("This status info is not set!" + "Status:" + status);
                return new int[] { 1, 1, 1 };
        }
    }
}
