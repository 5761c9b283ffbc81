/*
 * Wraps the TapjoyUnity SDK as a Unity component that shows an offerwall and a rewarded video and
 * keeps a reward balance on the device. Start subscribes to the connect events and connects, and
 * only a successful connect runs Init. Init loads the saved balance, subscribes to placement,
 * currency and video events and creates the placements, so ShowOffers and ShowMovie return false
 * until then. offerState_ follows a request from Start to Disp and then to Completed, Failed or
 * back to None. After content is dismissed, unless the setup is movie-only, the server balance is
 * fetched, spent in full and added to the local balance, which PlayerPrefs keeps.
 */
using UnityEngine;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.system.tapjoy.ui;
using TapjoyUnity;
using Threading = System.Threading;

namespace system.tapjoy.ui
{
  public abstract class Tapjoy : MonoBehaviour, ITapjoy
  {
    /// <summary>
    /// Progress of the latest ShowMovie or ShowOffers request, read through GetOfferState.
    /// </summary>
    public enum OfferState
    {
      None = 0,
      Start = 1,
      Failed = 2,
      Disp = 3,
      Completed = 4,
    }

    /// <summary>
    /// PlayerPrefs key under which the local balance is saved.
    /// </summary>
    const string PREFS_KEY = "_Tapjoy";
    
    /// <summary>
    /// Set by each constructor, so the most recently constructed component is the one GetInstance
    /// returns.
    /// </summary>
    protected static Tapjoy instance_;
    string key_;
    string offerwallName_;
    string movieName_;
    TJPlacement offerwallPlacement_;
    TJPlacement moviePlacement_;
    bool contentIsReadyForPlacement_;
    bool initialize_;
    bool backupMute_;
    int balance_;
    /// <summary>
    /// spending_ marks a SpendCurrency call in flight, and spendAmount_ holds the amount to credit
    /// when it succeeds.
    /// </summary>
    bool spending_;
    int spendAmount_;
    /// <summary>
    /// True when only a movie placement is configured; dismissing content then skips the balance
    /// fetch.
    /// </summary>
    bool movieOnly_;
    bool log_;
    OfferState offerState_;


    /// <summary>
    /// Offerwall-only setup: with no movie placement, ShowMovie returns false.
    /// </summary>
    protected Tapjoy(string key, string offerwallName, bool log = true)
    {
      instance_ = this;
      key_ = key;
      offerwallName_ = offerwallName;
      movieName_ = null;


      log_ = log;
      
      movieOnly_ = false;
      Print("[Tapjoy] Create(" + ((offerwallName_ == null)? "null": offerwallName_) + ","
                         + ((movieName_ == null)? "null": movieName_) + ")"
                         + "    movieOnly_:" + movieOnly_);
    }

    protected Tapjoy(string key, string offerwallName, string movieName, bool log = true)
    {
      instance_ = this;
      key_ = key;
      offerwallName_ = offerwallName;
      movieName_ = movieName;
      log_ = log;
      
      // Movie-only needs a movie name and no offerwall name; with both names set it stays false.
      if (offerwallName_ == null && movieName_ != null) {
        movieOnly_ = true;
      }
      Print("[Tapjoy] Create(" + ((offerwallName_ == null)? "null": offerwallName_) + ","
                         + ((movieName_ == null)? "null": movieName_) + ")"
                         + "    movieOnly_:" + movieOnly_);
    }

    //===========================================================================

    void Start()
    {
      //シーン開始前に呼ばれます
      TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
      TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
      // Init runs from HandleOnConnectSuccess, not here, so the placements exist only after a
      // successful connect.
      TapjoyUnity.Tapjoy.Connect(key_);
      Print("[Tapjoy] Connect");
    }
    
    void OnApplicationQuit()
    {
      Quit();
    }

    //===========================================================================
    
    public static Tapjoy GetInstance()
    {
      return instance_;
    }

