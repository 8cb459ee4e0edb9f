/*
 * Builds an on-screen grid of debug buttons and runs their actions by name. DrawMenu runs Init on
 * first use, stores the given button list and rebuilds the grid from it. A toggle cell at the head
 * of the grid calls Show, which flips the open state and redraws, so the full list appears only
 * while open. The App.instance._debugMenu flag, set through MakeAccessible, gates all drawing.
 */
using MEC;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugMenu: KTBehavior {
    public bool _open;
    public bool _ready;
    private GameObject _consoleInstance;
    public GameObject _consolePrefab;
    public GameObject _buttonPrefab;
    private RectTransform _buttonGridParent;
    private GridLayoutGroup _grid;
    private Vector3 _gridSizeBig;
    private Vector3 _gridSizeSmall;
    private bool _accessible;
    public List<DebugButton> _buttons;
    public enum DebugButtonCategory {
        BOILERPLATE,
        SCENE,
        GAME,
        PURCHASES,
        RANDOM
    }

    [Serializable]
    public class DebugButton {
        public string _text;
        public UnityEngine.Events.UnityAction _action;
        public Color _tint;
        public GameScene _belongsToScene;

        /// <summary>
        /// Scene defaults to NONE, which Belongs treats as matching every scene.
        /// </summary>
        public DebugButton(string text, UnityEngine.Events.UnityAction action, DebugButtonCategory cat, GameScene s = GameScene.NONE) {
            _text = text;
            _action = action;
            _belongsToScene = s;
            switch(cat) {
                case DebugButtonCategory.BOILERPLATE:
                _tint = Color.white;
                break;
                case DebugButtonCategory.GAME:
                _tint = Color.yellow;
                break;
                case DebugButtonCategory.SCENE:
                _tint = Color.Lerp(Color.white, Color.blue, 0.2f);
                _belongsToScene = s;
                break;
                case DebugButtonCategory.PURCHASES:
                _tint = Color.Lerp(Color.white, Color.green, 0.2f);
                break;
                case DebugButtonCategory.RANDOM:
                // Unity's Color multiplication scales all four channels, alpha included, so random
                // tints come out half as bright and half as opaque.
                _tint = ColorUtils.Random(0, 1) * 0.5f;
                break;
            }
        }

        /// <summary>
        /// Buttons match when scene and text match; action and tint are ignored.
        /// </summary>
        public bool IsSameAs(DebugButton diff) {
            return _belongsToScene == diff._belongsToScene && _text == diff._text;
        }

        public bool Belongs(GameScene s) {
            return _belongsToScene == s || _belongsToScene == GameScene.NONE;
        }
    }


    public void Add(DebugButton b) {
        _buttons.Add(b);
    }

    public void ShowConsole() {
        _consoleInstance.SetActive(true);
    }

    /// <summary>
    /// Turning access on draws the collapsed menu; turning it off removes the drawn buttons but
    /// keeps the stored list.
    /// </summary>
    public void MakeAccessible(bool state) {
        App.instance._debugMenu = state;
        if(state == true) Show(false);
        else EraseUI();
    }

    int _layerInt;

    public void Init() {
        _layerInt = LayerMask.NameToLayer("3D_UI");
        _consoleInstance = Instantiate(_consolePrefab, transform);
        _consoleInstance.SetActive(false);
        TransformUtils.SetLayerRecursively(_consoleInstance.transform, _layerInt);
        _buttons = new List<DebugButton>();
        _ready = true;
        // Requires a scene object named DebugMenuCanvas with a ButtonGrid child carrying a
        // RectTransform and GridLayoutGroup.
        _buttonGridParent = GameObject
                .Find("DebugMenuCanvas").transform
                .Find("ButtonGrid").GetComponent<RectTransform>();
        _grid = _buttonGridParent.GetComponent<GridLayoutGroup>();
        // The layout's starting cell size is used while open; the closed size is 5 by 5, so only a
        // small toggle shows.
        _gridSizeBig = _grid.cellSize;
        float f = 5;
        _gridSizeSmall = new Vector3(f, f, 0);
    }

    public void Show(bool state) {
        _open = state;
        DrawMenu(_buttons, App.instance._currentScene);
    }


    /// <summary>
    /// Only the first button whose text matches exactly runs; an unmatched name just logs an error.
    /// </summary>
    public void Perform(string buttonName) {
        foreach(var b in _buttons) {
            if(b._text == buttonName) {
                if(SoundLibrary.instance != null)
                    SoundLibrary.instance.PlaySound("UIButton", 0.2f);
                b._action();
                return;
            }
        }
        Debug.LogError("No debug button named: " + buttonName + ". Sorry!");
    }

    private GameObject GetButt(string text, UnityEngine.Events.UnityAction action, Color c) {
        var obj = Instantiate(_buttonPrefab, _buttonGridParent);
        obj.name = text;
        var tmp = obj.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        tmp.text = text.ToUpper();
        var butt = obj.GetComponent<Button>();
        butt.onClick.AddListener(() => {
            Debug.Log("DEBUG MENU: Pressed " + text);
            action();
        });
        obj.GetComponent<Image>().color = c;
        return obj;
    }

    private void EraseUI() {
        // Destroy takes effect at end of frame, so every child is still counted and each one is
        // removed.
        for(var i = _buttonGridParent.childCount - 1; i >= 0; i--) {
            Destroy(_buttonGridParent.GetChild(i).gameObject);
        }
    }


    public void DrawMenu(List<DebugButton> newButtons, GameScene newScene) {
        if(!_ready) Init();

        // The list is stored before the access check, so buttons passed while hidden still appear
        // once the menu is made accessible.
        _buttons = newButtons;

        if(!App.instance._debugMenu) return;

        _grid.cellSize = _open ? _gridSizeBig : _gridSizeSmall;
        EraseUI();
        // During loading the grid stays empty, without even the toggle.
        if(App.instance._currentScene == GameScene.Loading) return;
        // The toggle is always the first cell, labelled with a dash when open and blank when
        // closed.
        var openButt = GetButt(_open ? "-" : " ", delegate {
            Show(!_open);
        }, _open ? Color.red : new Color(1, 0, 0, 1));

        if(_open) {
            for(var i = 0; i < _buttons.Count; i++) {
                var db = _buttons[i];
                var butt = GetButt(db._text, db._action, db._tint);
            }
        }

        // Freshly instantiated buttons get the 3D_UI layer set after each rebuild.
        TransformUtils.SetLayerRecursively(_buttonGridParent, _layerInt);
    }
}
