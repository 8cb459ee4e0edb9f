/*
 * Posts a score to an online high-score table for one game and shows the result. Init resolves the
 * table key from parms, builds the look from the game's UI settings, creates a spinner and starts
 * TryPost. TryPost checks the network and eligibility, sends the player to the signature scene
 * when no signature is stored, or else posts the score, fetches the table and hands it to
 * DrawScores. Failures show a retry or a server-problem message. Progress is reported through _cb.
 * Most tweens and coroutines share _tag, while the spinner and retry fades use their own tags so
 * they can be killed on their own.
 */
using DG.Tweening;
using RaltaVex;
using MEC;
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Modal_HighScoreTable : AppModal {
    SpriteHolder _sprites;

    RectTransform _hsRowContainer;
    RectTransform _twirlerInstance;
    RectTransform _scrollRect;

    CanvasImageAnimation _twirlerAnimator;

    /// <summary>
    /// Rank colors for places one to three, the player's rank, other ranks, plus title color and
    /// frame highlight, all parsed from hex in the game's UI info.
    /// </summary>
    Color _firstPlace, _secondPlace, _thirdPlace, _scoreColorYou, _scoreColorNormal, _primaryColor, _frameHighlightColor;

    public GameObject _twirlerPrefab;
    public GameObject _rowPrefab;

    RectTransform _myScoreRow;

    EDD_HighScoreService _service;
    ModalCallback _cb;

    CanvasGroup _retryUI, _headingUI, _serverProblemsUI;

    string _twirlerTag;
    string _retryTag;

    double _score;

    /// <summary>
    /// Kept only so they can be serialized into the signature scene's parameters.
    /// </summary>
    Dictionary<string, object> _savedParms;

    public override void Init (ModalType modalType, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {
        _savedParms = parms;
        _cb = cb;
        // Skipping reports completion right away; only the overlay is kept, for ModalManager to fade out.
        if (SingletonMonoBehavior<App>.instance._skipModals) {
            _overlay = overlay;
            _cb.Invoke(Response.COMPLETE, this);
            return;
        }

        base.Init(modalType, cb, parms, overlay);
        _twirlerTag = StringUtils.MakeTag("twirler");

        _retryTag = StringUtils.MakeTag("retryhs");

        // Without tableName the table falls back to TROUBLECAT with score 1 and a logged warning.
        string tableName = "TROUBLECAT";
        _score = 1;
        if (parms.ContainsKey("tableName")) {
            tableName = (string)parms["tableName"];
            // This is an unboxing cast, so "score" must hold a boxed int; any other boxed type
            // throws InvalidCastException.
            _score = (int)parms["score"];
        }
        else {
            Debug.LogWarning("Warning: High score table did not receive tableName key. This is necessary.");
        }

        // tableName must parse as a LivingRoomGame; the suffix then selects the key info, e.g.
        // DINOFINDER becomes DINOFINDER_v1, or DINOFINDER_debug when debug tables are on.
        LivingRoomGame livingroomGame = EnumUtils.Parse<LivingRoomGame>(tableName);
        if (SingletonMonoBehavior<App>.instance._useDebugHighScoreTables) {
            tableName = livingroomGame.ToString() + "_debug";
        }
        else {
            tableName = livingroomGame.ToString() + "_v1";
        }

        HighScoreKeyInfo hs = SingletonMonoBehavior<SettingsLoader>.instance.GetHighScoreKeyInfo(tableName);
        GameScene scene = LivingRoomUtils.GetGameScene(livingroomGame);

        // The service lives on this modal's GameObject and is stopped in OnDestroy.
        _service = gameObject.AddComponent<EDD_HighScoreService>();
        _service.Init(hs.JsonKey);

        RectTransform self = GetComponent<RectTransform>();
        RectTransform hole = self.Find("Hole").GetComponent<RectTransform>();

        _scrollRect = hole.Find("ScrollRect").GetComponent<RectTransform>();
        _retryUI = hole.Find("RetryMessage").GetComponent<CanvasGroup>();
        // Retry, server-problem and heading panels start invisible and non-interactive; TryPost
        // fades in whichever one applies.
        _retryUI.alpha = 0;
        _retryUI.interactable = false;

        _serverProblemsUI = hole.Find("ServerProblemsMessage").GetComponent<CanvasGroup>();
        _serverProblemsUI.alpha = 0;
        _serverProblemsUI.interactable = false;

        _headingUI = self.Find("TableHeadings").GetComponent<CanvasGroup>();
        _headingUI.alpha = 0;
        _headingUI.interactable = false;


        HighScoreUIInfo uiInfo = SingletonMonoBehavior<SettingsLoader>.instance.GetHighScoreUIInfo(livingroomGame);

        _sprites = GetComponent<SpriteHolder>();
        _hsRowContainer = transform.Find("Hole").Find("ScrollRect").Find("Container").GetComponent<RectTransform>();
        _firstPlace = ColorUtils.HexToRGB(uiInfo.ScoreColor1);
        _secondPlace = ColorUtils.HexToRGB(uiInfo.ScoreColor2);
        _thirdPlace = ColorUtils.HexToRGB(uiInfo.ScoreColor3);
        _scoreColorYou = ColorUtils.HexToRGB(uiInfo.ScoreColorYou);
        _scoreColorNormal = ColorUtils.HexToRGB(uiInfo.ScoreColorNormal);
        _primaryColor = ColorUtils.HexToRGB(uiInfo.PrimaryColor);
        _frameHighlightColor = ColorUtils.HexToRGB(uiInfo.FrameHighlight);

        transform.Find("icon_br").GetComponent<Image>().sprite = _sprites.GetSprite(uiInfo.BottomLeftCornerSprite);
        transform.Find("icon_tl").GetComponent<Image>().sprite = _sprites.GetSprite(uiInfo.TopLeftCornerSprite);

        transform.Find("rank_frame_highlight").GetComponent<Image>().color = _frameHighlightColor;

        string scoreUnitsKey = LivingRoomUtils.GetTranslationPrefix(scene) + "_HIGH_SCORE_UNITS";
        KTLocalize scoreUnitsKT = transform.Find("TableHeadings/title_area_score/score").GetComponent<KTLocalize>();
        scoreUnitsKT.ChangeKeyAndUpdate(scoreUnitsKey);

        TextMeshProUGUI title = transform.Find("GameTitle/title_area/GameTitleText").GetComponent<TextMeshProUGUI>();
        string titleKey = LivingRoomUtils.GetTranslationPrefix(scene);
        title.text = SingletonMonoBehavior<Translation>.instance.Get(titleKey + "_BOX_TITLE");
        title.color = _primaryColor;


        // The spinner starts fully transparent; ShowTwirler fades it in and out.
        _twirlerInstance = Instantiate(_twirlerPrefab, self).GetComponent<RectTransform>();
        _twirlerInstance.anchoredPosition = new Vector2(0, -10);
        _twirlerAnimator = _twirlerInstance.GetComponent<CanvasImageAnimation>();
        _twirlerAnimator.Init("HSTwirler");

        _twirlerAnimator._image.color = new Color(1, 1, 1, 0);

        // The modal stays hidden here; TryPost calls Enter once it knows which panel to show.
        Hide();

        // After 5 seconds the close button pulses between scales 1 and 1.1 with no end; it is
        // tagged with _tag.
        transform.Find("XButton").GetComponent<RectTransform>().DOScale(1.1f, 1).SetEase(Ease.InOutCubic).SetId(_tag).SetLoops(-1, LoopType.Yoyo).SetDelay(5);

        UnityEvent e = new UnityEvent();
        e.AddListener(OnHitBackButton);
        // The back button is routed to OnHitBackButton and released in OnDestroy.
        SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(e, BackButtonEventType.CLOSE_MODAL));

        Timing.RunCoroutine(TryPost(), _tag);
    }

    /// <summary>
    /// Turns remote high scores off in App until restart, then fades in the error text with a code
    /// that marks where it failed: "1" for no eligibility result, "2" for no table. The null check
    /// covers a modal that was already destroyed, since Unity's destroyed objects compare equal to
    /// null.
    /// </summary>
    public void ShowServerProblems (string code) {
        SingletonMonoBehavior<App>.instance._noRemoteHighScores = true;
        Debug.LogError("Disabled high scores, because they failed this time. Restart to re-enable.");
        if (_serverProblemsUI == null) {
            Debug.LogWarning("Didn't do any server problems; modal already gone.");
            return;
        }
        float alpha = 0;
        // The tween animates a local float, and OnUpdate copies it onto the panel's alpha.
        DOTween.To(() => alpha, x => alpha = x, 1, 0.5f)
            .OnUpdate(() => {
                _serverProblemsUI.alpha = alpha;
            }).SetId(_tag);

        _serverProblemsUI.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehavior<Translation>.instance.Get("MODAL_SCORE_SERVER_ERROR") + " " + code;
    }

    public void OnHitBackButton () {
        // A back press is ignored unless the modal is showing.
        if (!_isShowing) {
            return;
        }
        Exit();
    }

    public override void OnDestroy () {
        if (_service != null) {
            _service.Stop();
        }
        SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
        base.OnDestroy();
    }

    /// <summary>
    /// Reports NEED_SIGNATURE, then builds parameters for the signature scene that carry the demo
    /// state and the serialized Init parms. It schedules this scene's replay scene before switching
    /// to the signature scene.
    /// </summary>
    void GoToSignatureSceneFirst () {
        _cb.Invoke(Response.NEED_SIGNATURE, this);

        SceneChangeParams sparms = new SceneChangeParams(GameScene.Signature);
        sparms.Add("fromHighScores", "yes");
        sparms.Add("reactivateDemo", SingletonMonoBehavior<App>.instance._isInDemo ? "yes" : "no");
        sparms.Add(DBKey.SIGNATURE_HS_SAVED_PARAMS, JsonConvert.SerializeObject(_savedParms));

        SceneChangeParams sparmsReplay = new SceneChangeParams(LivingRoomUtils.GetReplayScene(SingletonMonoBehavior<App>.instance._currentScene));
        SceneSchedule.Add(sparmsReplay);

        SingletonMonoBehavior<App>.instance.ChangeScene(sparms);
    }

    IEnumerator<float> TryPost () {
        // The body carries the score and the stored signature state, with "null" when none is
        // stored.
        EDD_AddRecord_Body scoreBody = new EDD_AddRecord_Body(_score, DB.GetPref<string>(DBKey.SIG_USER_PIXEL_CANVAS_STATE, "null"), "TW");

        // With no network the modal enters without a table, and the retry panel fades in half a
        // second later; OnHitRetry runs TryPost again.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Enter(false);
            ShowTwirler(false);
            yield return Timing.WaitForSeconds(0.5f);
            ShowRetry(true);
            yield break;
        }

        // A separate twirler modal covers the eligibility check and is exited when the check
        // finishes.
        AppModal twirlerModal = SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.TWIRLER, new ModalCallback());
        yield return Timing.WaitUntilDone(_service.CheckElegibility(scoreBody.score, scoreBody.by_whom));
        twirlerModal.Exit();
        // A null result means the check got no answer from the server.
        if (_service._wasElegible == null) {
            Enter(false);
            ShowServerProblems("1");
            yield break;
        }


        if (_service._wasElegible.is_elegible) {
            // An eligible score needs a stored signature first; when none exists the flow leaves
            // for the signature scene and nothing is posted.
            string encodedState = DB.GetPref(DBKey.SIG_USER_PIXEL_CANVAS_STATE, string.Empty);

            if (string.IsNullOrEmpty(encodedState)) {
                GoToSignatureSceneFirst();
                yield break;
            }

            ShowTwirler(true);
            Enter(false);

            _cb.Invoke(Response.CONTACTING_NETWORK, this);

            // The table is fetched after the post finishes, so it already holds the new score.
            yield return Timing.WaitUntilDone(_service.AddRecordToTable(scoreBody));
            yield return Timing.WaitUntilDone(_service.GetTable());
            ShowTwirler(false);

            EDD_Table table = _service._latestTable;

            if (table == null) {
                ShowServerProblems("2");
                yield break;
            }

            // A table arrived, so the retry and server-problem panels are turned off before the
            // rows are drawn.
            _retryUI.gameObject.SetActive(false);
            _serverProblemsUI.gameObject.SetActive(false);

            float alpha = 0;
            DOTween.To(() => alpha, x => alpha = x, 1, 0.5f)
                .OnUpdate(() => {
                    _headingUI.alpha = alpha;
                }).SetId(_tag);

            // The server's position starts at 1, while row indexes start at 0, and the result is
            // clamped at 0; e.g. position 1 gives 0, and position 0 also gives 0.
            int myPlace = (int)Mathf.Clamp(_service._positionAdded.position - 1, 0, float.PositiveInfinity);

            DrawScores(table, scoreBody, myPlace);

            // From ninth place down, the list waits a second and then scrolls over 2 seconds to
            // the player's row, offset by 20 units.
            if (myPlace > 7) {
                yield return Timing.WaitForSeconds(1);
                Vector2 snapPosition = TransformUtils.GetSnapScrollRectPosition(_myScoreRow, _scrollRect, _hsRowContainer);
                snapPosition.y -= 20;
                _hsRowContainer.DOAnchorPosY(snapPosition.y, 2).SetId(_tag).SetEase(Ease.OutCubic);
            }
        }
        else {
            _cb.Invoke(Response.INELIGIBLE, this);
        }
    }

    /// <summary>
    /// Killing the tag first stops a fade that is still running, so switching state midway does not
    /// leave two fades fighting. When hiding, the animation is paused only after the fade-out
    /// completes.
    /// </summary>
    void ShowTwirler (bool state) {
        DOTween.Kill(_twirlerTag);
        if (state) {
            _twirlerAnimator.Show(true);
            _twirlerAnimator._image.DOFade(1, 0.5f).SetId(_twirlerTag);
            _twirlerAnimator.Play();
        }
        else {
            _twirlerAnimator._image.DOFade(0, 0.5f).SetId(_twirlerTag).OnComplete(_twirlerAnimator.Pause);
        }
    }

    /// <summary>
    /// Showing fades in over 0.5 s, while hiding takes effect at once (duration 0). Interactivity
    /// switches immediately in both cases.
    /// </summary>
    public void ShowRetry (bool state) {
        DOTween.Kill(_retryTag);
        float finalAlpha = state ? 1 : 0;
        float dur = state ? 0.5f : 0;
        _retryUI.DOFade(finalAlpha, dur).SetId(_retryTag);
        _retryUI.interactable = state;
    }

    public void OnHitRetry () {
        ShowRetry(false);
        Timing.RunCoroutine(TryPost(), _tag);
    }

    /// <summary>
    /// The signature sprite is drawn at width + 2 by height + 2, so each side may be at most
    /// maxTextureSize - 2; with a 4096 limit a width of 4094 passes and 4095 is rejected.
    /// </summary>
    static bool HasDrawableSize (PixelCanvasState s) {
        int maxSide = SystemInfo.maxTextureSize - 2;
        return s.width > 0 && s.height > 0 && s.width <= maxSide && s.height <= maxSide;
    }

    /// <summary>
    /// Creates a row for every table entry, but only the first ten are faded and slid in. Rows past
    /// ten keep the prefab's alpha and get no entrance animation. myPlace marks the player's row,
    /// which DrawScores stores in _myScoreRow for the scroll in TryPost.
    /// </summary>
    public void DrawScores (EDD_Table table, EDD_AddRecord_Body myScore, int myPlace) {
        int dir = 1;

        List<RectTransform> rows = new List<RectTransform>();
        List<CanvasGroup> cgs = new List<CanvasGroup>();

        int maxRows = table.values.Count;

        if (maxRows > 10) {
            maxRows = 10;
        }

        for (int i = 0; i < table.values.Count; i++) {
            EDD_TableRow row = table.values[i];
            RectTransform newRow = Instantiate(_rowPrefab, _hsRowContainer).GetComponent<RectTransform>();
            RectTransform container = newRow.Find("Items").GetComponent<RectTransform>();
            CanvasGroup cg = newRow.GetComponent<CanvasGroup>();
            cgs.Add(cg);
            rows.Add(container);

            // The first three places get their own colors; the rest use the normal color.
            Color rankColor = _scoreColorNormal;

            if (i == 0) {
                rankColor = _firstPlace;
            }
            else if (i == 1) {
                rankColor = _secondPlace;
            }
            else if (i == 2) {
                rankColor = _thirdPlace;
            }

            TextMeshProUGUI rank = container.Find("Rank").GetComponent<TextMeshProUGUI>();
            rank.text = (i + 1) + ".";
            rank.color = rankColor;

            TextMeshProUGUI number = container.Find("Score").GetComponent<TextMeshProUGUI>();
            // The score is cast to int, so any fraction is dropped from the display.
            number.text = ((int)row.score).ToString();
            number.color = rankColor;

            // A signature is drawn only when it decodes, has a drawable size and its background
            // sprite is found; otherwise the row has no signature.
            PixelCanvasState s = Crypto.DecodePixelState(row.by_whom);
            if (s != null && HasDrawableSize(s)) {
                Texture2D bg = _sprites.GetSpriteAsTexture2D(s.bgName);
                if (bg != null) {
                    container.Find("SignatureUI").GetComponent<PixelSignatureUI>().Init(s, bg);
                }
            }

            // Rows that will be animated start invisible, and the loop below fades them in.
            if (i < maxRows) {
                cg.alpha = 0;
            }

            if (i < 3) {
                Image box = container.Find("Box").GetComponent<Image>();
                box.color = ColorUtils.SetAlpha(rankColor, 0.15f);
            }

            // The player's row overrides the rank color, its box pulses to translucent white, and
            // it becomes the scroll target.
            if (i == myPlace) {
                rank.color = _scoreColorYou;
                _myScoreRow = newRow;

                Image box = container.Find("Box").GetComponent<Image>();
                box.DOColor(new Color(1, 1, 1, 0.25f), 0.5f).SetId(_tag).SetLoops(-1, LoopType.Yoyo);
            }
        }

        // A staggered entrance: each row waits 0.05 s more than the one before and slides in from
        // 30 units to alternating sides. For example, row 0 starts at x + 30, row 1 at x - 30, row
        // 2 at x + 30, and row 3 starts after 0.15 s.
        for (int i = 0; i < maxRows; i++) {
            RectTransform container = rows[i];
            CanvasGroup cg = cgs[i];
            float d = i * 0.05f;

            float xPos = container.anchoredPosition.x;
            float outPos = xPos + (30 * dir);

            dir *= -1;
            container.anchoredPosition = new Vector2(outPos, container.anchoredPosition.y);

            cg.DOFade(1, 0.25f).SetId(_tag).SetDelay(d);
            container.DOAnchorPosX(xPos, 0.5f).SetId(_tag).SetEase(Ease.OutBack).SetDelay(d);
        }
    }
}