    protected void Init()
    {
      // Guard so that a repeated connect success doesn't subscribe the handlers twice or reload
      // the balance.
      if (initialize_) return;
      Print("[Tapjoy] Init");
      initialize_ = true;
      
      // Starts from 0 when nothing was saved yet.
      balance_ = PlayerPrefs.GetInt(PREFS_KEY, 0);
      Print("[Tapjoy] Init_balance:" + balance_);

      TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
      TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
      TJPlacement.OnContentReady += HandlePlacementContentReady;
      TJPlacement.OnContentShow += HandlePlacementContentShow;
      TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
      TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
      TJPlacement.OnRewardRequest += HandleOnRewardRequest;
      TapjoyUnity.Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
      TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
      TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
      TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
      TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
      TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
      TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
      TapjoyUnity.Tapjoy.OnVideoStart += HandleVideoStart;
      TapjoyUnity.Tapjoy.OnVideoError += HandleVideoError;
      TapjoyUnity.Tapjoy.OnVideoComplete += HandleVideoComplete;

      if (offerwallPlacement_ == null && offerwallName_ != null) {
        offerwallPlacement_ = TJPlacement.CreatePlacement(offerwallName_);
      }
      if (moviePlacement_ == null && movieName_ != null) {
        moviePlacement_ = TJPlacement.CreatePlacement(movieName_);
      }
    }
    
    protected void Quit()
    {
      if (!initialize_) return;
      Print("[Tapjoy] Quit");
      
      TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
      TapjoyUnity.Tapjoy.OnConnectFailure -= HandleOnConnectFailure;

      TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
      TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
      TJPlacement.OnContentReady -= HandlePlacementContentReady;
      TJPlacement.OnContentShow -= HandlePlacementContentShow;
      TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
      TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
      TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
      TapjoyUnity.Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
      TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;
      TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
      TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
      TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
      TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
      TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
      TapjoyUnity.Tapjoy.OnVideoStart -= HandleVideoStart;
      TapjoyUnity.Tapjoy.OnVideoError -= HandleVideoError;
      TapjoyUnity.Tapjoy.OnVideoComplete -= HandleVideoComplete;
    }

    //===========================================================================

    public void CallBalance()
    {
      Print("[Tapjoy] CallBalance");
      // The request goes through RunOnUiThread, and its answer arrives in
      // HandleGetCurrencyBalanceResponse.
      IApplication.GetCurrentApp().RunOnUiThread(new Threading.ThreadStart(() => {
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
      }), true);
    }

    public bool ShowMovie()
    {
      Print("[Tapjoy] ShowMovie connect=" + TapjoyUnity.Tapjoy.IsConnected + ", moviePlacement=" + moviePlacement_);
      // The state turns Failed at once when not connected or without a placement; otherwise the
      // request handlers move it on.
      offerState_ = OfferState.Start;

      if (!TapjoyUnity.Tapjoy.IsConnected || moviePlacement_ == null) {
        offerState_ = OfferState.Failed;
        return false;
      }
      
      moviePlacement_.RequestContent();
      return true;
    }

    public bool ShowOffers()
    {
      Print("[Tapjoy] ShowOffers connect=" + TapjoyUnity.Tapjoy.IsConnected + ", offerwallPlacement=" + offerwallPlacement_);
      offerState_ = OfferState.Start;
      
      if (!TapjoyUnity.Tapjoy.IsConnected || offerwallPlacement_ == null) {
        offerState_ = OfferState.Failed;
        return false;
      }
      
      offerwallPlacement_.RequestContent();
      return true;
    }

    public OfferState GetOfferState()
    {
      return offerState_;
    }

    public int GetBalance()
    {
      return balance_;
    }

    public void AddBalance(int add)
    {
      // Every change is written to PlayerPrefs and saved at once.
      balance_ += add;
      Print("[Tapjoy] AddBalance:" + balance_);

      PlayerPrefs.SetInt(PREFS_KEY, balance_);
      PlayerPrefs.Save();
    }
    
    public void SubBalance(int sub)
    {
      balance_ -= sub;
      // Clamped at 0: a balance of 3 minus 5 is stored as 0.
      if (balance_ <= 0) {
        balance_ = 0;
      }
      Print("[Tapjoy] SubBalance:" + balance_);

      PlayerPrefs.SetInt(PREFS_KEY, balance_);
      PlayerPrefs.Save();
    }

    //===========================================================================

    protected void Print(string s)
    {
      if (log_)
        Log.Info(s);
    }

    //===========================================================================

    // placement

    protected virtual void HandlePlacementRequestSuccess(TJPlacement placement)
    {
      if (placement.IsContentAvailable())
      {
        Print("[Tapjoy] Content available for " + placement.GetName());
        // The offerwall and movie placements only move to Disp here and are shown from
        // HandlePlacementContentReady. A placement named offerwall_unit is shown right away.
        if (placement.GetName() == offerwallName_) {
          contentIsReadyForPlacement_ = true;
          offerState_ = OfferState.Disp;
        }
        else if (placement.GetName() == movieName_) {
          contentIsReadyForPlacement_ = true;
          offerState_ = OfferState.Disp;
        }
        else if (placement.GetName() == "offerwall_unit")
        {
          placement.ShowContent();
        }
      }
      else
      {
        Print("[Tapjoy] No content available for " + placement.GetName());
        offerState_ = OfferState.Failed;
      }
    }

