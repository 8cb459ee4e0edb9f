/*
 * Shows one owned item as an entry in a 3D accordion. Init swaps the placeholder "Model" child for
 * a model built by the factory, grows it in with a delay that depends on its position, and sets a
 * localized label with the quantity. OnFocused spins the model and fades the label in, or fades
 * the label out. The tweens and coroutine use a tag that each focus change kills.
 */
using System.Collections.Generic;
using DG.Tweening;
using LivingRoom;
using Shop;
using MEC;
using UnityEngine;

public class TreasureBoxItem : Accordion3DObject {
    public OwnedItem _ownedItem;
    string _tag;
    string _onFocusTag;
    Transform _itemModel;
    float _spinSpeed = 50f;
    bool _isFocused;
    TMPro.TextMeshPro _itemText;
    int _id;
    int _quanitity;
    float _speed = 1f;
    /// <summary>
    /// Expects parms in the order OwnedItem, this entry's index, the entry count and the quantity.
    /// </summary>
    public override void Init(object[] parms) {
        _onFocusTag = Routines.GetTag(this, "tbift");
        _tag = Routines.GetTag(this, "tbit");
        _ownedItem = (OwnedItem)parms[0];
        _id = (int)parms[1];
        int n = (int)parms[2];
        _quanitity = (int)parms[3];

        _itemModel = transform.Find("Model");

        Transform placed = RoomItemFactory.instance.MakeModel(_ownedItem._model).transform;
        placed.transform.SetParent(transform);
        // Copies the placeholder's transform data onto the new model before destroying the
        // placeholder, so the model takes its place.
        TransformUtils.PasteData(placed, TransformUtils.CopyData(_itemModel));
        GameObject.Destroy(_itemModel.gameObject);
        _itemModel = placed;
        placed.name = "Model";
        transform.name = _ownedItem._model ;
        
        float extentMag = _itemModel.GetComponent<MeshRenderer>().bounds.extents.magnitude;
        // Scales the model so its bounds extents reach about 0.4. For example, an extent magnitude
        // of 0.8 at scale 1 gives a scale of 0.5.
        Vector3 maxSizeScale = _itemModel.localScale * (0.4f / extentMag);

        _itemModel.localScale = Vector3.zero;
        float speedMod = .01f;
        // Integer division: with n = 5 the centre is 2, so entry 0 waits 0.02 s and entry 2 grows
        // immediately.
        float centerIndex = n / 2;
        _itemModel.DOScale(maxSizeScale, 0.5f).SetEase(Ease.OutCirc).SetDelay(System.Math.Abs(centerIndex-_id) * speedMod).SetId(_tag);

        _itemText = transform.Find("Text").GetComponent<TMPro.TextMeshPro>();
        string key = LivingRoomUtils.GetModelTranslationKey(_ownedItem._model);
        _itemText.GetComponent<KTLocalize>().ChangeKeyAndUpdate(key.ToUpper());
        if (_quanitity > 1) {   
            _itemText.text += " x"+_quanitity;
        }
        // The label starts invisible. It uses the focus tag so the next focus change kills this
        // instant fade.
        _itemText.DOFade(0f, 0f).SetId(_onFocusTag);
    }

    public override void OnFocused(bool willBeFocused) {
        // Repeated calls with the same state are ignored.
        if (willBeFocused == _isFocused) { return; }
        // Kills the previous spin coroutine and label fades first, so losing focus also stops the
        // rotation.
        Routines.Kill(_onFocusTag);
        if (willBeFocused) {
            SoundLibrary.instance.PlaySound(new SoundParams("ItemFocusTick", 0.04f));
            Timing.RunCoroutine(RotateModelRoutine(), _onFocusTag);
            _itemText.DOFade(1f, _speed).SetDelay(.5f).SetId(_onFocusTag);
        }
        else {
            _itemText.DOFade(0f, _speed).SetId(_onFocusTag);
        }
        _isFocused = willBeFocused;
    }

    IEnumerator<float> RotateModelRoutine() {
        while(_itemModel != null) {
            _itemModel.localEulerAngles+= new Vector3(0, Time.deltaTime * _spinSpeed, 0);
            // Yielding NegativeInfinity resumes on the next frame, so the spin is frame-rate
            // independent via deltaTime and stops when its tag is killed or the model is destroyed.
            yield return float.NegativeInfinity;
        }
    }

    /// <summary>
    /// The entry's name is the owned item's model name, the same value Init gives the transform.
    /// </summary>
    public override string GetName() {
        return _ownedItem._model;
    }



}
