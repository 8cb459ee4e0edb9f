/*
 * Drives an on-screen treasure chest attached to the camera: it rises into view, opens, takes in
 * flying coins or furniture, updates a rolling counter, and slides away again. Each public entry
 * point (OnBoughtCoins, AddFurnitureToBox, AddCoinFromAchievementModal, SpendCoins) first stops
 * any running chest routine by its tag, picks which counter shows, and then starts BoxRoutine
 * alongside per-object flight coroutines. FlipObjectIntoBox arcs each object into _coinDestination
 * and, on landing, calls UpdateTreasureY to move the treasure heap to match the coin counter's
 * shown score. Init must run before any other call, because it resolves child transforms, places
 * the chest relative to the camera's bottom-left screen corner and parks it off screen. Every
 * duration is scaled by _speed and runs as MEC coroutines or DOTween tweens, grouped by tag ids so
 * each group can be killed together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using MEC;
using TMPro;

public class TreasureBox : SingletonMonoBehavior<TreasureBox>
{
    public GameObject _coinPrefab;
    /// <summary>
    /// _boxParent is the whole chest that moves on and off screen; _boxHinge is the lid that
    /// rotates open and closed.
    /// </summary>
    private Transform _boxParent, _boxHinge;
    private Camera _camera;
    /// <summary>
    /// World point that flying objects land on; Init shifts it by the same offset as the chest so
    /// it stays inside the open chest.
    /// </summary>
    private Transform _coinDestination;

    [HideInInspector]
    public Vector3 _inFrontOfCamera;

    /// <summary>
    /// Start and end poses for the chest: on-screen is copied from the CoinPos child, and
    /// off-screen is 2 units lower and 80% of the scale.
    /// </summary>
    private TransformData _box_onScreen, _box_offScreen;
    /// <summary>
    /// Only the y value is read, as the lid's open angle in degrees.
    /// </summary>
    private Vector2 _hingeRange = new Vector2(0f, 90f);
    /// <summary>
    /// Multiplier on nearly every duration below, so a larger value slows the whole sequence.
    /// </summary>
    private float _speed = 0.75f;

    /// <summary>
    /// Ids for coroutines and tweens: _boxTag covers the chest motion, _coinAddTag incoming
    /// objects, _coinSpendTag spent coins, _quantityTag the quantity bubble and _rollerTag the
    /// counter punch.
    /// </summary>
    private string _boxTag, _coinAddTag, _coinSpendTag, _quantityTag, _rollerTag;
    [HideInInspector]
    public bool _isAnimating;

    [HideInInspector]
    public UIScoreRoller _coinCounter;
    private UIScoreRoller _furnitureCounter;

    private MeshRenderer[] _renderers;

    private ParticleSystem _coinPopOutParticles;
    private ParticleSystem.EmissionModule _emissionMod;
    private ParticleSystem.MainModule _mainMod;

    private Transform _quantityBubble;
    private TextMeshPro _quantityText;
    private Vector3 _targetQuantityScale;

    /// <summary>
    /// Pairs fed to SetEmissionSpeedLifetime, which maps one 0..1 effect percent onto the pop-out
    /// particles' emission rate, start speed and start lifetime.
    /// </summary>
    MinMax _emissionRange = new MinMax(0f, 40f), _lifeTimeRange = new MinMax(1.5f, 0.25f), _speedRange = new MinMax(0.2f, 1.2f);

    private Transform _treasureMesh;
    private Transform _treasureUp, _treasureDown;
    /// <summary>
    /// Score range that maps onto the treasure heap's travel from _treasureDown to _treasureUp;
    /// scores above its max count as full.
    /// </summary>
    private MinMax _coinRange = new MinMax(0f, 25f);

    private string OnGetCoinPointText(float score)
    {
        return LivingRoomUtils.GetCoinCounterSpriteText((int) score, "before");
    }

    private string OnGetFurniturePointText(float score)
    {
        return LivingRoomUtils.GetFurnitureCounterSpriteText((int) score);
    }

    /// <summary>
    /// Sets the coin counter without an audible roll and snaps the treasure heap to match.
    /// UpdateTreasureY reads _shownScore, so SetScore must run first; if a heap tween is still
    /// running (_canAnimate false), the heap is left where it is.
    /// </summary>
    public void SetCoinCounterImmediately(int coinCount)
    {
        _coinCounter._mute = true;
        _coinCounter.SetScore(coinCount);
        UpdateTreasureY(_coinCounter._shownScore, true);
        _coinCounter._mute = false;
    }

    /// <summary>
    /// Shows the furniture counter for "furniture" and the coin counter for "coins"; any other
    /// string hides both.
    /// </summary>
    public void TurnCounterOn(string counterName)
    {
        _furnitureCounter.Show(counterName == "furniture" ? true : false);
        _coinCounter.Show(counterName == "coins" ? true : false);
    }

    /// <summary>
    /// Must run before every other public method, because all cached transforms, particle modules,
    /// counters and chest poses are resolved here.
    /// </summary>
    public void Init()
    {
        _renderers = this.transform.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in _renderers)
        {
            r.enabled = true;
        }

        _boxTag = StringUtils.MakeTag("coin");
        _coinAddTag = StringUtils.MakeTag("cani");
        _coinSpendTag = StringUtils.MakeTag("cosp");
        _quantityTag = StringUtils.MakeTag("coqu");
        _rollerTag = StringUtils.MakeTag("roller");

        // The chest is expected to be a direct child of the camera object.
        _camera = transform.parent.GetComponent<Camera>();
        _boxParent = transform.Find("CoinBox");
        _boxHinge = _boxParent.Find("Hinge");
        _coinDestination = transform.Find("CoinDestination");

        _treasureMesh = _boxParent.Find("box_bottom").Find("treasure");
        _treasureUp = _treasureMesh.parent.Find("treasureTop");
        _treasureDown = _treasureMesh.parent.Find("treasureBottom");
        // The treasure heap starts at its empty position until SetCoinCounterImmediately at the
        // end of Init moves it.
        _treasureMesh.transform.localPosition = _treasureDown.transform.localPosition;

        _quantityBubble = this.transform.Find("QuantityUI");
        TransformUtils.RecursivelyEnableRenderers(_quantityBubble, true);
        _quantityText = _quantityBubble.Find("Text").GetComponent<TextMeshPro>();
        // Keeps the authored scale as the target that ShowQuantityRoutine grows to, then hides the
        // bubble at zero scale.
        _targetQuantityScale = _quantityBubble.localScale;
        _quantityBubble.localScale = Vector3.zero;

        // Ray through screen pixel (0,0), the bottom-left corner, used to anchor the chest and
        // bubble to that corner at any aspect ratio.
        Ray ray = _camera.ScreenPointToRay(Vector3.zero);
        Vector3 pos;

        Transform trans = transform.Find("CoinPos");
        Vector3 previousBoxPos = trans.position;
        // GetPoint returns the point at the given distance along the ray, so the authored local z
        // becomes the distance from the camera.
        pos = ray.GetPoint(trans.localPosition.z);
        trans.position = pos + new Vector3(.6f, 0.15f, 0f);

        // Moves the landing point by the same delta the chest anchor moved, keeping their relative
        // layout.
        _coinDestination.transform.position += trans.position - previousBoxPos;

        pos = ray.GetPoint(_quantityBubble.localPosition.z);
        _quantityBubble.position = pos + new Vector3(0.7f, 0.4f, 0f);

        _coinPopOutParticles = transform.Find("CoinPopOutParticles").GetComponent<ParticleSystem>();
        _emissionMod = _coinPopOutParticles.emission;
        _mainMod = _coinPopOutParticles.main;

        _inFrontOfCamera = _camera.transform.TransformPoint(Vector3.forward * 0.75f);

        _coinCounter = _boxHinge.Find("CoinCountText").GetComponent<UIScoreRoller>();
        _coinCounter.Init(Wallet.instance._coinsInWallet, .06f, null, OnGetCoinPointText);

        _furnitureCounter = _boxHinge.Find("FurnitureCountText").GetComponent<UIScoreRoller>();
        _furnitureCounter.Init(LivingRoomUtils.GetFurnitureCount(), .06f, null, OnGetFurniturePointText);

        // Captured before any punch runs so BoxRoutine can reset the counter to this scale and
        // punches never stack.
        _originalRollerScale = _coinCounter.transform.localScale;
        // Starts the pop-out particles at their 0% settings and stopped until an achievement
        // reward plays them.
        SetEmissionSpeedLifetime(0f);
        _coinPopOutParticles.Stop();
        

        _box_onScreen = TransformUtils.CopyData(trans);
        _box_offScreen = TransformUtils.CopyData(trans);
        _box_offScreen._position.y -= 2f;
        _box_offScreen._scale *= .8f;

        // The chest begins off screen; BoxRoutine is what brings it in.
        TransformUtils.PasteData(_boxParent, _box_offScreen);

        // The counters must be initialised above before this call, which reads _coinCounter.
        SetCoinCounterImmediately(Wallet.instance._coinsInWallet);
    }

    public void OnBoughtCoins(int howMany)
    {
        print("BOUGHT COINS NOT IMPLEMENTED");
        // Stops any chest routine and chest tweens still in progress so the new BoxRoutine
        // restarts from wherever the chest is now; coins already flying (tagged _coinAddTag) keep
        // going.
        Timing.KillCoroutines(_boxTag);
        DOTween.Kill(_boxTag);
        _coinPopOutParticles.Stop();

        TurnCounterOn("coins");
        // With _speed 0.75 the coins appear between 0 and 1.125 s after the call.
        MinMax timingRange = new MinMax(0f * _speed, 1.5f * _speed);

        // The chest stays open a further 0.5 s past the last coin, e.g. 1.125 + 0.5 = 1.625, and
        // waitAfterEffect is 3.625.
        float boxTime = timingRange._max + 0.5f;
        float waitAfterEffect = boxTime + 2f;
        
        float[] delayBetweenCoins = new float[howMany];
        // Spaces coin spawn times along _coinBuyAppearCurve. t runs from 0 up to
        // (howMany-1)/howMany, and the last coin is forced to boxTime. With howMany 0 no coins
        // spawn, but the chest still opens.
        for (int i = 0; i < howMany; i++)
        {
            float t = (i / (float)howMany);
            float delay = timingRange.GetLerped(_coinBuyAppearCurve.Evaluate(t));
            if (i == howMany - 1) { delay = boxTime; }
            delayBetweenCoins[i] = delay;
        }

        int walletTotal = Wallet.instance._coinsInWallet;
        // Passes false for punchText and tweenText because the counter tween and punch are started
        // here instead.
        Timing.RunCoroutine(BoxRoutine(waitAfterEffect, walletTotal, _coinCounter, false, false), _boxTag);
        _coinCounter.TweenTo(walletTotal);

        // For example (3.625 - 0.5) * 0.75 ≈ 2.34 s of punch, starting 1 s in.
        float punchTime = (waitAfterEffect - .5f) * _speed;

        _coinCounter.transform.DOPunchScale(Vector3.one * .6f, punchTime, 10).SetEase(Ease.OutCubic).SetDelay(1).SetId(_coinAddTag);
        
        Timing.CallDelayed(boxTime, () =>
        {
            SoundLibrary.instance.PlaySound("CaChing", 0.1f);
        }, this.gameObject);

        SoundLibrary.instance.PlaySound("Achievement", 0.1f);

        for (int i = 0; i < howMany; i++)
        {
            // Each scheduled coin is tied to this gameObject, so MEC drops the callback if the
            // chest object is destroyed first.
            Timing.CallDelayed(delayBetweenCoins[i], () =>
            {
                UpdateTreasureY(_coinCounter._shownScore);

                GameObject newCoin = Instantiate(_coinPrefab, this.transform);
                // Spawns somewhere in a 1-by-1 square above and right of the in-front point; the
                // next line drops it by 1 unit.
                Vector3 newCoinPos = _inFrontOfCamera + new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, 0f);

                newCoinPos += new Vector3(0f, -1f, 0f);

                Vector3 origScale = newCoin.transform.localScale;
                newCoin.transform.localScale = Vector3.zero;
                newCoin.transform.DOScale(origScale, .25f * _speed).SetEase(Ease.InCubic).SetId(_coinAddTag);
                newCoin.transform.DOPunchScale(origScale * .4f, .5f * _speed, 10).SetEase(Ease.OutCubic).SetDelay(.25f * _speed).SetId(_coinAddTag);
                Timing.RunCoroutine(DoParticlesFor(newCoin, _speed));

                Timing.RunCoroutine(FlipObjectIntoBox(newCoin, newCoinPos, null), _coinAddTag);

                ShowTreasureLayer(true);
            }, this.gameObject);
        }
    }

    /// <summary>
    /// Shows or hides the coin-heap mesh inside the chest; furniture deliveries hide it.
    /// </summary>
    private void ShowTreasureLayer(bool show)
    {
        _treasureMesh.GetComponent<MeshRenderer>().enabled = show;
    }

    /// <summary>
    /// Moves the treasure heap to the height for score. Calls are ignored while a previous heap
    /// tween runs, because _canAnimate is false until that tween's OnComplete.
    /// </summary>
    private void UpdateTreasureY(float score, bool immediately = false)
    {
        if (!_canAnimate) { return; }

        // Above the range's max the heap is already at the top, so it only gets a small punch
        // instead of a move; for example 40 coins gives a punch, while 10 coins moves to 40% of
        // the way up.
        bool reachedCeiling = score > _coinRange._max;
        score = _coinRange.Clamp(score);

        // The clamped score divided by 25 gives the 0..1 fraction that Vector3.Lerp expects.
        Vector3 pos = Vector3.Lerp(_treasureDown.localPosition, _treasureUp.localPosition, score / _coinRange._max);
        // Set only after the checks above, so an ignored call leaves the flag untouched.
        _canAnimate = false;

        if (reachedCeiling)
        {
            Vector3 upPos = _treasureMesh.TransformDirection(Vector3.up);
            _treasureMesh.DOPunchPosition(upPos * .01f, .5f, 10, 1, false).SetEase(Ease.OutCubic, 0.25f).SetId(_coinAddTag).OnComplete(
                delegate () {
                    _canAnimate = true;
                });
        } else
        {
            // Duration 0 when immediately is true, so SetCoinCounterImmediately snaps the heap;
            // otherwise the move takes 2 s.
            _treasureMesh.DOLocalMove(pos, immediately ? 0 : 2, false).SetEase(Ease.InOutCubic).SetId(_coinAddTag).OnComplete(
                delegate ()
                {
                    _canAnimate = true;
                });
        }
    }

    /// <summary>
    /// Writes the three pop-out particle settings for effectPercent, which DoPopOutParticlesFor
    /// ramps from 0 to 1; Init and the achievement routine reset it with 0.
    /// </summary>
    private void SetEmissionSpeedLifetime(float effectPercent)
    {
        // The modules are struct handles on the particle system, so assigning through the cached
        // copies updates the live system.
        _emissionMod.rateOverTime = new ParticleSystem.MinMaxCurve(_emissionRange.GetLerped(effectPercent));
        _mainMod.startSpeed = new ParticleSystem.MinMaxCurve(_speedRange.GetLerped(effectPercent));
        _mainMod.startLifetime = new ParticleSystem.MinMaxCurve(_lifeTimeRange.GetLerped(effectPercent));
    }

    /// <summary>
    /// Sends a furniture model into the chest and rolls the furniture counter to furnitureTotal;
    /// the caller passes the model's transform, which is destroyed when its flight ends.
    /// </summary>
    public void AddFurnitureToBox(Transform furnitureModel, Camera currentCamera, int furnitureTotal, int quantityOfModelOwned)
    {
        Timing.KillCoroutines(_boxTag);
        DOTween.Kill(_boxTag);
        _coinPopOutParticles.Stop();

        TurnCounterOn("furniture");

        float boxTime = 1f;
        // Owning more than one copy keeps the chest open twice as long (timeWhileOpen 2 instead of
        // 1) to leave time for the "xN" bubble.
        if (quantityOfModelOwned > 1)
        {
            boxTime = 2f;
            Timing.RunCoroutine(ShowQuantityRoutine(quantityOfModelOwned), _quantityTag);
        }

        Vector3 originalDistance = furnitureModel.position - _camera.transform.position;
        furnitureModel.position = _camera.transform.position + originalDistance;

        furnitureModel.localScale *= 6f;
        Timing.CallDelayed(_speed * 1.25f, () =>
        {
            SoundLibrary.instance.PlaySound("CaChing", 0.1f);
        }, this.gameObject);

        // Hides the coin heap so only the furniture is seen dropping in.
        ShowTreasureLayer(false);

        Timing.RunCoroutine(BoxRoutine(boxTime, furnitureTotal, _furnitureCounter), _boxTag);
        // scaleSpeed 1.25 shortens the shrink: 0.75 * 0.825 / 1.25 ≈ 0.50 s instead of about 0.62
        // s for coins.
        Timing.RunCoroutine(FlipObjectIntoBox(furnitureModel.gameObject, furnitureModel.position, null, 1.25f), _coinAddTag);
    }

    

    /// <summary>
    /// Timeline at _speed 0.75: wait 0.375 s, grow in 0.375 s and then punch, hold 1.125 s from the
    /// start of the grow, then shrink away in 0.375 s.
    /// </summary>
    public IEnumerator<float> ShowQuantityRoutine(float quantity)
    {
        yield return Timing.WaitForSeconds(_speed * .5f);
        _quantityBubble.localScale = Vector3.zero;
        // The float is formatted by default ToString, so a whole quantity such as 3 reads "x3".
        _quantityText.text = "x" + quantity;
        _quantityBubble.DOScale(_targetQuantityScale, 0.5f * _speed).SetEase(Ease.Linear).SetId(_quantityTag);
        _quantityBubble.DOPunchScale(Vector3.one * 0.2f, _speed * 0.5f, 10).SetEase(Ease.OutCubic).SetDelay(0.5f * _speed).SetId(_quantityTag);
        yield return Timing.WaitForSeconds(_speed * 1.5f);
        _quantityBubble.DOScale(Vector3.zero, 0.5f * _speed).SetEase(Ease.InBack).SetId(_quantityTag);
    }

    /// <summary>
    /// Plays a goal's coin reward flying from the active achievement modal into the chest and rolls
    /// the coin counter to walletTotal.
    /// </summary>
    public void AddCoinFromAchievementModal(int walletTotal, Goal goal)
    {
        Timing.KillCoroutines(_boxTag);
        DOTween.Kill(_boxTag);
        _coinPopOutParticles.Stop();

        TurnCounterOn("coins");
        Timing.RunCoroutine(AddCoinFromAchievementModalRoutine(walletTotal, goal), _coinAddTag);
    }

    private IEnumerator<float> AddCoinFromAchievementModalRoutine(int walletTotal, Goal goal)
    {
        // Requires an active achievement modal; its icon position is where the coins start.
        Modal_Achievement achievement = (Modal_Achievement) ModalManager.instance.FindActiveModal(ModalType.ACHIEVEMENT);
        RectTransform icon = achievement.transform.Find("IconHole").Find("Icon").GetComponent<RectTransform>();

        // Takes the icon's screen-space x and y but the landing point's depth, so the coins start
        // level with the chest.
        Vector3 startPos = new Vector3(icon.position.x, icon.position.y, _coinDestination.position.z);

        // The pop-out burst sits 3 units further from the camera than the coins, behind them.
        _coinPopOutParticles.transform.position = startPos + new Vector3(0f, 0f, 3f);
        achievement.ShakeCoinFor(_speed * 1.5f);

        // The burst runs 1.125 s, matching the two waits below (0.75 + 0.375 s).
        Timing.RunCoroutine(DoPopOutParticlesFor(_speed * 1.5f), _coinAddTag);
        yield return Timing.WaitForSeconds(_speed * 1f);

        yield return Timing.WaitForSeconds(_speed * 0.5f);

        SoundLibrary.instance.PlaySound("CoinPop", 0.1f);
        SoundLibrary.instance.PlaySound(new SoundParams("Coin", 0f, .25f));

        GameObject newCoin = null;
        // Resets the particle settings to the 0% end once the burst is over.
        SetEmissionSpeedLifetime(0f);

        achievement.TurnOffCoin();
        // One coin is created per reward point, all stacked at the icon position.
        bool multipleCoins = goal._rewardValue > 1;
        List<GameObject> newCoins = new List<GameObject>();
        for (int i = 0; i < goal._rewardValue; i++)
        {
            newCoin = Instantiate(_coinPrefab, this.transform);
            newCoin.transform.position = startPos;
            newCoins.Add(newCoin);
        }

        // The chest stays open 0.15 s longer per extra coin, e.g. 5 coins give 2 + 4 * 0.15 = 2.6.
        float boxTime = 2f + (newCoins.Count - 1) * 0.15f;
        Timing.RunCoroutine(BoxRoutine(boxTime, walletTotal, _coinCounter), _boxTag);
        if (multipleCoins)
        {
            // For several coins, each is scattered up to 0.6 units sideways and downward over 0.5
            // to 1 s while spinning, and the routine waits 1 s before any of them flies to the
            // chest.
            for (int i = 0; i < newCoins.Count; i++)
            {
                Transform t = newCoins[i].transform;
                Vector3 randDir = new Vector3(MathUtils.RandDirection() * UnityEngine.Random.value, -1f * UnityEngine.Random.value, 0f);
                randDir *= .6f;
                float time = UnityEngine.Random.Range(0.5f, 1f);
                t.DOMove(t.transform.position + randDir, time).SetEase(Ease.OutCubic).SetId(_coinAddTag);
                Timing.RunCoroutine(SpinObjectFor(t, time * 4f), _coinAddTag);
            }
            yield return Timing.WaitForSeconds(1f);
        }


        Timing.CallDelayed(_speed * 1.25f, () =>
        {
            SoundLibrary.instance.PlaySound("CaChing", 0.1f);
        }, this.gameObject);

        // Launches the coins 0.025 s apart so they fly in as a stream rather than a single clump.
        for (int i = 0; i < newCoins.Count; i++)
        {
            GameObject newCoin2 = newCoins[i];
            Timing.RunCoroutine(LaunchCoinAfterDelay(newCoins[i], achievement, i * .025f), _coinAddTag);
        }
    }

    /// <summary>
    /// Starts one coin's particle trail and its flight after delay; the modal is passed so the
    /// flight punches before it shrinks.
    /// </summary>
    private IEnumerator<float> LaunchCoinAfterDelay(GameObject newCoin, Modal_Achievement achievement, float delay)
    {
        yield return Timing.WaitForSeconds(delay);
        Timing.RunCoroutine(DoParticlesFor(newCoin, _speed));
        Timing.RunCoroutine(FlipObjectIntoBox(newCoin, newCoin.transform.position, achievement), _coinAddTag);
    }

    private Vector3 _originalRollerScale;

    public AnimationCurve _coinBuyAppearCurve;


    /// <summary>
    /// Shows coins leaving the chest and rolls the coin counter down to walletTotal.
    /// </summary>
    public void SpendCoins(int howMany, int walletTotal)
    {
        TurnCounterOn("coins");
        // Stops any earlier chest routine and tweens so the chest starts over from its current
        // pose.
        Timing.KillCoroutines(_boxTag);
        DOTween.Kill(_boxTag);
        ShowTreasureLayer(true);

        Timing.RunCoroutine(SpendCoinsRoutine(howMany, walletTotal), _coinSpendTag);
    }

    private IEnumerator<float> SpendCoinsRoutine(int howMany, int walletTotal)
    {
        float delayPerCoin = 0.05f;
        
        // The chest stays open for 0.05 per coin scaled by _speed, e.g. 10 coins give 0.5 * 0.75 =
        // 0.375 s; the counter tween and punch are started below instead of by BoxRoutine.
        Timing.RunCoroutine(BoxRoutine(howMany * delayPerCoin, walletTotal, _coinCounter, false, false), _boxTag);
        yield return Timing.WaitForSeconds(_speed);
        // The punch lasts longer with more coins, e.g. 10 coins give 0.25 * 0.75 * 10 ≈ 1.9 s.
        _coinCounter.transform.DOPunchScale(Vector3.one * .4f, .25f * _speed * howMany, 10).SetEase(Ease.Linear).SetId(_boxTag);
        _coinCounter.TweenTo(walletTotal);

        // The heap drops to the new wallet total, and the checks in UpdateTreasureY still apply.
        UpdateTreasureY(walletTotal);
       
        // Each coin pops out from a random x within ±0.2 of the landing point, arcs 1 unit up and
        // up to 1 unit right, falls back to its start height, and is destroyed when its shrink
        // tween completes.
        for (int i = 0; i < howMany; i++)
        {
            Transform newCoin = Instantiate(_coinPrefab, this.transform).transform;

            Vector3 fullScale = Vector3.one * .5f;
            float xOffset = UnityEngine.Random.Range(-.2f, .2f);
            float xDestOffset = UnityEngine.Random.Range(0f, 1f);
            Vector3 startPos = _coinDestination.position + new Vector3(xOffset, 0f, 0f);
            Vector3 destination = startPos + new Vector3(xDestOffset, 1f, 0f);

            newCoin.transform.position = _coinDestination.position + new Vector3(xOffset, 0f, 0f);
            newCoin.transform.localScale = Vector3.zero;
            ParticleSystem.EmissionModule emission = newCoin.Find("Particles").GetComponent<ParticleSystem>().emission;

            newCoin.DOMoveX(destination.x, _speed).SetEase(Ease.Linear).SetId(_coinSpendTag);
            newCoin.DOMoveZ(destination.z, _speed).SetEase(Ease.Linear).SetId(_coinSpendTag);
            // Two Y tweens in sequence make the arc: up with OutCubic for half of _speed, then
            // down with InCubic after a delay of the same length.
            newCoin.DOMoveY(destination.y, _speed * .5f).SetEase(Ease.OutCubic).SetId(_coinSpendTag); //ease up
            newCoin.DOMoveY(startPos.y, _speed * .5f).SetDelay(_speed * .5f).SetEase(Ease.InCubic).SetId(_coinSpendTag).OnComplete(delegate () {
                SoundLibrary.instance.PlaySound(new SoundParams("ChestCoinDrop", .1f, .25f));
            }); //ease down

            float scaleUpTime = _speed * .25f;
            float scaleDownTime = _speed * 0.4f;
            float scaleDelay = _speed * 0.4f * UnityEngine.Random.Range(0.5f, 1f);
            // Spin time covers the grow plus the random delay before the shrink.
            float lifetime = scaleUpTime + scaleDelay;

            newCoin.DOScale(fullScale, scaleUpTime).SetEase(Ease.OutBack).SetId(_coinSpendTag);
            newCoin.DOScale(Vector3.zero, scaleDownTime).SetEase(Ease.InBack, 7f).SetDelay(scaleDelay).SetId(_coinSpendTag).OnComplete(delegate () {
                // Turns off the trail emission before the coin object is destroyed.
                emission.enabled = false;
                Destroy(newCoin.gameObject);
            });

            Timing.RunCoroutine(SpinObjectFor(newCoin, lifetime), _coinSpendTag);
            // Coins are released 0.05 * 0.75 = 0.0375 s apart.
            yield return Timing.WaitForSeconds(delayPerCoin * _speed);
        }  
    }

    /// <summary>
    /// Rotates obj by a random rate up to 300 degrees per second on x and y for duration seconds;
    /// the loop also ends once the object is destroyed, because Unity's bool check on a destroyed
    /// object is false.
    /// </summary>
    private IEnumerator<float> SpinObjectFor(Transform obj, float duration)
    {
        Vector3 spin = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, 0f) * 300f;
        float counter = 0f;
        while (counter < duration && obj)
        {
            counter += Time.deltaTime;
            obj.Rotate(spin * Time.deltaTime, Space.Self);
            // In MEC, yielding float.NegativeInfinity waits exactly one frame.
            yield return float.NegativeInfinity;
        }
    }

    /// <summary>
    /// Plays the pop-out burst while ramping its settings from 0% to 100% over duration, then stops
    /// it.
    /// </summary>
    private IEnumerator<float> DoPopOutParticlesFor(float duration)
    {
        float counter = 0f;
        _coinPopOutParticles.Play();
        while (counter < duration)
        {
            // counter is advanced after the yield, so the first frame uses 0%.
            SetEmissionSpeedLifetime(counter / duration);
            yield return float.NegativeInfinity;
            counter += Time.deltaTime;
        }
        _coinPopOutParticles.Stop();
    }

    /// <summary>
    /// Enables the object's child "Particles" trail for duration * _speed seconds; with duration
    /// _speed that is 0.75 * 0.75 ≈ 0.56 s.
    /// </summary>
    private IEnumerator<float> DoParticlesFor(GameObject parent, float duration)
    {
        ParticleSystem coinParticles = parent.transform.Find("Particles").GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emission = coinParticles.transform.GetComponent<ParticleSystem>().emission;

        emission.enabled = true;
        yield return Timing.WaitForSeconds(duration * _speed);
        emission.enabled = false;
    }

    /// <summary>
    /// Arcs obj from coinStartPosition into the chest, shrinks it to nothing on the way, and
    /// destroys it after _speed * 1.5 seconds.
    /// </summary>
    private IEnumerator<float> FlipObjectIntoBox(GameObject obj, Vector3 coinStartPosition, Modal_Achievement modal, float scaleSpeed = 1f)
    {
        Vector3 startScale = obj.transform.localScale;

        _isAnimating = true;
        Transform flippedObjectTransform = obj.transform;
        flippedObjectTransform.transform.position = coinStartPosition;

        float punchTime = _speed * 0.75f;
        float scaleDownTime = _speed * 0.825f / scaleSpeed;
        // Coins from the achievement modal punch first and only start shrinking when the punch
        // completes; other objects start shrinking after the same delay without a punch.
        if (modal != null) {
            flippedObjectTransform.DOPunchScale(startScale * 0.25f, punchTime, 10).SetEase(Ease.OutCubic).SetId(_coinAddTag).OnComplete(
            delegate () {
                flippedObjectTransform.DOScale(0f, scaleDownTime).SetEase(Ease.InQuad).SetId(_coinAddTag);
            });
        }
        else
        {
            flippedObjectTransform.DOScale(0f, scaleDownTime).SetEase(Ease.InQuad).SetId(_coinAddTag).SetDelay(punchTime);
        }

        // The arc peaks at world y 0.25 halfway through and then falls to the landing point's
        // height, while x and z travel linearly for the whole 1.125 s.
        float yTop = 0.25f;
        float yBot = _coinDestination.position.y;
        flippedObjectTransform.DOMoveX(_coinDestination.position.x, _speed * 1.5f).SetEase(Ease.Linear).SetId(_coinAddTag);
        flippedObjectTransform.DOMoveZ(_coinDestination.position.z, _speed * 1.5f).SetEase(Ease.Linear).SetId(_coinAddTag);
        
        flippedObjectTransform.DOMoveY(yTop, _speed * 0.75f).SetEase(Ease.OutQuad).SetId(_coinAddTag);
        flippedObjectTransform.DOMoveY(yBot, _speed * 0.75f).SetEase(Ease.InQuad).SetDelay(_speed * 0.75f).SetId(_coinAddTag).OnComplete(delegate ()
        {
            _isAnimating = false;
            // Landing refreshes the heap from the counter's shown score, so the heap follows
            // whatever the counter has reached by then.
            UpdateTreasureY(_coinCounter._shownScore);
        });

        SoundLibrary.instance.PlaySound(new SoundParams("coinHit", .1f, .25f));
        Timing.CallDelayed(_speed * 1.45f, () =>
        {
            SoundLibrary.instance.PlaySound(new SoundParams("DialogBoop", .1f, .5f));
        }, this.gameObject);
        Transform model = flippedObjectTransform.Find("Model");
        // Spins the "Model" child when there is one, otherwise the object itself.
        model = (model == null ? flippedObjectTransform : model);

        Timing.RunCoroutine(SpinObjectFor(model, _speed * 1.5f), _coinAddTag);
        yield return Timing.WaitForSeconds(_speed * 1.5f);
        Destroy(flippedObjectTransform.gameObject);
    }

    /// <summary>
    /// Guard for UpdateTreasureY: false while a heap tween runs, set back to true by that tween's
    /// OnComplete.
    /// </summary>
    private bool _canAnimate = true;
    /// <summary>
    /// Brings the chest on screen and opens the lid, waits, optionally rolls and punches roller,
    /// then closes the lid and sends the chest off screen. With timeWhileOpen 2 and _speed 0.75,
    /// the counter acts 1.125 s after the start and the lid closes 0.375 s later.
    /// </summary>
    private IEnumerator<float> BoxRoutine(float timeWhileOpen, int walletTotal, UIScoreRoller roller, bool punchText = true, bool tweenText = true)
    {
        SoundLibrary.instance.PlaySound(new SoundParams("ChestEnter", .1f, .25f));
        _boxParent.DOMove(_box_onScreen._position, _speed).SetEase(Ease.InOutCubic).SetId(_boxTag);
        _boxParent.DOScale(_box_onScreen._scale, _speed).SetEase(Ease.OutBack).SetId(_boxTag).SetDelay(_speed * 0.5f);
        _boxParent.DORotateQuaternion(_box_onScreen._rotation, _speed * 2f).SetEase(Ease.OutCubic).SetId(_boxTag);
        // A lid that is nearly closed opens with OutCubic; one that is still partly open uses
        // OutBack.
        Ease hingeEase = _boxHinge.localEulerAngles.x < 20f ? Ease.OutCubic : Ease.OutBack;
        _boxHinge.DOLocalRotate(new Vector3(_hingeRange.y, -180f, 0f), _speed * 0.5f, RotateMode.Fast).SetEase(hingeEase).SetId(_boxTag).SetDelay(_speed * 0.25f);
        float inBetweenWait = (timeWhileOpen * _speed);

        yield return Timing.WaitForSeconds(inBetweenWait * 0.75f);
        if (tweenText) { roller.TweenTo(walletTotal); }

        if (punchText)
        {
            // Kills any earlier counter punch and restores the captured scale, so repeated punches
            // do not stack.
            DOTween.Kill(_rollerTag);
            roller.transform.localScale = _originalRollerScale;
            roller.transform.DOPunchScale(Vector3.one * .6f, .5f * _speed, 10).SetEase(Ease.OutCubic).SetId(_rollerTag);
        }

        yield return Timing.WaitForSeconds(inBetweenWait * 0.25f);
        // Only the x rotation returns to 0; y stays at -180, matching the open pose.
        _boxHinge.DOLocalRotate(new Vector3(0f, -180f, 0f), _speed, RotateMode.Fast).SetEase(Ease.InBack).SetId(_boxTag);

        SoundLibrary.instance.PlaySound(new SoundParams("ChestExit", .1f, .25f));
        _boxParent.DOMove(_box_offScreen._position, _speed).SetEase(Ease.InBack).SetId(_boxTag).SetDelay(_speed * 0.5f);
        _boxParent.DOScale(_box_offScreen._scale, _speed).SetEase(Ease.InBack).SetId(_boxTag).SetDelay(_speed * 0.5f);
        _boxParent.DORotateQuaternion(_box_offScreen._rotation, _speed * 2f).SetEase(Ease.InOutCubic).SetId(_boxTag);
    }
}
