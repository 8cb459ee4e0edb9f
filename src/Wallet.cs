/*
 * Keeps the coin count in memory, mirrored to the COINS_IN_WALLET pref; Init loads it and
 * completes its setup task, and each spend or add saves at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wallet : SingletonKTBehavior<Wallet> {

    #region Members
    public bool _debug = false;
    public bool _forceCoinCount = false;
    public int _coinsInWallet;
    #endregion

    #region Public

    void Log(object msg) {
        if (!_debug) { return; }
        print("WALLET: " + msg + "Coins = " + _coinsInWallet);
    }
    
    public void Init(List<object> parms)
    {
        // Null parms mean debug off and a placeholder task; otherwise parms[0] is the debug flag
        // and parms[1] the SetupTask.
        if (parms == null)
        {
            parms = new List<object>();
            parms.Add(false); // _debug
            parms.Add(new SetupTask(null, null, "FakeUIDataLoad")); // thisTask
        }
        _debug = (bool)parms[0];

        // Writes the inspector count into the pref so the read below returns it over the saved
        // value.
        if (_forceCoinCount) {
            DB.SetPref<int>(DBKey.COINS_IN_WALLET, _coinsInWallet);
        }

        _coinsInWallet = DB.GetPref<int>(DBKey.COINS_IN_WALLET, 0);
        Log("Init.");

        SetupTask thisTask = (SetupTask)parms[1];
        App.instance.TaskComplete(thisTask);
    }

    public void SaveCoins() {
        DB.SetPref<int>(DBKey.COINS_IN_WALLET, _coinsInWallet);
    }

    public bool SpendCoins(int howMany) {
        // Fails without changing the count unless enough coins are held: 5 coins can pay 5 but not
        // 6.
        if (_coinsInWallet >= howMany) {
            Log("Spending " + howMany + " coins.");
            _coinsInWallet -= howMany;
            SaveCoins();
            return true;
        } else {
            Log("Cannot spend " + howMany + ". Not enough coins.");
            return false;
        }
    }

    public void AddCoins(int howMany) {
        _coinsInWallet += howMany;
        SaveCoins();
    }
    #endregion
}