    protected virtual void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
      Print("[Tapjoy] HandlePlacementRequestFailure");
      Print("[Tapjoy] Request for " + placement.GetName() + " has failed because: " + error);
      offerState_ = OfferState.Failed;
    }

    protected virtual void HandlePlacementContentReady(TJPlacement placement)
    {
      Print("[Tapjoy] HandlePlacementContentReady");
      if (placement.IsContentAvailable())
        placement.ShowContent();
      else
        Print("[Tapjoy] no content");
    }

    protected virtual void HandlePlacementContentShow(TJPlacement placement)
    {
      Print("[Tapjoy] HandlePlacementContentShow");
    }

    protected virtual void HandlePlacementContentDismiss(TJPlacement placement)
    {
      Print("[Tapjoy] HandlePlacementContentDismiss");
      contentIsReadyForPlacement_ = false;
      // Completed survives the dismissal so the caller can still see that the video finished; any
      // other state resets to None.
      offerState_ = (offerState_ == OfferState.Completed) ? OfferState.Completed : OfferState.None;
      
      if (movieOnly_) {
        return;
      }
      
      //オファーを受けた直後にCallするとできないっぽい？
      //ここで受けてからコールすることで動作してます
      CallBalance();
    }

    protected virtual void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
    {
      Print("[Tapjoy] HandleOnPurchaseRequest");
      // Acknowledges the request without granting anything here.
      request.Completed();
    }

    protected virtual void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
      Print("[Tapjoy] HandleOnRewardRequest");
      request.Completed();
    }


    // currency

    protected virtual void HandleAwardCurrencyResponse(string currencyName, int balance)
    {
      Print("[Tapjoy] HandleAwardCurrencySucceeded: currencyName: " + currencyName + ", balance: " + balance);
    }

    protected virtual void HandleAwardCurrencyResponseFailure(string error)
    {
      Print("[Tapjoy] HandleAwardCurrencyResponseFailure: " + error);
    }

    protected virtual void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
      Print("[Tapjoy] HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
      // One spend at a time: a balance answer that arrives while spending_ is set is ignored.
      // Otherwise the whole server balance is spent and remembered for crediting.
      if (spending_) return;
      spending_ = true;
      spendAmount_ = balance;

      TapjoyUnity.Tapjoy.SpendCurrency(balance);
    }

    protected virtual void HandleGetCurrencyBalanceResponseFailure(string error)
    {
      Print("[Tapjoy] HandleGetCurrencyBalanceResponseFailure: " + error);
    }

    protected virtual void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
      Print("[Tapjoy] HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
      // Credits the remembered amount, not the balance this response reports.
      if (spending_) {
        spending_ = false;
        AddBalance(spendAmount_);
      }
    }

    protected virtual void HandleSpendCurrencyResponseFailure(string error)
    {
      Print("[Tapjoy] HandleSpendCurrencyResponseFailure: " + error);
      // Clears the flag so a later balance answer can start a new spend; nothing is credited.
      spending_ = false;
    }

    protected virtual void HandleEarnedCurrency(string currencyName, int amount)
    {
      Print("[Tapjoy] HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
      // Only shows the SDK's default alert; the local balance changes only through the spend flow.
      TapjoyUnity.Tapjoy.ShowDefaultEarnedCurrencyAlert();
    }


    // video

    protected virtual void HandleVideoStart()
    {
      Print("[Tapjoy] HandleVideoStarted");
    }

    protected virtual void HandleVideoError(string status)
    {
      Print("[Tapjoy] HandleVideoError, status: " + status);
    }

    protected virtual void HandleVideoComplete()
    {
      Print("[Tapjoy] HandleVideoComplete");
      // HandlePlacementContentDismiss keeps this state when the video is closed.
      offerState_ = OfferState.Completed;
    }


    // connect

    protected virtual void HandleOnConnectSuccess()
    {
      Print("[Tapjoy] HandleOnConnectSuccess");
      Init();
    }

    protected virtual void HandleOnConnectFailure()
    {
      Print("[Tapjoy] HandleOnConnectFailure");
    }
  }
}
